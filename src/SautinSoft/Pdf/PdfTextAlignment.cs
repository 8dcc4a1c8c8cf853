/*
 * Text alignments from zero; Left is the default and Justify is three.
 */
namespace SautinSoft.Pdf
{
	public enum PdfTextAlignment
	{
		Left,
		Center,
		Right,
		Justify
	}
}
