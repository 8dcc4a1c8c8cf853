/// <summary>
/// One positioned glyph of a shaped run: glyph id, advance width and offsets, in points.
/// </summary>
internal readonly struct s1
{
	private readonly int glyphId;
	private readonly double advance;
	private readonly double offsetX;
	private readonly double offsetY;

	public s1(int glyphId, double advance, double offsetX, double offsetY)
	{
		this.glyphId = glyphId;
		this.advance = advance;
		this.offsetX = offsetX;
		this.offsetY = offsetY;
	}

	/// <summary>The glyph id.</summary>
	public int Z()
	{
		return this.glyphId;
	}
}
