/*
 * Scale conditions numbered from zero; Always is the default value.
 */
namespace SautinSoft.Pdf.Annotations
{
	public enum PdfScaleCondition
	{
		Always,
		ContentTooBig,
		ContentTooSmall,
		Never
	}
}
