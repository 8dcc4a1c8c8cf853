/// <summary>
/// Abstract GlyphWidths that holds one float per segment point, sized from npointsSeg and read by
/// index through GetWidth. Create returns a GammaTable when document.y equals 1 and an
/// InterpolatedSampler otherwise.
/// </summary>
internal abstract class CharWidths : GlyphWidths
{
    public float[] Widths;

    /// <inheritdoc/>
    protected internal CharWidths(
        WidthContext document,
        int npointsSeg) : base(document, npointsSeg)
    {
        Widths = new float[npointsSeg];
    }

    public static CharWidths Create(
            WidthContext document,
            int npointsSeg)
    {
        if (document.y == 1)
        {
            return new GammaTable(document, npointsSeg);
        }
        else
        {
            return new InterpolatedSampler(document, npointsSeg);
        }
    }

    public float GetWidth(int yiSeg) => Widths[yiSeg];
}
