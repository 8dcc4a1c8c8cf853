/*
 * Split directions in alphabetical order; Horizontal is zero and the default.
 */
namespace SautinSoft.Pdf.Portfolios
{
	public enum PdfPortfolioSplitDirection
	{
		Horizontal, None, Unknown, Vertical
	}
}
