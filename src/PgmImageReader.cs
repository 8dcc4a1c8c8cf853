/*
 * Reads an 8-bit binary PGM file as a single-component raster. The constructor parses the header,
 * storing the width in MinIndex and the height in MaxIndex, and leaves position at the first pixel
 * byte. MapItem copies a rectangle of pixels into an int block, seeking once per row, and
 * subtracts PixelOffset from each byte. The header steps must run in this order, because each read
 * advances position. The maximum value is read and discarded, and the bit depth is fixed at 8.
 */
using System;
using System.IO;

internal sealed class PgmImageReader : IndexRange
{
	private FileStream stream;

	private int position;

	private int bitDepth;

	private byte[] rowBuffer;

	private IntDataBlock cachedBlock;

	/// <summary>
	/// Static and writable, so a change affects every reader. With 128, byte 0 becomes −128 and
	/// byte 255 becomes 127.
	/// </summary>
	public static int PixelOffset = 128;

	public PgmImageReader(FileInfo file)
		: this(FileSystem.Current.Open(file, StringLookup.Get(-1718346906)))
	{
	}

	public PgmImageReader(string path)
		: this(FileSystem.Current.Open(path, StringLookup.Get(-1718346906)))
	{
	}

	public PgmImageReader(FileStream stream)
	{
		this.stream = stream;
		this.ReadMagic();
		this.SkipWhitespace();
		base.MinIndex = this.ReadInt();
		this.SkipWhitespace();
		base.MaxIndex = this.ReadInt();
		this.SkipWhitespace();
		// Reading the maximum value also consumes the single whitespace byte after it, so position
		// now points at the pixel data.
		this.ReadInt();
		base.Extent = 1;
		this.bitDepth = 8;
	}

	public override void Reset()
	{
		this.stream.Dispose();
		// Once disposed and nulled, the reader cannot map further blocks.
		this.stream = null;
	}

	public override int GetAlternate(int index)
	{
		if (index != 0)
		{
			throw new ArgumentException();
		}
		return this.bitDepth;
	}

	public override int Map(int index)
	{
		if (index != 0)
		{
			throw new ArgumentException();
		}
		return 0;
	}

	public override Substitution MapItem(Substitution block, int index)
	{
		if (index != 0)
		{
			throw new ArgumentException();
		}
		// A block whose data type is not 3 is swapped for one internal int block, which is reused.
		// The caller may therefore get a different object, and the next call overwrites it.
		if (block.GetDataType() != 3)
		{
			if (this.cachedBlock == null)
			{
				this.cachedBlock = new IntDataBlock(block.X, block.Y, block.Width, block.Height);
			}
			else
			{
				this.cachedBlock.X = block.X;
				this.cachedBlock.Y = block.Y;
				this.cachedBlock.Width = block.Width;
				this.cachedBlock.Height = block.Height;
			}
			block = this.cachedBlock;
		}
		int[] array = (int[])block.GetData();
		// The data array is replaced only when it is missing or smaller than width × height.
		if (array == null || array.Length < block.Width * block.Height)
		{
			array = new int[block.Width * block.Height];
			block.SetData(array);
		}
		if (this.rowBuffer == null || this.rowBuffer.Length < block.Width)
		{
			this.rowBuffer = new byte[block.Width];
		}
		try
		{
			int num = block.Y + block.Height;
			int num2 = block.Y;
			while (num2 < num)
			{
				// One byte per pixel: the offset is the header length plus row × width plus x.
				// With a 15-byte header, width 100, row 2 and x 10, it is 225.
				this.stream.Seek(this.position + num2 * base.MinIndex + block.X, SeekOrigin.Begin);
				this.stream.Read(this.rowBuffer, 0, block.Width);
				// Starts at the last index of this row in the block and fills the row backwards.
				int num3 = (num2 - block.Y) * block.Width + block.Width - 1;
				int num4 = block.Width - 1;
				while (num4 >= 0)
				{
					array[num3] = (this.rowBuffer[num4] & 0xFF) - PixelOffset;
					num4--;
					num3--;
				}
				num2++;
			}
		}
		catch (IOException ex)
		{
			// I/O errors go to ExceptionHelper.Handle, and the block is still returned afterwards.
			ExceptionHelper.Handle(ex);
		}
		block.Progressive = false;
		block.Offset = 0;
		block.Stride = block.Width;
		return block;
	}

	public override Substitution MapRange(Substitution block, int index)
	{
		return this.MapItem(block, index);
	}

	private byte ReadByte()
	{
		// Each byte read advances position, so SkipWhitespace can seek back to an exact offset.
		this.position++;
		return (byte)this.stream.ReadByte();
	}

	private void ReadMagic()
	{
		byte[] array = new byte[2] { 80, 53 };
		for (int i = 0; i < 2; i++)
		{
			byte b = this.ReadByte();
			if (b != array[i])
			{
				// A '2' in place of '5' marks the text PGM variant, which gets its own message.
				if (i == 1 && b == 50)
				{
					throw new ArgumentException(StringLookup.Get(-1718346898));
				}
				throw new ArgumentException(StringLookup.Get(-1718346949));
			}
		}
	}

	private void SkipWhitespace()
	{
		bool flag = false;
		while (!flag)
		{
			byte b = this.ReadByte();
			if (b == 35)
			{
				// A '#' starts a comment that runs to the end of the line.
				while (b != 10 && b != 13 && this.position <= this.stream.Length)
				{
					b = this.ReadByte();
				}
			}
			else if (b != 9 && b != 10 && b != 13 && b != 32)
			{
				flag = true;
			}
		}
		// Steps back one byte so that the first non-space byte is read again by ReadInt.
		this.position--;
		this.stream.Seek(this.position, SeekOrigin.Begin);
	}

	private int ReadInt()
	{
		int num = 0;
		byte b = 0;
		// Stops at space, tab, CR or LF, or once position passes the stream length.
		for (b = this.ReadByte(); b != 32 && b != 10 && b != 9 && b != 13 && this.position <= this.stream.Length; b = this.ReadByte())
		{
			// Accumulates ASCII digits, so "640" gives 640.
			num = num * 10 + (b - 48);
		}
		return num;
	}

	public override bool IsInRange(int index)
	{
		if (index != 0)
		{
			throw new ArgumentException();
		}
		return false;
	}

	public override string ToString()
	{
		return StringLookup.Get(-1718346798) + base.MinIndex + StringLookup.Get(-1718130439) + base.MaxIndex + StringLookup.Get(-1718346769) + this.stream.ToString();
	}
}
