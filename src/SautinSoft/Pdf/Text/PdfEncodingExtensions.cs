using System;

namespace SautinSoft.Pdf.Text
{
	/// <summary>
	/// Whole-string and whole-array forms of the <see cref="IPdfEncoding"/> methods.
	/// </summary>
	public static class PdfEncodingExtensions
	{
		/// <summary>
		/// Encodes all characters of the string.
		/// </summary>
		public static byte[] GetBytes(this IPdfEncoding encoding, string s)
		{
			if (encoding == null)
				throw new ArgumentNullException(nameof(encoding));
			if (s == null)
				throw new ArgumentNullException(nameof(s));
			byte[] result = new byte[encoding.GetByteCount(s)];
			encoding.GetBytes(s, result, 0);
			return result;
		}

		/// <summary>
		/// Decodes all the bytes.
		/// </summary>
		public static string GetString(this IPdfEncoding encoding, byte[] bytes)
		{
			if (encoding == null)
				throw new ArgumentNullException(nameof(encoding));
			if (bytes == null)
				throw new ArgumentNullException(nameof(bytes));
			return encoding.GetString(bytes, 0, bytes.Length);
		}
	}
}
