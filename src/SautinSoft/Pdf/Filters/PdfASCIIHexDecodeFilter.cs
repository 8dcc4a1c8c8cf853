/*
 * Implements the ASCII hex stream filter: two hex digits per byte, with '>' marking the end of
 * data.
 */
using System.IO;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	public sealed class PdfASCIIHexDecodeFilter : PdfFilter
	{
		public PdfASCIIHexDecodeFilter()
		{ }
		public override PdfFilterType FilterType => PdfFilterType.ASCIIHexDecode;

		internal override PdfName GetFilterName() => PdfName.ASCIIHexDecode;

		/// <summary>
		/// Whitespace is skipped, any non-hex character throws IOException, and decoding stops at
		/// '&gt;'. An odd final digit becomes the high nibble of a last byte: "A&gt;" gives 0xA0.
		/// </summary>
		private protected override byte[] Decode(byte[] encodedData)
		{
			var resultData = new MemoryStream();
			bool high = true;
			int highValue = 0;
			for (int i = 0; i < encodedData.Length; i++)
			{
				byte b = encodedData[i];
				if (b == '>')
				{
					break;
				}
				if (CalculatorTokenReader.IsWhiteSpace(b, true))
				{
					continue;
				}
				int c = CalculatorTokenReader.GetHexCode(b);
				if (c == -1)
				{
					throw new IOException(@"""<"" (alt+60) and/or "">"" (alt+62) tags are apeared in the wrong places in the encoded data.");
				}
				if (high)
				{
					highValue = c;
				}
				else
				{
					resultData.WriteByte((byte)((highValue << 4) + c));
				}
				high = !high;
			}
			if (!high)
			{
				resultData.WriteByte((byte)(highValue << 4));
			}
			return resultData.ToArray();
		}

		/// <summary>
		/// Writes uppercase digits, high nibble first, so 0x3C becomes "3C", and always ends with
		/// '&gt;'. Empty input yields just "&gt;".
		/// </summary>
		private protected override byte[] Encode(byte[] data)
		{
			var result = new MemoryStream();
			for (int i = 0; i < data.Length; i++)
			{
				byte d = data[i];
				int d2 = (d >> 4) & 0x0F;
				result.WriteByte((byte)(d2 < 10 ? '0' + d2 : 'A' + (d2 - 10)));
				d2 = d & 0x0F;
				result.WriteByte((byte)(d2 < 10 ? '0' + d2 : 'A' + (d2 - 10)));
			}
			result.WriteByte((byte)'>');

			return result.ToArray();
		}
	}
}
