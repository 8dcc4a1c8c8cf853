/*
 * Portfolio view kinds in alphabetical order; Custom is the zero default.
 */
namespace SautinSoft.Pdf.Portfolios
{
	public enum PdfPortfolioViewType
	{
		Custom, 
		Details, 
		FilmStrip, 
		FreeForm, 
		Hidden, 
		Linear, 
		Tile, 
		Tree
	}
}
