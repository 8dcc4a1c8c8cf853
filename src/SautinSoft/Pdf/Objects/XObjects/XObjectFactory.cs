using SautinSoft.Pdf.Content;

namespace SautinSoft.Pdf.Objects.XObjects;

/// <summary>
/// Chooses the wrapper of an XObject stream from its Subtype entry.
/// </summary>
internal static class XObjectFactory
{
	/// <summary>
	/// A stream whose Subtype resolves to Image becomes a <see cref="PdfImage"/>; any other stream
	/// (Form, PS or no Subtype) is treated as a <see cref="PdfForm"/>.
	/// </summary>
	public static PdfExternalObject Create(PdfStream stream)
	{
		if (DictionaryChain.GetEntryResolved(stream.Dictionary, PdfName.Subtype, true, new[] { PdfBasicObjectType.Name }) is PdfName subtype && subtype.Equals(PdfName.Image))
		{
			return PdfImage.FromStream(stream);
		}
		return PdfForm.FromStream(stream);
	}
}
