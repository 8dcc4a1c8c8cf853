/*
 * Reads bits most-significant first from either a ByteSource or a MemoryStream, chosen by the
 * constructor and recorded in fromStream. When a 0xFF byte is loaded, the byte after it is read
 * ahead into nextByte. Once the 0xFF is used up, that byte supplies only its low seven bits. Reset
 * clears the position so the next read loads a fresh byte.
 */
using System.IO;

internal sealed class BitReader
{
	internal ByteSource byteSource;

	internal MemoryStream stream;

	internal bool fromStream;

	internal int currentByte;

	internal int bitsLeft;

	internal int nextByte;

	internal BitReader(ByteSource source)
	{
		this.byteSource = source;
		this.fromStream = false;
	}

	internal BitReader(MemoryStream stream)
	{
		this.stream = stream;
		this.fromStream = true;
	}

	internal int ReadBit()
	{
		if (this.bitsLeft == 0)
		{
			if (this.currentByte != 255)
			{
				if (this.fromStream)
				{
					this.currentByte = this.stream.ReadByte();
				}
				else
				{
					this.currentByte = this.byteSource.ReadByte();
				}
				this.bitsLeft = 8;
				if (this.currentByte == 255)
				{
					if (this.fromStream)
					{
						this.nextByte = this.stream.ReadByte();
					}
					else
					{
						this.nextByte = this.byteSource.ReadByte();
					}
				}
			}
			else
			{
				this.currentByte = this.nextByte;
				this.bitsLeft = 7;
			}
		}
		// Pre-decrements bitsLeft before shifting, so right after a load (bitsLeft 8) the call
		// returns bit 7.
		return this.currentByte >> --this.bitsLeft & 1;
	}

	internal int ReadBits(int count)
	{
		if (count <= this.bitsLeft)
		{
			// Fast path inside one byte: with bitsLeft 5 and count 3, the byte is shifted right by
			// 2 and masked with 0b111.
			return this.currentByte >> (this.bitsLeft -= count) & ((1 << count) - 1);
		}
		int num = 0;
		do
		{
			// Drains the remaining bits of the current byte into num before the loop loads the
			// next byte.
			num <<= this.bitsLeft;
			count -= this.bitsLeft;
			num |= this.ReadBits(this.bitsLeft);
			if (this.currentByte != 255)
			{
				if (this.fromStream)
				{
					this.currentByte = this.stream.ReadByte();
				}
				else
				{
					this.currentByte = this.byteSource.ReadByte();
				}
				this.bitsLeft = 8;
				if (this.currentByte == 255)
				{
					if (this.fromStream)
					{
						this.nextByte = this.stream.ReadByte();
					}
					else
					{
						this.nextByte = this.byteSource.ReadByte();
					}
				}
			}
			else
			{
				this.currentByte = this.nextByte;
				this.bitsLeft = 7;
			}
		}
		while (count > this.bitsLeft);
		// The loop leaves count no larger than bitsLeft, so the last bits come from the byte now
		// loaded.
		num <<= count;
		num |= this.currentByte >> (this.bitsLeft -= count) & ((1 << count) - 1);
		return num;
	}

	internal void Reset()
	{
		// currentByte is zeroed as well, so a stale 0xFF cannot send the next read down the
		// nextByte branch.
		this.currentByte = 0;
		this.bitsLeft = 0;
	}

	internal void Reset(ByteSource source)
	{
		this.byteSource = source;
		this.currentByte = 0;
		this.bitsLeft = 0;
	}

	internal void Reset(MemoryStream stream)
	{
		this.stream = stream;
		this.currentByte = 0;
		this.bitsLeft = 0;
	}
}
