/*
 * Form data formats numbered from zero; FDF is the default.
 */
namespace SautinSoft.Pdf.Forms
{
	public enum PdfFormDataFormat
	{
		FDF,
		HTML,
		PDF,
		XFDF,
		JSON
	}
}
