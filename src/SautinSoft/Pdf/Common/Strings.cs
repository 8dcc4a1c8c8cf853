namespace SautinSoft.Pdf.Common
{
	/// <summary>
	/// Formats used by the PDF object model in its text forms.
	/// </summary>
	internal static class Strings
	{
		/// <summary>
		/// {0} is the type of the first item, {1} the number of items.
		/// </summary>
		internal const string ArrayToStringFormat = "[{0} x {1}]";
	}
}
