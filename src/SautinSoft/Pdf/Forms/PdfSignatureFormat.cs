using System;

namespace SautinSoft.Pdf.Forms
{
	/// <summary>
	/// Unknown is zero. PKCS1 and PKCS7_SHA1 carry Obsolete, so code that names them builds with a
	/// warning.
	/// </summary>
	public enum PdfSignatureFormat
	{
		/// <summary>
		///     Represents an unknown signature format.
		/// </summary>
		Unknown,

		/// <summary>
		///     Represents signature with a format 'PKCS1'.
		/// </summary>
		[Obsolete("PKCS#1 signatures are deprecated with PDF 2.0. Use PKCS7 or CAdES instead.")]
		PKCS1,

		/// <summary>
		///     Represents signature with a format 'CAdES'.
		/// </summary>
		CAdES,

		/// <summary>
		///     Represents signature with a format 'PKCS7'.
		/// </summary>
		PKCS7,

		/// <summary>
		///     Represents signature with a format 'PKCS7_SHA1'.
		/// </summary>
		[Obsolete("PKCS#7 SHA-1 signatures are deprecated with PDF 2.0. Use PKCS7 or CAdES instead.")]
		PKCS7_SHA1,

		/// <summary>
		///     Represents signature with a format 'RFC3161'.
		/// </summary>
		RFC3161
	}
}
