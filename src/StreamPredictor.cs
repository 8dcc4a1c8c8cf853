/*
 * Undoes and applies the sample prediction of Flate and LZW streams, set by the Predictor, Colors,
 * BitsPerComponent and Columns decode parameters. The constructor reads these once. Decode and
 * Encode then branch on the predictor: 2 runs Tiff, 10 and above run the PNG row filters with
 * Paeth as the shared neighbour choice, and any other value passes the data through.
 */
using System;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;

/// <summary>
/// The /Predictor step of the Flate and LZW filters: 1 none, 2 TIFF horizontal differencing,
/// 10 to 15 PNG row filters (each row led by its filter-type byte).
/// </summary>
internal sealed class StreamPredictor
{
	private readonly int predictor;

	private readonly int colors;

	private readonly int bitsPerComponent;

	private readonly int columns;

	internal StreamPredictor(PdfDictionary parms)
	{
		this.predictor = PdfFilter.GetParameter(parms, PdfName.Predictor, 1);
		// Clamped to at least 1 so the derived byte sizes never reach zero.
		this.colors = Math.Max(1, PdfFilter.GetParameter(parms, PdfName.Colors, 1));
		this.bitsPerComponent = Math.Max(1, PdfFilter.GetParameter(parms, PdfName.BitsPerComponent, 8));
		this.columns = Math.Max(1, PdfFilter.GetParameter(parms, PdfName.Columns, 1));
	}

	internal bool IsActive => this.predictor >= 2;

	/// <summary>
	/// Bytes per whole pixel, never below 1; row length in bytes.
	/// </summary>
	private int PixelBytes => Math.Max(1, (this.colors * this.bitsPerComponent + 7) / 8);

	/// <summary>
	/// Rounded up to whole bytes: 1 colour at 1 bit over 10 columns gives (10 + 7) / 8 = 2 bytes.
	/// </summary>
	private int RowBytes => (this.colors * this.bitsPerComponent * this.columns + 7) / 8;

	internal byte[] Decode(byte[] data)
	{
		if (this.predictor == 2)
		{
			byte[] result = (byte[])data.Clone();
			this.Tiff(result, true);
			return result;
		}
		if (this.predictor < 10)
		{
			// Predictors below 10 other than 2, including 1, return the input array itself.
			return data;
		}
		int rowBytes = this.RowBytes;
		int bpp = this.PixelBytes;
		// Each stored row is a filter-type byte plus rowBytes data bytes. Example: rowBytes 4 and
		// 12 input bytes give 2 rows and rest 2 (a type byte and one data byte), so the output
		// holds 8 + 1 = 9 bytes.
		int rows = data.Length / (rowBytes + 1);
		// A last partial row is kept as far as it goes.
		int rest = data.Length - rows * (rowBytes + 1);
		byte[] output = new byte[rows * rowBytes + Math.Max(0, rest - 1)];
		byte[] previous = new byte[rowBytes];
		byte[] current = new byte[rowBytes];
		int inPos = 0;
		int outPos = 0;
		while (inPos < data.Length)
		{
			int type = data[inPos++];
			int count = Math.Min(rowBytes, data.Length - inPos);
			// Clearing keeps the bytes that a short row lacks at zero, instead of values left over
			// from two rows back.
			Array.Clear(current, 0, rowBytes);
			Buffer.BlockCopy(data, inPos, current, 0, count);
			inPos += count;
			for (int i = 0; i < count; i++)
			{
				int left = i >= bpp ? current[i - bpp] : 0;
				int up = previous[i];
				int upLeft = i >= bpp ? previous[i - bpp] : 0;
				// Type 0 and unknown types leave the bytes as stored, Average rounds down, and the
				// first row sees zeros above it.
				switch (type)
				{
					case 1: current[i] = (byte)(current[i] + left); break;
					case 2: current[i] = (byte)(current[i] + up); break;
					case 3: current[i] = (byte)(current[i] + ((left + up) >> 1)); break;
					case 4: current[i] = (byte)(current[i] + Paeth(left, up, upLeft)); break;
				}
			}
			Buffer.BlockCopy(current, 0, output, outPos, count);
			outPos += count;
			byte[] swap = previous;
			previous = current;
			current = swap;
		}
		return output;
	}

