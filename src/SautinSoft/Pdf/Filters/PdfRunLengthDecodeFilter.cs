using System.IO;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	/// Represents the RunLengthDecode filter: a length byte 0 to 127 copies the next length + 1
	/// bytes, 129 to 255 repeats the next byte 257 - length times, and 128 ends the data.
	/// </summary>
	public sealed class PdfRunLengthDecodeFilter : PdfFilter
	{
		/// <summary>
		/// Initializes a new RunLengthDecode filter.
		/// </summary>
		public PdfRunLengthDecodeFilter()
		{ }

		public override PdfFilterType FilterType => PdfFilterType.RunLengthDecode;

		internal override PdfName GetFilterName() => PdfName.RunLengthDecode;

		private protected override byte[] Decode(byte[] encodedData)
		{
			MemoryStream output = new MemoryStream();
			int i = 0;
			while (i < encodedData.Length)
			{
				int length = encodedData[i++];
				if (length == 128)
				{
					break;
				}
				if (length < 128)
				{
					int count = System.Math.Min(length + 1, encodedData.Length - i);
					output.Write(encodedData, i, count);
					i += count;
				}
				else if (i < encodedData.Length)
				{
					byte value = encodedData[i++];
					for (int n = 257 - length; n > 0; n--)
					{
						output.WriteByte(value);
					}
				}
			}
			return output.ToArray();
		}

		/// <summary>
		/// Runs of 2 to 128 equal bytes become repeat records, other bytes literal records of up
		/// to 128 bytes; the end marker 128 closes the data.
		/// </summary>
		private protected override byte[] Encode(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			int i = 0;
			while (i < data.Length)
			{
				int run = 1;
				while (i + run < data.Length && run < 128 && data[i + run] == data[i])
				{
					run++;
				}
				if (run > 1)
				{
					output.WriteByte((byte)(257 - run));
					output.WriteByte(data[i]);
					i += run;
					continue;
				}
				int start = i;
				while (i < data.Length && i - start < 128 && (i + 1 >= data.Length || data[i + 1] != data[i]))
				{
					i++;
				}
				if (i == start)
				{
					i++;
				}
				output.WriteByte((byte)(i - start - 1));
				output.Write(data, start, i - start);
			}
			output.WriteByte(128);
			return output.ToArray();
		}
	}
}
