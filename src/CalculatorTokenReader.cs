using System;
using System.Globalization;
using System.IO;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Splits PDF (and PostScript calculator) syntax read from a seekable stream into tokens:
/// numbers, names (with #xx escapes decoded, without the slash), literal strings (escapes decoded,
/// balanced parentheses kept), hexadecimal strings, array, dictionary and procedure brackets,
/// comments and keywords. Derived readers build objects from the tokens.
/// </summary>
internal class CalculatorTokenReader
{
	internal enum TokenKind
	{
		Invalid,
		Number,
		String,
		Name,
		Keyword,
		ArrayStart,
		ArrayEnd,
		DictionaryStart,
		DictionaryEnd,
		BeginProcedure,
		EndProcedure,
		Comment,
		Reference,
		/// <summary>A PostScript operator is read as a keyword.</summary>
		Operator = Keyword
	}

	internal static readonly byte[] k = Ascii("true");
	internal static readonly byte[] p = Ascii("false");
	internal static readonly byte[] m = Ascii("null");
	internal static readonly byte[] y = Ascii("xref");
	internal static readonly byte[] t = Ascii("trailer");
	internal static readonly byte[] M = Ascii("n");
	internal static readonly byte[] e = Ascii("f");
	internal static readonly byte[] bvt = Ascii("obj");
	internal static readonly byte[] bvu = Ascii("endobj");
	internal static readonly byte[] b = Ascii("stream");
	internal static readonly byte[] D = Ascii("endstream");
	internal static readonly byte[] bvv = Ascii("R");

	private readonly ByteSource source;

	private TokenKind kind;

	private byte[] token = new byte[0];

	private readonly ByteBuffer buffer = new ByteBuffer(int.MaxValue);

	/// <summary>True when the last string token was written as a literal, false for hexadecimal.</summary>
	internal bool v;

	public CalculatorTokenReader(Stream stream)
	{
		this.source = new ByteSource(stream);
	}

	private static byte[] Ascii(string text)
	{
		byte[] bytes = new byte[text.Length];
		for (int i = 0; i < text.Length; i++)
		{
			bytes[i] = (byte)text[i];
		}
		return bytes;
	}

	/// <summary>
	/// PDF white space: NUL, tab, form feed and space, plus line feed and carriage return when
	/// withLineBreaks is set.
	/// </summary>
	internal static bool Z(int c, bool withLineBreaks)
	{
		switch (c)
		{
			case 0:
			case 9:
			case 12:
			case 32:
				return true;
			case 10:
			case 13:
				return withLineBreaks;
			default:
				return false;
		}
	}

	internal static bool IsWhiteSpace(int c, bool withLineBreaks) => Z(c, withLineBreaks);

	/// <summary>The value of a hexadecimal digit, or -1.</summary>
	internal static int GetHexCode(int c)
	{
		if (c >= '0' && c <= '9')
		{
			return c - '0';
		}
		if (c >= 'a' && c <= 'f')
		{
			return c - 'a' + 10;
		}
		if (c >= 'A' && c <= 'F')
		{
			return c - 'A' + 10;
		}
		return -1;
	}

	private static bool IsDelimiter(int c)
	{
		switch (c)
		{
			case '(':
			case ')':
			case '<':
			case '>':
			case '[':
			case ']':
			case '{':
			case '}':
			case '/':
			case '%':
				return true;
			default:
				return false;
		}
	}

	private static bool IsRegular(int c) => c != -1 && !Z(c, true) && !IsDelimiter(c);

	internal Stream hhy() => this.source.Stream;

	/// <summary>Length of the source.</summary>
	internal long u() => this.source.Length;

	/// <summary>Current position in the source.</summary>
	internal long hhz() => this.source.Position;

	/// <summary>Moves to the position.</summary>
	internal void Z(long position) => this.source.Position = position;

	/// <summary>Reads one byte, or -1 at the end.</summary>
	internal int hhw() => this.source.ReadByte();

