/*
 * Destination view kinds numbered from zero; LeftTopZoom is the default.
 */
namespace SautinSoft.Pdf
{
	public enum PdfDestinationViewType
	{
		LeftTopZoom,
		FitPage,
		FitPageHorizontal,
		FitPageVertical,
		FitRectangle,
		FitContent,
		FitContentHorizontal,
		FitContentVertical
	}
}
