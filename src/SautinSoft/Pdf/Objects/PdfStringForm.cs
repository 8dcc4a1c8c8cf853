/*
 * Two string forms: Hexadecimal is zero and the default, Literal is one.
 */
using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf.Objects
{
	#region PdfStringForm

	public enum PdfStringForm
	{
		Hexadecimal,
		Literal
	}

    #endregion


}
