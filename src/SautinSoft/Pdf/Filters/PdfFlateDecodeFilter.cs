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
		/// Reads a zlib stream (header, deflate blocks, Adler-32 trailer) when the data starts with a
		/// valid zlib header, else raw deflate data from the start. Data cut short or damaged after
		/// some output (a wrong trailer too) keeps the output decoded so far; damage before any
		/// output throws.
		/// </summary>
		private protected override byte[] Decode(byte[] encodedData)
		{
			bool wrapped = encodedData.Length >= 2 && (encodedData[0] & 0x0F) == 8 && ((encodedData[0] << 8) + encodedData[1]) % 31 == 0;
			MemoryStream output = new MemoryStream();
			ZStream stream = new ZStream { InputBuffer = encodedData, AvailableIn = encodedData.Length, Output = output };
			Inflater inflater = new Inflater(wrapped);
			inflater.Initialize(stream, 15);
			try
			{
				// All the input is there at once: decoding stops at the end of the stream or where
				// the input runs out. A dictionary request (2) fails on the next call.
				while (inflater.Decode(FlushMode.Finish) != 1 && stream.AvailableIn > 0)
				{
				}
			}
			catch (ZStreamException ex)
			{
				if (output.Length == 0)
				{
					throw new InvalidPdfFilterEncodedDataException(ex.Message, ex);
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
