/*
 * Hash algorithms from zero; Unknown is the default and SHA512 is six.
 */
namespace SautinSoft.Pdf.Security
{
	#region HashAlgorithm

	public enum PdfHashAlgorithm
	{
		Unknown,

		MD5,

		SHA1,

		RIPEMD160,

		SHA256,

		SHA384,

		SHA512
	}

	#endregion
}
