using System;

/// <summary>
/// Decodes deflate blocks (RFC 1951): stored, fixed Huffman and dynamic Huffman, through a window
/// of the last windowSize bytes (a power of two). Each step (a block header, the stored lengths, one
/// code length, a literal, a length/distance pair) takes its bits only once all of them are there,
/// so decoding stops when the input runs out and resumes on the next Process call. Input bytes are
/// pulled only as their bits are needed, so what follows the last block stays in the stream.
/// Output goes to stream.Output; with a check owner, stream.Adler follows it.
/// </summary>
internal sealed class InflateBlocks
{
	private enum Mode
	{
		Header,
		StoredLengths,
		Stored,
		TableHead,
		TableCodes,
		TableLengths,
		Codes,
		Done
	}

	private static readonly byte[] order = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

	private static readonly short[] lengthBase = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };

	private static readonly byte[] lengthExtra = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };

	private static readonly int[] distanceBase = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };

	private static readonly byte[] distanceExtra = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

	private readonly ZStream stream;

	private readonly object check;

	private byte[] window;

	/// <summary>Where the next byte goes in the window; bytes before it from flushed on are not yet in the output.</summary>
	private int written;

	private int flushed;

	/// <summary>How many bytes of the window hold data that a distance may reach.</summary>
	private int filled;

	/// <summary>Input bits not yet taken, low bit first; the current step has peeked at the lowest used of them.</summary>
	private ulong bits;

	private int bitCount;

	private int used;

	/// <summary>The r of Process, set to 0 once input is consumed.</summary>
	private int progress;

	private Mode mode;

	private bool last;

	private int left;

	private int lengthCodes;

	private int distanceCodes;

	private int codeLengthCodes;

	private int index;

	private readonly short[] lengths = new short[320];

	private readonly short[] literalCount = new short[16];

	private readonly short[] literalSymbol = new short[288];

	private readonly short[] distanceCount = new short[16];

	private readonly short[] distanceSymbol = new short[30];

	internal InflateBlocks(ZStream stream, object checkFn, int windowSize)
	{
		this.stream = stream;
		this.check = checkFn;
		this.window = new byte[windowSize];
	}

	/// <summary>
	/// Starts again at a block header with an empty window and returns the Adler-32 of the output
	/// so far; with a check owner, stream.Adler starts again at 1.
	/// </summary>
	internal uint Reset()
	{
		uint adler = this.stream.Adler;
		this.mode = Mode.Header;
		this.bits = 0;
		this.bitCount = this.used = 0;
		this.written = this.flushed = this.filled = 0;
		if (this.check != null)
		{
			this.stream.Adler = Adler32.Compute(0u, null, 0, 0);
		}
		return adler;
	}

	internal void Free()
	{
		this.window = null;
	}

	/// <summary>
	/// Puts length bytes of dictionary from offset in the window, for distances to reach; they
	/// are not output.
	/// </summary>
	internal void SetDictionary(byte[] dictionary, int offset, int length)
	{
		Array.Copy(dictionary, offset, this.window, 0, length);
		this.written = this.flushed = this.filled = length;
	}

	/// <summary>
	/// 1 when decoding stands at the byte-aligned lengths of a stored block, as after a sync flush.
	/// </summary>
	internal int SyncPoint()
	{
		return (this.mode == Mode.StoredLengths && this.bitCount == 0) ? 1 : 0;
	}

	/// <summary>
	/// Decodes until the input runs out (returns r, or 0 once input was consumed), the last block
	/// ends (1) or the data is bad (-3, with stream.Message set).
	/// </summary>
	internal int Process(int r)
	{
		this.progress = r;
		int result = this.Run();
		this.Flush();
		return (result == 0) ? this.progress : result;
	}

	private int Run()
	{
		while (true)
		{
			this.used = 0;
			switch (this.mode)
			{
			case Mode.Header:
			{
				if (!this.Need(3))
				{
					return 0;
				}
				this.last = this.Take(1) == 1;
				int type = this.Take(2);
				this.Commit();
				if (type == 0)
				{
					// The rest of the current byte is skipped.
					this.used = this.bitCount & 7;
					this.Commit();
					this.mode = Mode.StoredLengths;
				}
				else if (type == 1)
				{
					for (int i = 0; i < 288 + 30; i++)
					{
						this.lengths[i] = (short)((i < 144) ? 8 : (i < 256) ? 9 : (i < 280) ? 7 : (i < 288) ? 8 : 5);
					}
					Build(this.literalCount, this.literalSymbol, this.lengths, 0, 288);
					Build(this.distanceCount, this.distanceSymbol, this.lengths, 288, 30);
					this.mode = Mode.Codes;
				}
				else if (type == 2)
				{
					this.mode = Mode.TableHead;
				}
				else
				{
					return this.Fail("invalid block type");
				}
				break;
			}
			case Mode.StoredLengths:
				if (!this.Need(32))
				{
					return 0;
				}
				this.left = this.Take(16);
				if (this.Take(16) != (~this.left & 0xFFFF))
				{
					return this.Fail("invalid stored block lengths");
				}
				this.Commit();
				this.mode = Mode.Stored;
				break;
			case Mode.Stored:
				for (; this.left > 0; this.left--)
				{
					if (!this.Need(8))
					{
						return 0;
					}
					this.Put((byte)this.Take(8));
					this.Commit();
				}
				this.mode = this.last ? Mode.Done : Mode.Header;
				break;
			case Mode.TableHead:
				if (!this.Need(14))
				{
					return 0;
				}
				this.lengthCodes = this.Take(5) + 257;
				this.distanceCodes = this.Take(5) + 1;
				this.codeLengthCodes = this.Take(4) + 4;
				this.Commit();
				if (this.lengthCodes > 286 || this.distanceCodes > 30)
				{
					return this.Fail("too many length or distance symbols");
				}
				Array.Clear(this.lengths);
				this.index = 0;
				this.mode = Mode.TableCodes;
				break;
			case Mode.TableCodes:
				for (; this.index < this.codeLengthCodes; this.index++)
				{
					if (!this.Need(3))
					{
						return 0;
					}
					this.lengths[order[this.index]] = (short)this.Take(3);
					this.Commit();
				}
				// The code length code is held in the literal table until the lengths are read.
				if (!Build(this.literalCount, this.literalSymbol, this.lengths, 0, 19))
				{
					return this.Fail("invalid code lengths set");
				}
				Array.Clear(this.lengths);
				this.index = 0;
				this.mode = Mode.TableLengths;
				break;
			case Mode.TableLengths:
				while (this.index < this.lengthCodes + this.distanceCodes)
				{
					int symbol = this.Decode(this.literalCount, this.literalSymbol);
					if (symbol == -1)
					{
						return 0;
					}
					if (symbol < 0)
					{
						return this.Fail("invalid code lengths set");
					}
					if (symbol < 16)
					{
						this.lengths[this.index++] = (short)symbol;
						this.Commit();
						continue;
					}
					// 16 repeats the previous length 3-6 times, 17 and 18 give 3-10 and 11-138 zeros.
					if (symbol == 16 && this.index == 0)
					{
						return this.Fail("invalid bit length repeat");
					}
					int extra = (symbol == 16) ? 2 : (symbol == 17) ? 3 : 7;
					if (!this.Need(extra))
					{
						return 0;
					}
					int repeat = this.Take(extra) + ((symbol == 18) ? 11 : 3);
					short value = (symbol == 16) ? this.lengths[this.index - 1] : (short)0;
					if (this.index + repeat > this.lengthCodes + this.distanceCodes)
					{
						return this.Fail("invalid bit length repeat");
					}
					this.Commit();
					while (repeat-- > 0)
					{
						this.lengths[this.index++] = value;
					}
				}
				if (this.lengths[256] == 0)
				{
					return this.Fail("invalid code -- missing end-of-block");
				}
				if (!Build(this.literalCount, this.literalSymbol, this.lengths, 0, this.lengthCodes) || !Build(this.distanceCount, this.distanceSymbol, this.lengths, this.lengthCodes, this.distanceCodes))
				{
					return this.Fail("invalid literal/lengths set");
				}
				this.mode = Mode.Codes;
				break;
			case Mode.Codes:
				while (true)
				{
					int symbol = this.Decode(this.literalCount, this.literalSymbol);
					if (symbol == -1)
					{
						return 0;
					}
					if (symbol < 256)
					{
						if (symbol < 0)
						{
							return this.Fail("invalid literal/length code");
						}
						this.Put((byte)symbol);
						this.Commit();
						continue;
					}
					if (symbol == 256)
					{
						this.Commit();
						break;
					}
					symbol -= 257;
					if (symbol >= 29)
					{
						return this.Fail("invalid literal/length code");
					}
					if (!this.Need(lengthExtra[symbol]))
					{
						return 0;
					}
					int length = lengthBase[symbol] + this.Take(lengthExtra[symbol]);
					int code = this.Decode(this.distanceCount, this.distanceSymbol);
					if (code == -1)
					{
						return 0;
					}
					if (code < 0 || code >= 30)
					{
						return this.Fail("invalid distance code");
					}
					if (!this.Need(distanceExtra[code]))
					{
						return 0;
					}
					int distance = distanceBase[code] + this.Take(distanceExtra[code]);
					if (distance > this.filled)
					{
						return this.Fail("invalid distance too far back");
					}
					this.Commit();
					int mask = this.window.Length - 1;
					while (length-- > 0)
					{
						this.Put(this.window[(this.written - distance) & mask]);
					}
				}
				this.mode = this.last ? Mode.Done : Mode.Header;
				break;
			default:
				// Done: the last block has ended.
				return 1;
			}
		}
	}

	private int Fail(string message)
	{
		this.stream.Message = message;
		return -3;
	}

	/// <summary>
	/// Makes n more bits available to the current step, pulling input bytes as needed; false when
	/// the input runs out first.
	/// </summary>
	private bool Need(int n)
	{
		while (this.bitCount < this.used + n)
		{
			if (this.stream.AvailableIn == 0)
			{
				return false;
			}
			this.stream.AvailableIn--;
			this.stream.TotalIn++;
			this.bits |= (ulong)this.stream.InputBuffer[this.stream.InputIndex++] << this.bitCount;
			this.bitCount += 8;
			this.progress = 0;
		}
		return true;
	}

	private int Take(int n)
	{
		int value = (int)(this.bits >> this.used) & ((1 << n) - 1);
		this.used += n;
		return value;
	}

	/// <summary>
	/// Drops the bits the current step has taken; a step that stops before this leaves them.
	/// </summary>
	private void Commit()
	{
		this.bits >>= this.used;
		this.bitCount -= this.used;
		this.used = 0;
	}

	/// <summary>
	/// Reads one symbol of a canonical Huffman code bit by bit: -1 when the input runs out first,
	/// -2 for a code the table does not hold.
	/// </summary>
	private int Decode(short[] count, short[] symbol)
	{
		int code = 0;
		int first = 0;
		int index = 0;
		for (int length = 1; length < 16; length++)
		{
			if (!this.Need(1))
			{
				return -1;
			}
			code |= this.Take(1);
			int n = count[length];
			if (code - n < first)
			{
				return symbol[index + code - first];
			}
			index += n;
			first = (first + n) << 1;
			code <<= 1;
		}
		return -2;
	}

	/// <summary>
	/// Fills the counts per code length and the symbols in code order from n code lengths; false
	/// when the lengths hold more codes than fit.
	/// </summary>
	private static bool Build(short[] count, short[] symbol, short[] lengths, int start, int n)
	{
		Array.Clear(count);
		for (int i = 0; i < n; i++)
		{
			count[lengths[start + i]]++;
		}
		int left = 1;
		short[] offsets = new short[16];
		for (int length = 1; length < 16; length++)
		{
			left = (left << 1) - count[length];
			if (left < 0)
			{
				return false;
			}
			if (length < 15)
			{
				offsets[length + 1] = (short)(offsets[length] + count[length]);
			}
		}
		for (int i = 0; i < n; i++)
		{
			if (lengths[start + i] != 0)
			{
				symbol[offsets[lengths[start + i]]++] = (short)i;
			}
		}
		return true;
	}

	private void Put(byte value)
	{
		this.window[this.written++] = value;
		if (this.filled < this.window.Length)
		{
			this.filled++;
		}
		if (this.written == this.window.Length)
		{
			this.Flush();
			this.written = this.flushed = 0;
		}
	}

	/// <summary>
	/// Writes the window's new bytes to the output and, with a check owner, to stream.Adler.
	/// </summary>
	private void Flush()
	{
		int n = this.written - this.flushed;
		if (n == 0)
		{
			return;
		}
		this.stream.Output.Write(this.window, this.flushed, n);
		if (this.check != null)
		{
			this.stream.Adler = Adler32.Compute(this.stream.Adler, this.window, this.flushed, n);
		}
		this.stream.TotalOut += n;
		this.flushed = this.written;
	}
}