	/// <summary>Steps back over a byte just read; -1 (the end) is not stepped back over.</summary>
	internal void hig(int c)
	{
		if (c != -1)
		{
			this.source.Position--;
		}
	}

	/// <summary>Reads up to count bytes as one character each.</summary>
	internal string hif(int count)
	{
		byte[] bytes = new byte[count];
		int read = 0;
		int n;
		while (read < count && (n = this.source.Read(bytes, read, count - read)) > 0)
		{
			read += n;
		}
		char[] chars = new char[read];
		for (int i = 0; i < read; i++)
		{
			chars[i] = (char)bytes[i];
		}
		return new string(chars);
	}

	/// <summary>Reads exactly count bytes; fails at the end of the source.</summary>
	internal void Z(byte[] data, int offset, int count)
	{
		while (count > 0)
		{
			int n = this.source.Read(data, offset, count);
			if (n <= 0)
			{
				throw new EndOfStreamException();
			}
			offset += n;
			count -= n;
		}
	}

	/// <summary>Reports malformed input.</summary>
	internal void Z(string message)
	{
		throw new IOException(message);
	}

	internal TokenKind Z() => this.kind;

	internal TokenKind GetTokenKind() => this.kind;

	internal void Z(TokenKind value) => this.kind = value;

	/// <summary>Bytes of the current token (decoded for names and strings).</summary>
	internal byte[] hia() => this.token;

	internal void Z(byte[] bytes) => this.token = bytes;

	internal string hib()
	{
		char[] chars = new char[this.token.Length];
		for (int i = 0; i < chars.Length; i++)
		{
			chars[i] = (char)this.token[i];
		}
		return new string(chars);
	}

	internal string GetText() => this.hib();

	internal int hii() => (int)this.C();

