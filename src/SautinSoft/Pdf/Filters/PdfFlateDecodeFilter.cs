using System.IO;
using System.IO.Compression;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	/// Represents the FlateDecode filter (zlib/deflate compression, with an optional predictor).
	/// </summary>
	public sealed class PdfFlateDecodeFilter : PdfFilter
	{
		private readonly PdfDictionary parms;

		private readonly StreamPredictor predictor;

		/// <summary>
		/// Initializes a new FlateDecode filter without a predictor.
		/// </summary>
		public PdfFlateDecodeFilter() : this(null)
		{ }

		internal PdfFlateDecodeFilter(PdfDictionary parms)
		{
			this.parms = parms;
			this.predictor = new StreamPredictor(parms);
		}

		public override PdfFilterType FilterType => PdfFilterType.FlateDecode;

		internal override PdfName GetFilterName() => PdfName.FlateDecode;

		internal override PdfDictionary GetDecodeParms() => this.parms;

		/// <summary>
		/// Skips the two zlib header bytes when present (raw deflate data is read from the start)
		/// and ignores the Adler-32 trailer. Data cut short or damaged after some output keeps the
		/// output decoded so far; damage before any output throws.
		/// </summary>
		private protected override byte[] Decode(byte[] encodedData)
		{
			int offset = 0;
			if (encodedData.Length >= 2 && (encodedData[0] & 0x0F) == 8 && ((encodedData[0] << 8) + encodedData[1]) % 31 == 0)
			{
				offset = (encodedData[1] & 0x20) != 0 ? 6 : 2;
			}
			MemoryStream output = new MemoryStream();
			if (encodedData.Length > offset)
			{
				using (DeflateStream inflater = new DeflateStream(new MemoryStream(encodedData, offset, encodedData.Length - offset, false), CompressionMode.Decompress))
				{
					byte[] buffer = new byte[16384];
					try
					{
						int read;
						while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, read);
						}
					}
					catch (InvalidDataException ex)
					{
						if (output.Length == 0)
						{
							throw new InvalidPdfFilterEncodedDataException(ex.Message, ex);
						}
					}
				}
			}
			byte[] result = output.ToArray();
			return this.predictor.IsActive ? this.predictor.Decode(result) : result;
		}

		/// <summary>
		/// Applies the predictor, if any, then writes a zlib stream.
		/// </summary>
		private protected override byte[] Encode(byte[] data)
		{
			if (this.predictor.IsActive)
			{
				data = this.predictor.Encode(data);
			}
			MemoryStream output = new MemoryStream();
			using (ZLibStream deflater = new ZLibStream(output, CompressionLevel.Optimal, true))
			{
				deflater.Write(data, 0, data.Length);
			}
			return output.ToArray();
		}
	}
}
