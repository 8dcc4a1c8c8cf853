/*
 * Implements the ASCII base-85 stream filter. Decode turns groups of five characters into four
 * bytes, expands 'z' to four zero bytes, skips whitespace, stops at '~' and flushes any partial
 * group. Encode packs four bytes into five characters and emits 'z' for an all-zero group.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	/// The exception that is thrown when <see cref="PdfASCII85DecodeFilter"/> could not decode data.
	/// </summary>
	public sealed class InvalidPdfFilterEncodedDataException : PdfException, ISerializable
	{
		/// <summary>
		/// Initialized an instance of <see cref="InvalidPdfFilterEncodedDataException"/> class with the specified message and the inner exception.
		/// </summary>
		/// <param name="message">A string message to associate with the <see cref="InvalidPdfFilterEncodedDataException"/>.</param>
		/// <param name="innerException">An <see cref="Exception"/> to associate with the current <see cref="InvalidPdfFilterEncodedDataException"/>.</param>
		internal InvalidPdfFilterEncodedDataException(string message, Exception innerException) : base("Filter encoded data is invalid. " + message, innerException)
		{ }
	}

	public sealed class PdfASCII85DecodeFilter : PdfFilter
	{
		public PdfASCII85DecodeFilter()
		{ }
		public override PdfFilterType FilterType => PdfFilterType.ASCII85Decode;

		internal override PdfName GetFilterName() => PdfName.ASCII85Decode;

		/// <summary>
		/// Digits '!' through 'u' stand for 0 to 84, and any other non-whitespace character throws
		/// IOException. A 'z' counts only at a group boundary; elsewhere it falls outside the range
		/// and throws. int arithmetic wraps for large groups, but the four bytes taken by shifting
		/// are still the low 32 bits.
		/// </summary>
		private protected override byte[] Decode(byte[] encodedData)
		{
			MemoryStream result = new MemoryStream();
			int counter = 0;
			int[] chars = new int[5];
			for (int i = 0; i < encodedData.Length; i++)
			{
				int b = encodedData[i];
				if (b == '~')
				{
					break; // EOD found
				}
				 else if (!CalculatorTokenReader.IsWhiteSpace(b, true))
				{
					if (b == 'z' && counter == 0) // 4 zero bytes added
					{
						result.WriteByte(0);
						result.WriteByte(0);
						result.WriteByte(0);
						result.WriteByte(0);
					}
					else
					{
						if (b < '!' || b > 'u')
						{
							throw new IOException(@"<LT (alt+60)? or ~GT (alt+62)? Wrong tag apeared in the encoded data");
						}
						chars[counter] = b - '!'; // 33
						++counter;
						if (counter == 5)
						{
							counter = 0;
							int value = 0;
							for (int j = 0; j < 5; j++)
							{
								value = value * 85 + chars[j];
							}
							result.WriteByte((byte)(value >> 24));
							result.WriteByte((byte)(value >> 16));
							result.WriteByte((byte)(value >> 8));
							result.WriteByte((byte)value);
						}
					}
				}
			}
			// A single leftover digit writes nothing. Two, three or four digits write one, two or
			// three bytes, taken from the top of lastValue.
			int lastValue = 0;
			if (counter == 2)
			{
				lastValue = chars[0] * 85 * 85 * 85 * 85 + chars[1] * 85 * 85 * 85 + 85 * 85 * 85 + 85 * 85 + 85;
				result.WriteByte((byte)(lastValue >> 24));
			}
			else if (counter == 3)
			{
				lastValue = chars[0] * 85 * 85 * 85 * 85 + chars[1] * 85 * 85 * 85 + chars[2] * 85 * 85 + 85 * 85 + 85;
				result.WriteByte((byte)(lastValue >> 24));
				result.WriteByte((byte)(lastValue >> 16));
			}
			else if (counter == 4)
			{
				lastValue = chars[0] * 85 * 85 * 85 * 85 + chars[1] * 85 * 85 * 85 + chars[2] * 85 * 85 + chars[3] * 85 + 85;
				result.WriteByte((byte)(lastValue >> 24));
				result.WriteByte((byte)(lastValue >> 16));
				result.WriteByte((byte)(lastValue >> 8));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Fills the buffer with the most significant digit first by repeated division by 85,
		/// offset by 33, then emits only the first length characters. For example, value 1 becomes
		/// "!!!!\"".
		/// </summary>
		private void EncodeChunk(List<byte> resultData, uint value, byte[] buffer, int length)
		{
			for (int i = buffer.Length - 1; i >= 0; i--)
			{
				buffer[i] = (byte)(value % 85 + 33);
				value /= 85;
			}
			for (int i = 0; i < length; i++)
			{
				resultData.Add(buffer[i]);
			}
		}

		/// <summary>
		/// Bytes are packed big-endian into tuple, with the fourth byte going into the low 8 bits.
		/// A trailing group of n bytes, zero-padded, yields n+1 characters. No end marker is
		/// appended.
		/// </summary>
		private protected override byte[] Encode(byte[] data)
		{
			List<byte> result = new List<byte>();
			int count = 0;
			uint tuple = 0;
			byte[] values = new byte[5];
			for (int i = 0; i < data.Length; i++)
			{
				byte b = data[i];
				if (count >= 3)
				{
					tuple |= b;
					if (tuple == 0)
					{
						result.Add((byte) 'z');
					}
					else
					{
						EncodeChunk(result, tuple, values, values.Length);
					}
					tuple = 0;
					count = 0;
				}
				else
				{
					tuple |= (uint)(b << 24 - count * 8);
					count++;
				}
			}
			if (count > 0)
			{
				EncodeChunk(result, tuple, values, count + 1);
			}
			return result.ToArray();
		}
	}
}
