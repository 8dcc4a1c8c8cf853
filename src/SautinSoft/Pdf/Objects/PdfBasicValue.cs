namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Base class for the PDF simple values (boolean, number, name and string).
	/// </summary>
	public abstract class PdfBasicValue : PdfBasicObject
	{
		private protected PdfBasicValue()
		{
		}
	}
}
