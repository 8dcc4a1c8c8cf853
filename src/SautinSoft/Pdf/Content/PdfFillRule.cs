/*
 * Fill rules: NonzeroWindingNumber is zero and the default; EvenOdd is one.
 */
namespace SautinSoft.Pdf.Content
{
	public enum PdfFillRule
	{
		NonzeroWindingNumber,
		EvenOdd
	}
}
