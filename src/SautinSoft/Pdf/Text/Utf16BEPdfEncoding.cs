using System.Text;

namespace SautinSoft.Pdf.Text
{
	/// <summary>
	/// UTF-16BE with the byte order mark FE FF written first; decoding skips a leading mark and
	/// an odd last byte.
	/// </summary>
	internal sealed class Utf16BEPdfEncoding : PdfEncoding
	{
		private static readonly Encoding BigEndian = new UnicodeEncoding(true, false);

		public override int GetByteCount(string s) => 2 + BigEndian.GetByteCount(s);

		public override int GetBytes(string s, byte[] bytes, int byteIndex)
		{
			bytes[byteIndex] = 0xFE;
			bytes[byteIndex + 1] = 0xFF;
			return 2 + BigEndian.GetBytes(s, 0, s.Length, bytes, byteIndex + 2);
		}

		public override int GetMaxByteCount(int charCount) => 2 + 2 * charCount;

		public override string GetString(byte[] bytes, int index, int count)
		{
			if (count >= 2 && bytes[index] == 0xFE && bytes[index + 1] == 0xFF)
			{
				index += 2;
				count -= 2;
			}
			return BigEndian.GetString(bytes, index, count & ~1);
		}
	}
}
