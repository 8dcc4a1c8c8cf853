/*
 * Bit flags that combine: Blank | Space gives 5, and None is 0.
 */
namespace SautinSoft.Pdf.Content
{
	[System.Flags]
	public enum PdfTextWhitespaces
	{
		None = 0,
		Blank = 1,
		NewLine = 2,
		Space = 4
	}
}
