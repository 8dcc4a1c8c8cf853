/*
 * Text placements numbered from zero; TextOnly is the default value.
 */
namespace SautinSoft.Pdf.Annotations
{
	public enum PdfTextPlacement
	{
		TextOnly,
		IconOnly,
		TextBelowIcon,
		TextAboveIcon,
		TextRightOfIcon,
		TextLeftOfIcon,
		TextOverIcon
	}
}
