/*
 * Page layouts numbered from zero in declaration order; OneColumn is zero and the default.
 */
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf
{
	#region Layout
	public enum PdfPageLayout
	{
		OneColumn,
		SinglePage,
		TwoColumnLeft,
		TwoColumnRight,
		TwoPageLeft,
		TwoPageRight
	}

	#endregion

}
