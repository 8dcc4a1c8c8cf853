/// <summary>
/// Decompresses zlib-format data from a ZStream as a resumable state machine. It checks the
/// two-byte header and, when the header asks for one, reads a preset-dictionary id. It then passes
/// compressed blocks to an InflateBlocks window and compares the big-endian Adler-32 trailer with
/// the checksum the window reports. Each header or trailer state consumes one byte and returns when
/// input runs out, so Decode can be called again with more input and continues where it stopped.
/// Initialize must run before Decode. An unwrapped instance skips the header and trailer and starts
/// in Blocks.
/// </summary>
internal sealed class Inflater
{
	private enum InflateState
	{
		Method,
		Flag,
		Dict4,
		Dict3,
		Dict2,
		Dict1,
		Dict0,
		Blocks,
		Check4,
		Check3,
		Check2,
		Check1,
		Done,
		Bad
	}

	private InflateState state;

	internal ZStream stream;

	/// <summary>
	/// Keeps the first header byte so the Flag state can run the mod-31 check on both bytes.
	/// </summary>
	internal int lastByte;

	/// <summary>
	/// Checksum of the decompressed output, taken from window.Reset when the final block ends.
	/// </summary>
	internal uint expectedAdler;

	/// <summary>
	/// Assembled big-endian from four input bytes, for both the dictionary id and the trailer.
	/// </summary>
	internal uint checksum;

	/// <summary>
	/// In the Bad state this marks how SyncFlush may proceed. A 5, set on header and checksum
	/// errors, makes SyncFlush skip the scan and return −3. Otherwise it counts the sync bytes
	/// matched so far.
	/// </summary>
	internal int resultCode;

	internal int windowBits;

	internal InflateBlocks window;

	private bool wrapped = true;

	/// <summary>
	/// The LEN/NLEN bytes of an empty stored block, which a deflate full flush writes.
	/// </summary>
	private static readonly byte[] syncPattern = new byte[4] { 0, 0, byte.MaxValue, byte.MaxValue };

	public Inflater()
	{
	}

	public Inflater(bool wrapped)
	{
		this.wrapped = wrapped;
	}

	internal bool IsWrapped()
	{
		return this.wrapped;
	}

	internal void SetWrapped(bool wrapped)
	{
		this.wrapped = wrapped;
	}

	internal int ResetState()
	{
		this.stream.TotalIn = (this.stream.TotalOut = 0L);
		this.stream.Message = null;
		// Raw streams have no header, so they go straight to Blocks.
		this.state = ((!this.IsWrapped()) ? InflateState.Blocks : InflateState.Method);
		this.window.Reset();
		return 0;
	}

	internal int ReleaseWindow()
	{
		if (this.window != null)
		{
			this.window.Free();
		}
		this.window = null;
		return 0;
	}

	internal int Initialize(ZStream stream, int windowBits)
	{
		this.stream = stream;
		this.stream.Message = null;
		this.window = null;
		// Rejects windowBits outside 8 to 15 before any window is allocated.
		if (windowBits < 8 || windowBits > 15)
		{
			this.ReleaseWindow();
			throw new ZStreamException(StringLookup.Get(-1718341033));
		}
		this.windowBits = windowBits;
		// The window holds 1 << windowBits bytes, for example 32768 for 15. This instance is
		// passed in only for wrapped streams.
		this.window = new InflateBlocks(stream, this.IsWrapped() ? this : null, 1 << windowBits);
		this.ResetState();
		return 0;
	}

