/*
 * Page boundary kinds in alphabetical order; ArtBox is zero and the default.
 */
namespace SautinSoft.Pdf
{
	public enum PdfPageBoundaryType
	{
		ArtBox,
		BleedBox,
		CropBox,
		MediaBox,
		TrimBox
	}
}
