using System;
using System.IO;

/// <summary>
/// Reads bytes from a seekable stream through a buffer. It keeps its own position and moves the
/// stream to it before each refill, so other users of the stream do not disturb it.
/// </summary>
internal sealed class ByteSource
{
	private readonly Stream stream;

	private readonly byte[] buffer = new byte[4096];

	/// <summary>Stream position of buffer[0].</summary>
	private long bufferStart;

	private int bufferCount;

	private long position;

	internal ByteSource(Stream stream)
	{
		this.stream = stream;
		this.position = stream.CanSeek ? stream.Position : 0L;
	}

	internal Stream Stream => this.stream;

	internal long Length => this.stream.Length;

	internal long Position
	{
		get => this.position;
		set
		{
			if (value < 0L)
			{
				throw new ArgumentOutOfRangeException(nameof(value));
			}
			this.position = value;
		}
	}

	/// <summary>The next byte, or -1 at the end of the stream.</summary>
	internal int ReadByte()
	{
		long index = this.position - this.bufferStart;
		if (index < 0L || index >= this.bufferCount)
		{
			if (!this.Fill())
			{
				return -1;
			}
			index = 0L;
		}
		this.position++;
		return this.buffer[index];
	}

	/// <summary>Reads up to count bytes; returns how many were read (0 at the end).</summary>
	internal int Read(byte[] data, int offset, int count)
	{
		int total = 0;
		while (count > 0)
		{
			long index = this.position - this.bufferStart;
			if (index < 0L || index >= this.bufferCount)
			{
				if (!this.Fill())
				{
					break;
				}
				index = 0L;
			}
			int n = Math.Min(count, this.bufferCount - (int)index);
			Array.Copy(this.buffer, index, data, offset, n);
			this.position += n;
			offset += n;
			count -= n;
			total += n;
		}
		return total;
	}

	private bool Fill()
	{
		this.stream.Position = this.position;
		this.bufferStart = this.position;
		this.bufferCount = 0;
		int n;
		while (this.bufferCount < this.buffer.Length && (n = this.stream.Read(this.buffer, this.bufferCount, this.buffer.Length - this.bufferCount)) > 0)
		{
			this.bufferCount += n;
		}
		return this.bufferCount > 0;
	}
}
