using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SautinSoft.Pdf.Security;

/// <summary>
/// Writes PDF syntax to a stream: raw bytes, tokens, numbers and the delimiters of dictionaries and
/// arrays. PDF objects serialize themselves into it. Tokens and numbers get a separating space
/// only when the last byte written is a regular character, so two tokens never run together.
/// </summary>
internal class ByteSink
{
	/// <summary>
	/// Invariant number format used for every number written.
	/// </summary>
	internal static readonly NumberFormatInfo asg = NumberFormatInfo.InvariantInfo;

	private static readonly byte[] HexDigits = { 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65, 66, 67, 68, 69, 70 };

	/// <summary>
	/// The target stream.
	/// </summary>
	private protected readonly Stream ash;

	/// <summary>
	/// The last byte written through this writer, or -1 before the first one.
	/// </summary>
	private int lastByte = -1;

	internal ByteSink(Stream stream)
	{
		ash = stream ?? throw new ArgumentNullException(nameof(stream));
	}

	/// <summary>
	/// The encryption applied to strings and streams; none by default.
	/// </summary>
	public virtual PdfEncryption GetEncryption()
	{
		return null;
	}

	/// <summary>
	/// Returns the ASCII byte of the hexadecimal digit for 0..15.
	/// </summary>
	internal static byte Z(int digit)
	{
		return HexDigits[digit & 15];
	}

	public void WriteByte(int value)
	{
		ash.WriteByte((byte)value);
		lastByte = value & 255;
	}

	public void WriteBytes(byte[] bytes)
	{
		if (bytes.Length == 0)
		{
			return;
		}
		ash.Write(bytes, 0, bytes.Length);
		lastByte = bytes[bytes.Length - 1];
	}

	/// <summary>
	/// Writes the text as ASCII bytes, as it is.
	/// </summary>
	public void WriteText(string text)
	{
		foreach (char c in text)
		{
			WriteByte(c);
		}
	}

	public void WriteSpace()
	{
		WriteByte(' ');
	}

	/// <summary>
	/// Writes an end of line.
	/// </summary>
	public virtual void WriteLineBreak(bool force = false)
	{
		WriteByte('\n');
	}

	/// <summary>
	/// Writes the lowest <paramref name="width"/> bytes of the value, most significant first.
	/// </summary>
	public void WriteNumber(long value, int width)
	{
		for (int i = width - 1; i >= 0; i--)
		{
			WriteByte((int)(value >> (i * 8)));
		}
	}

	/// <summary>
	/// True when the last byte is a regular character, that is neither white-space nor a delimiter.
	/// </summary>
	private bool NeedsSeparator()
	{
		switch (lastByte)
		{
			case -1:
			case 0:
			case 9:
			case 10:
			case 12:
			case 13:
			case 32:
			case '(':
			case ')':
			case '<':
			case '>':
			case '[':
			case ']':
			case '{':
			case '}':
				return false;
			default:
				return true;
		}
	}

	/// <summary>
	/// Writes a token (keyword, operator or other text), separated from a preceding token.
	/// </summary>
	public void Z(string token)
	{
		if (token.Length == 0)
		{
			return;
		}
		if (NeedsSeparator())
		{
			WriteSpace();
		}
		WriteText(token);
	}

	public void WriteToken(string token) => Z(token);

	/// <summary>
	/// Writes a single space.
	/// </summary>
	public void Z() => WriteSpace();

	public void Space() => WriteSpace();

	public void WriteDelimiter() => WriteSpace();

	public void Z(byte[] bytes) => WriteBytes(bytes);

	public void Z(IEnumerable<byte> bytes)
	{
		foreach (byte b in bytes)
		{
			WriteByte(b);
		}
	}

	/// <summary>
	/// Writes a number in the PDF form: no exponent, at most ten decimals, integers without a
	/// decimal point.
	/// </summary>
	public void Z(double value)
	{
		string text = (value == 0.0) ? "0" : value.ToString("0.##########", asg);
		if (text == "-0")
		{
			text = "0";
		}
		Z(text);
	}

	/// <summary>
	/// Writes the numbers separated by spaces.
	/// </summary>
	public void Z(double[] values)
	{
		foreach (double value in values)
		{
			Z(value);
		}
	}

	/// <summary>
	/// Writes an integer.
	/// </summary>
	public void y(int value)
	{
		Z(value.ToString(asg));
	}

	/// <summary>
	/// Writes a raw byte.
	/// </summary>
	public void u(int value) => WriteByte(value);

	public void Character(int value) => WriteByte(value);

	/// <summary>
	/// Writes a byte as two hexadecimal digits.
	/// </summary>
	public void Hex(int value)
	{
		WriteByte(Z(value >> 4));
		WriteByte(Z(value));
	}

	/// <summary>
	/// Writes a byte of a name in the escaped form #XX.
	/// </summary>
	public void gpf(int value)
	{
		WriteByte('#');
		Hex(value);
	}

	/// <summary>
	/// Opens a dictionary.
	/// </summary>
	public void u()
	{
		WriteByte('<');
		WriteByte('<');
	}

	/// <summary>
	/// Closes a dictionary.
	/// </summary>
	public void C()
	{
		WriteByte('>');
		WriteByte('>');
	}

	/// <summary>
	/// Opens an array.
	/// </summary>
	public void RefreshPosition() => WriteByte('[');

	/// <summary>
	/// Closes an array.
	/// </summary>
	public void WriteHead() => WriteByte(']');

	public void AOFgZ(bool force) => WriteLineBreak(force);

	public PdfEncryption AOFgZ() => GetEncryption();
}
