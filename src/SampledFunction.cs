/*
 * Evaluates a PDF sampled function. The constructor reads the decoded stream once into samples
 * scaled to [0, 1]. Evaluate clamps each input to Domain, maps it onto the Size grid through
 * Encode, interpolates linearly between neighbouring samples, then maps the result through Decode
 * and clamps it to Range. Samples are laid out output-fastest: for n outputs, sample (i0, i1, o)
 * sits at o + i0·n + i1·n·Size[0]. The int[] GetDomainPairCount here reads Size, while
 * base.GetDomainPairCount gives the input count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using SautinSoft.Pdf.Objects;

internal sealed class SampledFunction : PdfFunction
{
	private readonly double[] samples;

	private SampledFunction(PdfDictionary dictionary)
		: base(dictionary)
	{
		// The expected sample count is the output count times every Size entry; a negative entry,
		// or a product above int.MaxValue, raises InvalidDataException. For Size [2, 3] with 3
		// outputs, the count is 3·2·3 = 18.
		int[] size = GetDomainPairCount();
		long count = GetOutputCount();
		int inputCount = base.GetDomainPairCount();
		for (int i = 0; i < inputCount; i++)
		{
			if (size[i] < 0)
			{
				throw new InvalidDataException();
			}
			count *= size[i];
			if (count > int.MaxValue)
			{
				throw new InvalidDataException();
			}
		}
		Stream stream = dictionary.Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded);
		try
		{
			byte[] array = new byte[stream.Length];
			stream.Read(array, 0, array.Length);
			BitReader reader = new BitReader(array);
			int bitsPerSample = BitsPerSample();
			// The array is capped at what the bytes can hold: 10 bytes at 12 bits give 80/12 = 6
			// samples, and a bit depth of 0 or less gives none. Missing samples later read as 0.
			long available = ((bitsPerSample > 0) ? (array.LongLength * 8 / bitsPerSample) : 0);
			samples = new double[(int)Math.Min(count, available)];
			for (int index = 0; index < samples.Length && !reader.IsAtEnd(); index++)
			{
				double value = 0.0;
				// Each value is divided by 2^bits − 1 to land in [0, 1], and 1-bit samples are
				// already 0 or 1. The 8-, 16-, 24- and 32-bit cases read whole bytes big-endian.
				// Any other depth leaves 0.0.
				switch (bitsPerSample)
				{
				case 1:
					value = reader.ReadBits(1);
					break;
				case 2:
					value = reader.ReadBits(2) / 3f;
					break;
				case 4:
					value = reader.ReadBits(4) / 15f;
					break;
				case 8:
					value = reader.ReadByte() / 255f;
					break;
				case 12:
					value = reader.ReadBits(12) / 4095f;
					break;
				case 16:
					value = ((reader.ReadByte() << 8) | reader.ReadByte()) / 65535f;
					break;
				case 24:
					value = ((reader.ReadByte() << 16) | (reader.ReadByte() << 8) | reader.ReadByte()) / 16777215f;
					break;
				case 32:
					value = (uint)((reader.ReadByte() << 24) | (reader.ReadByte() << 16) | (reader.ReadByte() << 8) | reader.ReadByte()) / 4294967295f;
					break;
				}
				samples[index] = value;
			}
		}
		finally
		{
			if (stream != null)
			{
				((IDisposable)stream).Dispose();
			}
		}
	}

	[SpecialName]
	public override FunctionKind GetFunctionType()
	{
		return FunctionKind.Sampled;
	}

	[SpecialName]
	public override int GetOutputCount()
	{
		// Range holds a min/max pair per output, so six numbers mean 3 outputs.
		return ((PdfArray)(object)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Range, new PdfBasicObjectType[1] { PdfBasicObjectType.Array })).Count / 2;
	}

	public new int[] GetDomainPairCount()
	{
		// Each Size entry is cast to PdfInteger; it gives the number of samples along one input
		// dimension.
		return ((IEnumerable<PdfBasicObject>)(PdfArray)(object)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Size, new PdfBasicObjectType[1] { PdfBasicObjectType.Array })).Select((PdfBasicObject item) => ((PdfInteger)(object)item).Value).ToArray();
	}

	public int BitsPerSample()
	{
		return ((PdfInteger)(object)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.BitsPerSample, new PdfBasicObjectType[1] { PdfBasicObjectType.Number })).Value;
	}

	public new int GetRange()
	{
		// Reads Order, with 1 when the entry is absent.
		return DictionaryChain.GetEntryOrDefault(PdfObjectExtensions.GetDictionary(this), PdfName.Order, PdfInteger.Create(1)).Value;
	}

	public double[] EncodeValues()
	{
		PdfArray pdfArray = (PdfArray)(object)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Encode, true, new PdfBasicObjectType[1] { PdfBasicObjectType.Array });
		if (pdfArray != null)
		{
			return ((IEnumerable<PdfBasicObject>)pdfArray).Select((PdfBasicObject item) => ((PdfNumber)(object)item).Value).ToArray();
		}
		// Without Encode, each input defaults to [0, Size−1]: the array starts zeroed and only the
		// odd slots receive Size−1, so Size [4, 2] gives [0, 3, 0, 1].
		int[] array = GetDomainPairCount();
		double[] array2 = new double[array.Length * 2];
		int num = 1;
		foreach (int num2 in array)
		{
			array2[num] = num2 - 1;
			num += 2;
		}
		return array2;
	}

	public double[] DecodeValues()
	{
		PdfArray pdfArray = (PdfArray)(object)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Decode, true, new PdfBasicObjectType[1] { PdfBasicObjectType.Array });
		if (pdfArray != null)
		{
			return ((IEnumerable<PdfBasicObject>)pdfArray).Select((PdfBasicObject item) => ((PdfNumber)(object)item).Value).ToArray();
		}
		// Without Decode, the base range array serves as the decode pair for each output.
		return base.GetRange();
	}

	private double GetSample(int index)
	{
		// Indices past the stored samples read as 0, which covers streams shorter than Size
		// requires.
		return (index < samples.Length) ? samples[index] : 0.0;
	}

	private double InterpolateSamples(int[] strides, int[] lower, int[] upper, double[] fractions, int dimension, int offset)
	{
		// Multilinear interpolation: each dimension adds its lower or upper grid index times its
		// stride to offset, and dimension 0 reads two samples. A call at dimension d therefore
		// reads 2^(d+1) samples and blends each pair by that dimension's fraction.
		int lowIndex = lower[dimension] * strides[dimension] + offset;
		int highIndex = upper[dimension] * strides[dimension] + offset;
		double low;
		double high;
		if (dimension == 0)
		{
			low = GetSample(lowIndex);
			high = GetSample(highIndex);
		}
		else
		{
			low = InterpolateSamples(strides, lower, upper, fractions, dimension - 1, lowIndex);
			high = InterpolateSamples(strides, lower, upper, fractions, dimension - 1, highIndex);
		}
		return low + (high - low) * fractions[dimension];
	}

	public override double[] Evaluate(double[] input)
	{
		int inputCount = base.GetDomainPairCount();
		int outputCount = GetOutputCount();
		int[] lower = new int[inputCount];
		int[] upper = new int[inputCount];
		int[] strides = new int[inputCount];
		double[] fractions = new double[inputCount];
		double[] result = new double[outputCount];
		double[] domain = GetDomain();
		double[] range = base.GetRange();
		double[] encode = EncodeValues();
		double[] decode = DecodeValues();
		int[] size = GetDomainPairCount();
		for (int i = 0; i < inputCount; i++)
		{
			// After the grid clamp, a position of 1.5 gives lower 1, upper 2 and fraction 0.5; on
			// an exact grid point lower equals upper and the fraction is 0.
			double position = Clamp(input[i], domain[i * 2], domain[i * 2 + 1]);
			position = Interpolate(position, domain[i * 2], domain[i * 2 + 1], encode[i * 2], encode[i * 2 + 1]);
			position = Clamp(position, 0.0, size[i] - 1);
			lower[i] = (int)Math.Floor(position);
			upper[i] = (int)Math.Ceiling(position);
			fractions[i] = position - lower[i];
		}
		// Strides follow the output-fastest layout: with 3 outputs and Size [2, 3, 4], they are 3,
		// 6 and 18.
		strides[0] = outputCount;
		for (int i = 1; i < inputCount; i++)
		{
			strides[i] = strides[i - 1] * size[i - 1];
		}
		for (int output = 0; output < outputCount; output++)
		{
			double value;
			// One and two inputs are unrolled, and rowStride there equals strides[1]; three or
			// more inputs recurse through InterpolateSamples.
			if (inputCount == 1)
			{
				double low = GetSample(lower[0] * outputCount + output);
				double high = GetSample(upper[0] * outputCount + output);
				value = low + (high - low) * fractions[0];
			}
			else if (inputCount == 2)
			{
				int rowStride = outputCount * size[0];
				double lowLow = GetSample(lower[0] * outputCount + lower[1] * rowStride + output);
				double highLow = GetSample(upper[0] * outputCount + lower[1] * rowStride + output);
				double lowHigh = GetSample(lower[0] * outputCount + upper[1] * rowStride + output);
				double highHigh = GetSample(upper[0] * outputCount + upper[1] * rowStride + output);
				double bottom = lowLow + (highLow - lowLow) * fractions[0];
				double top = lowHigh + (highHigh - lowHigh) * fractions[0];
				value = bottom + (top - bottom) * fractions[1];
			}
			else
			{
				value = InterpolateSamples(strides, lower, upper, fractions, inputCount - 1, output);
			}
			// The interpolated value goes through Interpolate from [0, 1] onto this output's
			// Decode pair, and is then clamped to its Range pair.
			result[output] = Interpolate(value, 0.0, 1.0, decode[output * 2], decode[output * 2 + 1]);
			result[output] = Clamp(result[output], range[output * 2], range[output * 2 + 1]);
		}
		return result;
	}

	public static SampledFunction Create(PdfDictionary dictionary)
	{
		// The constructor is private, so instances come only from here, through GetOrCreate on the
		// dictionary.
		return PdfObjectExtensions.GetOrCreate<SampledFunction>(dictionary, () => new SampledFunction(dictionary));
	}

	/// <summary>
	/// position indexes the current byte, and bitOffset counts the bits of that byte already
	/// consumed.
	/// </summary>
	private sealed class BitReader
	{
		private byte[] data;

		private int position;

		private int bitOffset;

		public BitReader(byte[] data)
		{
			this.data = data;
			Reset();
		}

		public bool IsAtEnd()
		{
			return position >= data.Length;
		}

		public void Reset()
		{
			position = 0;
			bitOffset = 0;
		}

		public int ReadBits(int count)
		{
			// At the end of data the result is 0. A read cut short returns only the bits gathered,
			// so asking for 4 bits with 2 left yields a 2-bit value.
			if (IsAtEnd())
			{
				return 0;
			}
			// Samples are packed high-order bit first.
			int value = 0;
			for (; count > 0 && !IsAtEnd(); count--)
			{
				value = (value << 1) | ((data[position] >> (7 - bitOffset)) & 1);
				// After the eighth bit the offset wraps to 0 and the next byte is used.
				if (++bitOffset > 7)
				{
					bitOffset = 0;
					position++;
				}
			}
			return value;
		}

		public int ReadByte()
		{
			if (!IsAtEnd())
			{
				// Resets bitOffset and returns the byte at position; past the end it returns 0
				// without moving.
				bitOffset = 0;
				return data[position++];
			}
			return 0;
		}
	}
}