	internal int Decode(FlushMode flush)
	{
		if (this.stream.InputBuffer == null)
		{
			throw new ZStreamException(StringLookup.Get(-1718341016));
		}
		int ok = 0;
		// Starts at −5 so that a call that finds no input at a byte-reading state returns −5.
		// After a byte is consumed, result becomes 0.
		int result = -5;
		while (true)
		{
			switch (this.state)
			{
			case InflateState.Done:
				return 1;
			case InflateState.Bad:
				throw new ZStreamException(string.Format(StringLookup.Get(-1718340912), this.stream.Message));
			case InflateState.Method:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.lastByte = this.stream.InputBuffer[this.stream.InputIndex++];
				// The low nibble must be 8, the deflate method.
				if ((this.lastByte & 0xF) != 8)
				{
					this.state = InflateState.Bad;
					this.stream.Message = string.Format(StringLookup.Get(-1718341116), this.lastByte);
					this.resultCode = 5;
					continue;
				}
				// The high nibble plus 8 is the stream's window size. A first byte of 0x78 needs
				// 15, so a smaller windowBits is rejected.
				if ((this.lastByte >> 4) + 8 > this.windowBits)
				{
					this.state = InflateState.Bad;
					this.stream.Message = string.Format(StringLookup.Get(-1718341072), (this.lastByte >> 4) + 8);
					this.resultCode = 5;
					continue;
				}
				this.state = InflateState.Flag;
				continue;
			case InflateState.Flag:
			{
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				int flag = this.stream.InputBuffer[this.stream.InputIndex++] & 0xFF;
				// The two header bytes read as one number must divide by 31. For example, 0x78
				// 0x9C is 30876, which is 31 × 996.
				if (((this.lastByte << 8) + flag) % 31 != 0)
				{
					this.state = InflateState.Bad;
					this.stream.Message = StringLookup.Get(-1718339912);
					this.resultCode = 5;
					continue;
				}
				// Bit 0x20 of the second byte means a dictionary id follows.
				this.state = (((flag & 0x20) == 0) ? InflateState.Blocks : InflateState.Dict4);
				continue;
			}
			case InflateState.Dict4:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.checksum = (uint)((this.stream.InputBuffer[this.stream.InputIndex++] << 24) & 0xFF000000L);
				this.state = InflateState.Dict3;
				continue;
			case InflateState.Dict3:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.checksum += ((uint)this.stream.InputBuffer[this.stream.InputIndex++] << 16) & 0xFF0000u;
				this.state = InflateState.Dict2;
				continue;
			case InflateState.Dict2:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.checksum += ((uint)this.stream.InputBuffer[this.stream.InputIndex++] << 8) & 0xFF00u;
				this.state = InflateState.Dict1;
				continue;
			case InflateState.Dict1:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.checksum += this.stream.InputBuffer[this.stream.InputIndex++] & 0xFFu;
				this.stream.Adler = this.checksum;
				this.state = InflateState.Dict0;
				// Returns 2 with stream.Adler set to the dictionary id. The caller must then call
				// SetDictionary, because a Decode call in Dict0 fails.
				return 2;
			case InflateState.Dict0:
				this.state = InflateState.Bad;
				this.stream.Message = StringLookup.Get(-1718339574);
				this.resultCode = 0;
				return -2;
			case InflateState.Blocks:
				result = this.window.Process(result);
				// A −3 from the window moves to Bad with resultCode 0, so SyncFlush may then scan
				// for a sync point.
				if (result == -3)
				{
					this.state = InflateState.Bad;
					this.resultCode = 0;
					continue;
				}
				if (result == 0)
				{
					result = ok;
				}
				// Anything other than 1, which marks the end of the final block, goes straight
				// back to the caller.
				if (result != 1)
				{
					return result;
				}
				result = ok;
				this.expectedAdler = this.window.Reset();
				// Raw streams have no trailer to check.
				if (!this.IsWrapped())
				{
					this.state = InflateState.Done;
					return 1;
				}
				this.state = InflateState.Check4;
				continue;
			case InflateState.Check4:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.checksum = (uint)((this.stream.InputBuffer[this.stream.InputIndex++] << 24) & 0xFF000000L);
				this.state = InflateState.Check3;
				continue;
			case InflateState.Check3:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.checksum += ((uint)this.stream.InputBuffer[this.stream.InputIndex++] << 16) & 0xFF0000u;
				this.state = InflateState.Check2;
				continue;
			case InflateState.Check2:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.checksum += ((uint)this.stream.InputBuffer[this.stream.InputIndex++] << 8) & 0xFF00u;
				this.state = InflateState.Check1;
				continue;
			case InflateState.Check1:
				if (this.stream.AvailableIn == 0)
				{
					return result;
				}
				result = ok;
				this.stream.AvailableIn--;
				this.stream.TotalIn++;
				this.checksum += this.stream.InputBuffer[this.stream.InputIndex++] & 0xFFu;
				// Done is reached only when the trailer equals the checksum of the output.
				if (this.expectedAdler == this.checksum)
				{
					this.state = InflateState.Done;
					return 1;
				}
				this.state = InflateState.Bad;
				this.stream.Message = StringLookup.Get(-1718340261);
				this.resultCode = 5;
				continue;
			default:
				throw new ZStreamException(StringLookup.Get(-1718340354));
			}
		}
	}

	internal int SetDictionary(byte[] dictionary)
	{
		int offset = 0;
		int length = dictionary.Length;
		if (this.state != InflateState.Dict0)
		{
			throw new ZStreamException(StringLookup.Get(-1718340354));
		}
		// Seed 1 is the Adler-32 starting value. The dictionary must produce the id read from the
		// header.
		if (Adler32.Compute(1u, dictionary, 0, dictionary.Length) != this.stream.Adler)
		{
			return -3;
		}
		// Resets Adler to the checksum of empty input.
		this.stream.Adler = Adler32.Compute(0u, null, 0, 0);
		// Only the last (window size − 1) bytes are kept. With windowBits 8 and a 300-byte
		// dictionary, length is 255 and offset is 45.
		if (length >= 1 << this.windowBits)
		{
			length = (1 << this.windowBits) - 1;
			offset = dictionary.Length - length;
		}
		this.window.SetDictionary(dictionary, offset, length);
		this.state = InflateState.Blocks;
		return 0;
	}

	internal int SyncFlush()
	{
		// Forces Bad so that a later Decode cannot continue until a sync point is found.
		if (this.state != InflateState.Bad)
		{
			this.state = InflateState.Bad;
			this.resultCode = 0;
		}
		int num;
		if ((num = this.stream.AvailableIn) == 0)
		{
			return -5;
		}
		int num2 = this.stream.InputIndex;
		int i = this.resultCode;
		// The match count is carried in resultCode, so a pattern split across two input buffers is
		// still found.
		for (; num != 0 && i < 4; num--)
		{
			if (this.stream.InputBuffer[num2] == syncPattern[i])
			{
				i++;
			}
			else if (this.stream.InputBuffer[num2] != 0)
			{
				i = 0;
			}
			else
			{
				// A zero that breaks the match keeps the zeros already seen as a new start. After
				// 00 00 another 00 keeps 2, and after 00 00 FF a 00 gives 1.
				i = 4 - i;
			}
			num2++;
		}
		// The scanned bytes are consumed even when no full pattern was found.
		this.stream.TotalIn += num2 - this.stream.InputIndex;
		this.stream.InputIndex = num2;
		this.stream.AvailableIn = num;
		this.resultCode = i;
		if (i != 4)
		{
			return -3;
		}
		long totalIn = this.stream.TotalIn;
		long totalOut = this.stream.TotalOut;
		// ResetState zeroes the totals, so they are saved and restored around it.
		this.ResetState();
		this.stream.TotalIn = totalIn;
		this.stream.TotalOut = totalOut;
		this.state = InflateState.Blocks;
		return 0;
	}

	internal int ReadOutput(ZStream stream)
	{
		// Ignores its argument and reports the window's sync-point status.
		return this.window.SyncPoint();
	}
}
