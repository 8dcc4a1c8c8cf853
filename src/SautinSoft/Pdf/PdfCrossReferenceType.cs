/*
 * Cross-reference kinds: Stream is zero and the default, Table is one.
 */
namespace SautinSoft.Pdf
{
	public enum PdfCrossReferenceType
	{
		Stream, Table
	}
}
