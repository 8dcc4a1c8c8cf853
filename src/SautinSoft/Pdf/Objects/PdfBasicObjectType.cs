/*
 * Basic object kinds numbered from zero; Null is the default value.
 */
namespace SautinSoft.Pdf.Objects
{
	public enum PdfBasicObjectType
	{
		Null,
		Number,
		Name,
		String,
		IndirectObject,
		Dictionary,
		Boolean,
		Array,
		Stream
	}
}
