/// <summary>
/// One decoded glyph of a shown string: glyph id, character code and its length in bytes, the
/// single-byte code used for symbolic lookups (null when none), the Unicode text, the advance width
/// in text-space units (1000 glyph units give 1.0) and the horizontal glyph scale.
/// </summary>
internal sealed class GlyphInfo
{
	private readonly int glyphId;
	private readonly int code;
	private readonly int codeLength;
	private readonly int? byteCode;
	private readonly char[] text;
	private readonly double width;
	private readonly double scale;

	public GlyphInfo(int glyphId, int code, int codeLength, int? byteCode, char[] text, double width, double scale)
	{
		this.glyphId = glyphId;
		this.code = code;
		this.codeLength = codeLength;
		this.byteCode = byteCode;
		this.text = text ?? System.Array.Empty<char>();
		this.width = width;
		this.scale = scale;
	}

	/// <summary>Glyph id in the font program (for Type3 fonts, the character code).</summary>
	public int Z()
	{
		return this.glyphId;
	}

	public int GetCode()
	{
		return this.glyphId;
	}

	/// <summary>Advance width in text-space units.</summary>
	public double jom()
	{
		return this.width;
	}

	public double GetAdvance()
	{
		return this.width;
	}

	/// <summary>Word spacing applies to the single-byte code 32 only.</summary>
	public bool jon()
	{
		return this.codeLength == 1 && this.code == 32;
	}

	public bool IsWordSpace()
	{
		return this.jon();
	}

	/// <summary>Horizontal scale of the glyph.</summary>
	public double joo()
	{
		return this.scale;
	}

	/// <summary>The single-byte code of a symbolic glyph, or null.</summary>
	public int? GetCharacterId()
	{
		return this.byteCode;
	}

	/// <summary>The Unicode text of the glyph; empty when unknown.</summary>
	public char[] GetText()
	{
		return this.text;
	}

	public int? joj()
	{
		return this.byteCode;
	}

	public string jok()
	{
		return new string(this.text);
	}

	/// <summary>The code points of the text.</summary>
	public System.Collections.Generic.IEnumerable<int> jol()
	{
		return ByteParser.ToCodePoints(this.text, 0);
	}

	public char[] Text => this.text;

	public int? ByteCode => this.byteCode;

	/// <summary>The character code as read from the string, and its length in bytes.</summary>
	public int Code => this.code;

	public int CodeLength => this.codeLength;
}
