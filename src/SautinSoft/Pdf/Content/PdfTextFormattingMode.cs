namespace SautinSoft.Pdf.Content
{
	/// <summary>
	///     Defines an enumeration of the possible modes of text formatting engines.
	/// </summary>
	public enum PdfTextFormattingMode
	{
		/// <summary>
		/// Default is zero; the other three name specific formatting engines.
		/// </summary>
		Default,
		WPF,
		WPFDisplay,
		HarfBuzz
	}
}
