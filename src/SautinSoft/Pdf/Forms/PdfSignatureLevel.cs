/*
 * Signature levels from zero; None is the default and PAdES_B_LTA is four.
 */
namespace SautinSoft.Pdf.Forms
{
	public enum PdfSignatureLevel
	{
		None,
		PAdES_B_B,
		PAdES_B_T,
		PAdES_B_LT,
		PAdES_B_LTA
	}
}