	/// <summary>
	/// Predictor 2 differences the pixels of each row; 10 to 14 write every row with that PNG
	/// filter type (predictor - 10), and 15 writes every row with the Up filter.
	/// </summary>
	internal byte[] Encode(byte[] data)
	{
		if (this.predictor == 2)
		{
			byte[] result = (byte[])data.Clone();
			this.Tiff(result, false);
			return result;
		}
		if (this.predictor < 10)
		{
			return data;
		}
		int type = this.predictor == 15 ? 2 : this.predictor - 10;
		int rowBytes = this.RowBytes;
		int bpp = this.PixelBytes;
		int rows = (data.Length + rowBytes - 1) / rowBytes;
		byte[] output = new byte[data.Length + rows];
		int outPos = 0;
		for (int row = 0; row < rows; row++)
		{
			int start = row * rowBytes;
			int count = Math.Min(rowBytes, data.Length - start);
			output[outPos++] = (byte)type;
			for (int i = 0; i < count; i++)
			{
				// Neighbours come from the raw input, not from already filtered bytes. Example,
				// Sub with bpp 1: the row 10 12 15 is written as 1 10 2 3.
				int left = i >= bpp ? data[start + i - bpp] : 0;
				int up = row > 0 ? data[start + i - rowBytes] : 0;
				int upLeft = row > 0 && i >= bpp ? data[start + i - bpp - rowBytes] : 0;
				int value = data[start + i];
				switch (type)
				{
					case 1: value -= left; break;
					case 2: value -= up; break;
					case 3: value -= (left + up) >> 1; break;
					case 4: value -= Paeth(left, up, upLeft); break;
				}
				output[outPos++] = (byte)value;
			}
		}
		return output;
	}

	/// <summary>
	/// Picks whichever of left, up and up-left is nearest to left + up - up-left, with ties going
	/// to left and then up. Example: 10, 20, 15 gives p = 15 and distances 5, 5, 0, so 15 wins.
	/// </summary>
	private static int Paeth(int a, int b, int c)
	{
		int p = a + b - c;
		int pa = Math.Abs(p - a);
		int pb = Math.Abs(p - b);
		int pc = Math.Abs(p - c);
		if (pa <= pb && pa <= pc)
			return a;
		return pb <= pc ? b : c;
	}

	/// <summary>
	/// TIFF predictor 2 on 8-bit components (byte differences) or other widths (per-sample
	/// differences read and written bit by bit).
	/// </summary>
	private void Tiff(byte[] data, bool decode)
	{
		int rowBytes = this.RowBytes;
		int bpc = this.bitsPerComponent;
		int mask = bpc >= 32 ? -1 : (1 << bpc) - 1;
		// Only whole rows are touched, and a trailing partial row stays as it is.
		for (int start = 0; start + rowBytes <= data.Length; start += rowBytes)
		{
			if (bpc == 8)
			{
				if (decode)
				{
					for (int i = this.colors; i < rowBytes; i++)
						data[start + i] = (byte)(data[start + i] + data[start + i - this.colors]);
				}
				else
				{
					// Encoding runs right to left so each difference uses the original left
					// sample, and decoding runs left to right so each sum uses the restored one.
					// Example with 1 colour: 5 7 10 encodes to 5 2 3 and decodes back.
					for (int i = rowBytes - 1; i >= this.colors; i--)
						data[start + i] = (byte)(data[start + i] - data[start + i - this.colors]);
				}
				continue;
			}
			int samples = this.colors * this.columns;
			int[] values = new int[samples];
			for (int s = 0; s < samples; s++)
				values[s] = ReadBits(data, start * 8 + s * bpc, bpc);
			if (decode)
			{
				for (int s = this.colors; s < samples; s++)
					values[s] = (values[s] + values[s - this.colors]) & mask;
			}
			else
			{
				for (int s = samples - 1; s >= this.colors; s--)
					values[s] = (values[s] - values[s - this.colors]) & mask;
			}
			for (int s = 0; s < samples; s++)
				WriteBits(data, start * 8 + s * bpc, bpc, values[s]);
		}
	}

	private static int ReadBits(byte[] data, int bit, int count)
	{
		int value = 0;
		for (int i = 0; i < count; i++, bit++)
			value = (value << 1) | ((data[bit >> 3] >> (7 - (bit & 7))) & 1);
		return value;
	}

	private static void WriteBits(byte[] data, int bit, int count, int value)
	{
		// Writes the low count bits most significant first, setting or clearing each one, so
		// padding bits at the row end keep their values.
		for (int i = count - 1; i >= 0; i--, bit++)
		{
			int mask = 1 << (7 - (bit & 7));
			if (((value >> i) & 1) != 0)
				data[bit >> 3] |= (byte)mask;
			else
				data[bit >> 3] &= (byte)~mask;
		}
	}
}
