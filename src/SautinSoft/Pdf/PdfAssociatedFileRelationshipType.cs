/*
 * Associated file relationships numbered from zero; Custom is the default.
 */
namespace SautinSoft.Pdf
{
	public enum PdfAssociatedFileRelationshipType
	{
		Custom,
		Data,
		EncryptedPayload,
		FormData,
		Schema,
		Source,
		Supplement,
		Unspecified
	}
}
