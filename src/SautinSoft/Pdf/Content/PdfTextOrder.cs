namespace SautinSoft.Pdf.Content
{
	/// <summary>
	///     Defines an enumeration of the possible text order strategies
	///     to use when extracting text from PDF documents.
	/// </summary>
	public enum PdfTextOrder
	{
		/// <summary>
		///     Extraction in the same order that the text is drawn to the page.
		/// </summary>
		Content,

		/// <summary>
		///     Extraction in an order resembling the reading order of the text.
		/// </summary>
		Reading
	}
}
