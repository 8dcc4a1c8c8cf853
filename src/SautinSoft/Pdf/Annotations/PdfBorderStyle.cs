/*
 * Border styles numbered from zero; Unknown is the default value.
 */
namespace SautinSoft.Pdf.Annotations
{
	public enum PdfBorderStyle
	{
		Unknown,
		Solid,
		Dashed,
		Beveled,
		Inset,
		Underlined
	}
}
