namespace SautinSoft.Pdf.Content
{
	/// <summary>
	/// Represents text extracted from a part of a page, such as a table cell.
	/// </summary>
	public sealed class PdfText
	{
		private readonly string text;

		internal PdfText(string text)
		{
			this.text = text ?? string.Empty;
		}

		/// <summary>
		/// Returns the extracted text.
		/// </summary>
		public override string ToString()
		{
			return this.text;
		}
	}
}