	internal long C()
	{
		long value;
		if (long.TryParse(this.hib(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return (long)this.GetNumber();
	}

	internal double GetNumber()
	{
		return PdfNumber.Parse(this.hib()).Value;
	}

	/// <summary>Moves to the next token that is not a comment.</summary>
	internal bool MoveNext()
	{
		while (this.hhx())
		{
			if (this.kind != TokenKind.Comment)
			{
				return true;
			}
		}
		return false;
	}

	internal bool NOFgu() => this.ReadIndirectObjectHeader();

	/// <summary>Moves to the next object token; derived readers also join "N G R" references.</summary>
	public virtual bool ReadIndirectObjectHeader() => this.MoveNext();

	/// <summary>Reads the next raw token, comments included. False at the end of the source.</summary>
	internal bool hhx()
	{
		int c;
		do
		{
			c = this.hhw();
		}
		while (Z(c, true));
		if (c == -1)
		{
			this.kind = TokenKind.Invalid;
			this.token = new byte[0];
			return false;
		}
		this.buffer.Clear();
		switch (c)
		{
			case '%':
				while ((c = this.hhw()) != -1 && c != 10 && c != 13)
				{
					this.buffer.Add((byte)c);
				}
				this.kind = TokenKind.Comment;
				break;
			case '/':
				this.ReadName();
				this.kind = TokenKind.Name;
				break;
			case '(':
				this.ReadLiteralString();
				this.v = true;
				this.kind = TokenKind.String;
				break;
			case '<':
				c = this.hhw();
				if (c == '<')
				{
					this.kind = TokenKind.DictionaryStart;
					break;
				}
				this.hig(c);
				this.ReadHexString();
				this.v = false;
				this.kind = TokenKind.String;
				break;
			case '>':
				c = this.hhw();
				if (c == '>')
				{
					this.kind = TokenKind.DictionaryEnd;
				}
				else
				{
					this.hig(c);
					this.kind = TokenKind.Invalid;
				}
				break;
			case '[':
				this.kind = TokenKind.ArrayStart;
				break;
			case ']':
				this.kind = TokenKind.ArrayEnd;
				break;
			case '{':
				this.kind = TokenKind.BeginProcedure;
				break;
			case '}':
				this.kind = TokenKind.EndProcedure;
				break;
			case ')':
				this.kind = TokenKind.Invalid;
				break;
			default:
				this.buffer.Add((byte)c);
				while (IsRegular(c = this.hhw()))
				{
					this.buffer.Add((byte)c);
				}
				this.hig(c);
				this.kind = this.IsNumber() ? TokenKind.Number : TokenKind.Keyword;
				break;
		}
		this.token = this.buffer.ToArray();
		return true;
	}

	private bool IsNumber()
	{
		int count = this.buffer.Count;
		int i = 0;
		if (count > 0 && (this.buffer[0] == '+' || this.buffer[0] == '-'))
		{
			i++;
		}
		bool digits = false;
		bool point = false;
		for (; i < count; i++)
		{
			byte c = this.buffer[i];
			if (c >= '0' && c <= '9')
			{
				digits = true;
			}
			else if (c == '.' && !point)
			{
				point = true;
			}
			else
			{
				return false;
			}
		}
		return digits;
	}

	private void ReadName()
	{
		int c;
		while (IsRegular(c = this.hhw()))
		{
			if (c == '#')
			{
				int high = this.hhw();
				int low = this.hhw();
				if (GetHexCode(high) >= 0 && GetHexCode(low) >= 0)
				{
					this.buffer.Add((byte)(GetHexCode(high) << 4 | GetHexCode(low)));
					continue;
				}
				this.hig(low);
				this.hig(high);
			}
			this.buffer.Add((byte)c);
		}
		this.hig(c);
	}

	private void ReadLiteralString()
	{
		int depth = 1;
		int c;
		while ((c = this.hhw()) != -1)
		{
			switch (c)
			{
				case '(':
					depth++;
					break;
				case ')':
					if (--depth == 0)
					{
						return;
					}
					break;
				case 13:
					// An end of line in the string stands for a line feed.
					c = this.hhw();
					if (c != 10)
					{
						this.hig(c);
					}
					c = 10;
					break;
				case '\\':
					c = this.hhw();
					switch (c)
					{
						case -1:
							return;
						case 'n':
							c = 10;
							break;
						case 'r':
							c = 13;
							break;
						case 't':
							c = 9;
							break;
						case 'b':
							c = 8;
							break;
						case 'f':
							c = 12;
							break;
						case 13:
							// A backslash before an end of line continues the string.
							c = this.hhw();
							if (c != 10)
							{
								this.hig(c);
							}
							continue;
						case 10:
							continue;
						default:
							if (c >= '0' && c <= '7')
							{
								int value = c - '0';
								for (int i = 0; i < 2; i++)
								{
									c = this.hhw();
									if (c < '0' || c > '7')
									{
										this.hig(c);
										break;
									}
									value = value * 8 + (c - '0');
								}
								c = value & 255;
							}
							break;
					}
					break;
			}
			this.buffer.Add((byte)c);
		}
	}

	private void ReadHexString()
	{
		int high = -1;
		int c;
		while ((c = this.hhw()) != -1 && c != '>')
		{
			int digit = GetHexCode(c);
			if (digit < 0)
			{
				continue;
			}
			if (high < 0)
			{
				high = digit;
			}
			else
			{
				this.buffer.Add((byte)(high << 4 | digit));
				high = -1;
			}
		}
		if (high >= 0)
		{
			this.buffer.Add((byte)(high << 4));
		}
	}

	/// <summary>
	/// Reads "N G obj" at the current position and leaves the position after it. Gives
	/// PdfIndirectObjectIdentifier.Undefined, with the position restored, when it is not there.
	/// </summary>
	internal PdfIndirectObjectIdentifier hid()
	{
		long start = this.hhz();
		if (this.MoveNext() && this.kind == TokenKind.Number)
		{
			long objectNumber = this.C();
			if (this.MoveNext() && this.kind == TokenKind.Number)
			{
				long generation = this.C();
				if (this.MoveNext() && this.kind == TokenKind.Keyword && global::D.Z(this.token, bvt) && objectNumber >= 0 && objectNumber <= int.MaxValue && generation >= 0 && generation <= int.MaxValue)
				{
					return new PdfIndirectObjectIdentifier((int)objectNumber, (int)generation);
				}
			}
		}
		this.Z(start);
		return PdfIndirectObjectIdentifier.Undefined;
	}

	/// <summary>Reads the entries of a dictionary whose "&lt;&lt;" was the last token.</summary>
	internal PdfDictionary Z(PdfIndirectObjectIdentifier id)
	{
		PdfDictionary dictionary = PdfDictionary.Create();
		for (; ; )
		{
			PdfBasicObject key = this.ReadObject(id);
			if (key == null)
			{
				if (this.kind == TokenKind.DictionaryEnd)
				{
					return dictionary;
				}
				if (this.kind == TokenKind.Invalid || this.hhz() >= this.u())
				{
					this.Z("Unterminated dictionary.");
				}
				continue;
			}
			PdfName name = key as PdfName;
			if (name == null)
			{
				continue;
			}
			PdfBasicObject value = this.ReadObject(id);
			if (value == null)
			{
				if (this.kind == TokenKind.DictionaryEnd)
				{
					return dictionary;
				}
				if (this.kind == TokenKind.Invalid || this.hhz() >= this.u())
				{
					this.Z("Unterminated dictionary.");
				}
				continue;
			}
			if (value != PdfBasicObject.Null)
			{
				dictionary[name] = value;
			}
		}
	}

	/// <summary>
	/// Reads the items of an array whose "[" was the last token (or a dictionary, when the last
	/// token was "&lt;&lt;").
	/// </summary>
	internal PdfBasicObject hih(PdfIndirectObjectIdentifier id)
	{
		if (this.kind == TokenKind.DictionaryStart)
		{
			return this.Z(id);
		}
		PdfArray array = PdfArray.Create();
		for (; ; )
		{
			PdfBasicObject item = this.ReadObject(id);
			if (item == null)
			{
				if (this.kind == TokenKind.ArrayEnd)
				{
					return array;
				}
				if (this.kind == TokenKind.Invalid || this.hhz() >= this.u())
				{
					this.Z("Unterminated array.");
				}
				continue;
			}
			array.Add(item);
		}
	}

	/// <summary>Reads the next object; null at the end or at a closing bracket.</summary>
	protected virtual PdfBasicObject ReadObject(PdfIndirectObjectIdentifier id) => this.NOFgZ(id);

	/// <summary>
	/// Reads the next object with no reference lookup: keywords other than true, false and null
	/// come back as plain names.
	/// </summary>
	protected virtual PdfBasicObject NOFgZ(PdfIndirectObjectIdentifier id)
	{
		if (!this.ReadIndirectObjectHeader())
		{
			return null;
		}
		switch (this.kind)
		{
			case TokenKind.ArrayStart:
			case TokenKind.DictionaryStart:
				return this.hih(id);
			case TokenKind.Number:
				return PdfNumber.Parse(this.hib());
			case TokenKind.String:
				return PdfString.CreateFromBytes(this.token, this.v ? PdfStringForm.Literal : PdfStringForm.Hexadecimal);
			case TokenKind.Name:
				return PdfName.FromSlashBytes(this.token);
			case TokenKind.Keyword:
				if (global::D.Z(this.token, k))
				{
					return PdfBoolean.True;
				}
				if (global::D.Z(this.token, p))
				{
					return PdfBoolean.False;
				}
				if (global::D.Z(this.token, m))
				{
					return PdfBasicObject.Null;
				}
				return PdfName.FromPlainBytes(this.token);
			default:
				return null;
		}
	}
}
