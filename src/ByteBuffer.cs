using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A growing list of bytes with a fixed upper limit on its length, used to collect a line or a
/// token.
/// </summary>
internal sealed class ByteBuffer : IEnumerable<byte>
{
	private readonly int limit;

	private byte[] items;

	private int count;

	public ByteBuffer(int limit)
	{
		this.limit = limit;
		this.items = new byte[Math.Min(Math.Max(limit, 1), 64)];
	}

	public int Count => this.count;

	public byte this[int index]
	{
		get
		{
			if ((uint)index >= (uint)this.count)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			return this.items[index];
		}
	}

	/// <summary>The most bytes the buffer holds.</summary>
	internal int hbb() => this.limit;

	/// <summary>Appends a byte; a full buffer ignores it.</summary>
	public void Add(byte value)
	{
		if (this.count >= this.limit)
		{
			return;
		}
		if (this.count == this.items.Length)
		{
			Array.Resize(ref this.items, (int)Math.Min((long)this.items.Length * 2, this.limit));
		}
		this.items[this.count++] = value;
	}

	public void Clear() => this.count = 0;

	public byte[] ToArray()
	{
		byte[] result = new byte[this.count];
		Array.Copy(this.items, result, this.count);
		return result;
	}

	public IEnumerator<byte> GetEnumerator()
	{
		for (int i = 0; i < this.count; i++)
		{
			yield return this.items[i];
		}
	}

	IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
}
