/*
 * Decodes and encodes LZW data as codes of 9 to 12 bits, most significant bit first. The stream
 * predictor runs after decoding and before encoding. Decode keeps a table of byte strings, and
 * Encode keys its table by the prefix code and the next byte. Both sides widen the codes at the
 * same table size, which earlyChange moves one code earlier, so data round-trips only when both
 * use the same value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	/// Represents the LZWDecode filter (variable-width codes of 9 to 12 bits, with an optional
	/// predictor).
	/// </summary>
	public sealed class PdfLZWDecodeFilter : PdfFilter
	{
		private const int ClearTable = 256;

		private const int EndOfData = 257;

		private readonly PdfDictionary parms;

		private readonly StreamPredictor predictor;

		/// <summary>
		/// 1 (the default) widens the codes one code early, 0 widens them when the table is full.
		/// </summary>
		private readonly int earlyChange;

		/// <summary>
		/// Initializes a new LZWDecode filter without a predictor.
		/// </summary>
		public PdfLZWDecodeFilter() : this(null)
		{ }

		internal PdfLZWDecodeFilter(PdfDictionary parms)
		{
			this.parms = parms;
			this.predictor = new StreamPredictor(parms);
			// Any value but 0 reads as 1, an absent entry too; for example 2 gives 1.
			this.earlyChange = GetParameter(parms, PdfName.EarlyChange, 1) == 0 ? 0 : 1;
		}

		public override PdfFilterType FilterType => PdfFilterType.LZWDecode;

		internal override PdfName GetFilterName() => PdfName.LZWDecode;

		internal override PdfDictionary GetDecodeParms() => this.parms;

		/// <summary>
		/// Stops at the end-of-data code or at the end of the input.
		/// </summary>
		private protected override byte[] Decode(byte[] encodedData)
		{
			MemoryStream output = new MemoryStream();
			List<byte[]> table = NewTable();
			int codeLength = 9;
			int bitBuffer = 0;
			int bitCount = 0;
			byte[] previous = null;
			for (int i = 0; i < encodedData.Length; i++)
			{
				// Older bits shift out of the int unmasked. Only the low bitCount bits are read,
				// and there are at most 19 of them.
				bitBuffer = (bitBuffer << 8) | encodedData[i];
				bitCount += 8;
				while (bitCount >= codeLength)
				{
					// With bitCount 16 and codeLength 9, this shifts right by 7 and masks with
					// 0x1FF.
					int code = (bitBuffer >> (bitCount - codeLength)) & ((1 << codeLength) - 1);
					bitCount -= codeLength;
					if (code == ClearTable)
					{
						table = NewTable();
						codeLength = 9;
						previous = null;
						continue;
					}
					if (code == EndOfData)
					{
						// Bytes after the end-of-data code are ignored.
						return this.Finish(output);
					}
					byte[] entry;
					if (code < table.Count)
					{
						entry = table[code];
						if (previous != null)
						{
							// Each code after the first adds the previous string plus the first
							// byte of the current one.
							table.Add(Append(previous, entry[0]));
						}
					}
					else if (previous != null && code == table.Count)
					{
						// The code names the entry being built: it is the previous string plus its
						// own first byte.
						entry = Append(previous, previous[0]);
						table.Add(entry);
					}
					else
					{
						// This is reached by a code beyond the next free slot, or by the next free
						// slot when no code came before it.
						throw new InvalidPdfFilterEncodedDataException("LZW code " + code + " is out of range.", null);
					}
					output.Write(entry, 0, entry.Length);
					previous = entry;
					// With earlyChange 1, reaching 511 entries switches to 10 bits; with 0, this
					// happens at 512.
					if (table.Count + this.earlyChange >= (1 << codeLength) && codeLength < 12)
					{
						codeLength++;
					}
				}
			}
			return this.Finish(output);
		}

		private byte[] Finish(MemoryStream output)
		{
			byte[] result = output.ToArray();
			return this.predictor.IsActive ? this.predictor.Decode(result) : result;
		}

		/// <summary>
		/// Starts with a clear-table code, emits a clear-table code whenever the table fills, and
		/// ends with the end-of-data code.
		/// </summary>
		private protected override byte[] Encode(byte[] data)
		{
			if (this.predictor.IsActive)
			{
				data = this.predictor.Encode(data);
			}
			MemoryStream output = new MemoryStream();
			int bitBuffer = 0;
			int bitCount = 0;
			int codeLength = 9;
			void Write(int code)
			{
				bitBuffer = (bitBuffer << codeLength) | code;
				bitCount += codeLength;
				while (bitCount >= 8)
				{
					output.WriteByte((byte)(bitBuffer >> (bitCount - 8)));
					bitCount -= 8;
				}
				// Only the unwritten bits stay, so the buffer never holds more than 19 bits.
				bitBuffer &= (1 << bitCount) - 1;
			}

			Dictionary<long, int> table = new Dictionary<long, int>();
			// Codes 256 and 257 are reserved, so new entries start at 258.
			int nextCode = 258;
			Write(ClearTable);
			int current = -1;
			foreach (byte b in data)
			{
				if (current < 0)
				{
					current = b;
					continue;
				}
				long key = ((long)current << 8) | b;
				if (table.TryGetValue(key, out int code))
				{
					current = code;
					continue;
				}
				Write(current);
				table[key] = nextCode++;
				current = b;
				// nextCode runs one ahead of the decoder's table count, so this '>' matches the
				// decoder's '>='.
				if (nextCode + this.earlyChange > (1 << codeLength))
				{
					if (codeLength < 12)
					{
						codeLength++;
					}
					else
					{
						// The clear code is still written at 12 bits, because the width resets
						// only after it.
						Write(ClearTable);
						table.Clear();
						nextCode = 258;
						codeLength = 9;
					}
				}
			}
			if (current >= 0)
			{
				Write(current);
				// This mirrors the entry the decoder adds for the last code, so end-of-data is
				// written at the width the decoder expects.
				nextCode++;
				if (nextCode + this.earlyChange > (1 << codeLength) && codeLength < 12)
				{
					codeLength++;
				}
			}
			Write(EndOfData);
			if (bitCount > 0)
			{
				// The last partial byte is padded with zero bits on the right.
				output.WriteByte((byte)(bitBuffer << (8 - bitCount)));
			}
			return output.ToArray();
		}

		private static List<byte[]> NewTable()
		{
			List<byte[]> table = new List<byte[]>(4096);
			for (int i = 0; i < 256; i++)
			{
				table.Add(new byte[] { (byte)i });
			}
			// The two empty slots stand for the control codes, which puts the first added entry at
			// 258.
			table.Add(null);
			table.Add(null);
			return table;
		}

		private static byte[] Append(byte[] prefix, byte last)
		{
			byte[] result = new byte[prefix.Length + 1];
			Buffer.BlockCopy(prefix, 0, result, 0, prefix.Length);
			result[prefix.Length] = last;
			return result;
		}
	}
}
