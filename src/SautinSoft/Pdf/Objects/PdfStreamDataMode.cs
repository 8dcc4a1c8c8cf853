/*
 * Two stream data modes: Read is zero and the default, Write is one.
 */
namespace SautinSoft.Pdf.Objects
{
	#region Mode

	public enum PdfStreamDataMode
	{
		Read,
		Write
	}

	#endregion
}
