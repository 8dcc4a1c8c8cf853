/*
 * Appearance triggers; Normal is zero and therefore the default value.
 */
namespace SautinSoft.Pdf.Annotations
{
	public enum PdfAppearanceTrigger
	{
		Normal,
		Rollover,
		Down
	}
}
