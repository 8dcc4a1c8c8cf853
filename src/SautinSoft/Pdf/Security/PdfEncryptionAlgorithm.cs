/*
 * Encryption algorithms: AES is zero and the default, RC4 is one.
 */
namespace SautinSoft.Pdf.Security
{
	public enum PdfEncryptionAlgorithm
	{
		AES,
		RC4
	}
}
