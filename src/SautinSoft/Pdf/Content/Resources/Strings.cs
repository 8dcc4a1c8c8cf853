namespace SautinSoft.Pdf.Content.Resources;

/// <summary>
/// Messages of the exceptions that the content model throws.
/// </summary>
internal static class Strings
{
	internal const string PdfFormContent_FlattenOrphan = "The form content can be flattened only while it is contained in a content collection.";
}
