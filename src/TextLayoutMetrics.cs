/// <summary>
/// Holds one set of line metrics (ascender, cap height, descender, character and word spacing,
/// baseline offset and advance). They are computed once from a FontDescriptor3 and a
/// ParagraphFormat, or copied from another instance with every number multiplied by a factor. All
/// values are readonly and exposed through getters.
/// </summary>
internal sealed class TextLayoutMetrics
{
    #region Fields: Private (readonly)

    private readonly FontDescriptor3 descriptor;
    private readonly double advance;
    private readonly double ascender;
    private readonly double capHeight;
    private readonly double descender;
    private readonly double charSpacing;
    private readonly double wordSpacing;
    private readonly double baselineOffset;

    #endregion

    #region Constructors/Destructors: Public

    /// <summary>
    /// The descriptor is shared unchanged while every numeric metric is multiplied, so factor 0.5
    /// halves an advance of 14 to 7.
    /// </summary>
    public TextLayoutMetrics(TextLayoutMetrics other, double factor)
    {
        this.descriptor = other.GetDescriptor();
        this.advance = other.advance * factor;
        this.ascender = other.ascender * factor;
        this.capHeight = other.capHeight * factor;
        this.descender = other.descender * factor;
        this.charSpacing = other.charSpacing * factor;
        this.wordSpacing = other.wordSpacing * factor;
        this.baselineOffset = other.baselineOffset * factor;
    }


    public TextLayoutMetrics(FontDescriptor3 descriptor, ParagraphFormat format)
    {
        this.descriptor = descriptor;
        var size = format.A.Value;
        this.ascender = ((this.GetDescriptor().N() + this.GetDescriptor().q()) * size);
        this.capHeight = (this.GetDescriptor().H() * size);
        this.descender = (this.GetDescriptor().c() * size);
        // T is checked before K, so when both are true the T branch wins.
        if (format.T.Value)
        {
            this.wordSpacing = (size * this.GetDescriptor().t());
            this.charSpacing = (size * this.GetDescriptor().D());
            this.baselineOffset = this.GetWordSpacing() * this.GetDescriptor().e();
        }
        else if (format.K.Value)
        {
            this.wordSpacing = (size * this.GetDescriptor().jdc());
            this.charSpacing = (size * this.GetDescriptor().jcz());
            this.baselineOffset = this.GetWordSpacing() * this.GetDescriptor().b();
        }
        else
        {
            // With neither flag set, both spacings equal the size and there is no baseline offset.
            this.charSpacing = (this.wordSpacing = size);
            this.baselineOffset = 0;
        }

        // Advance reads wordSpacing after the branch above, so its value depends on which flag was
        // set.
        this.advance = (this.GetDescriptor().N() + this.GetDescriptor().q()) * this.GetWordSpacing();
        // format.c acts as a percentage and is applied last: in the plain branch with size 12 and
        // c 80, charSpacing becomes 12 * 0.8 = 9.6.
        this.charSpacing = this.GetCharSpacing() * ((format.c.Value / 100d));
    }

    #endregion

    #region Properties: Public (read-only)

    public FontDescriptor3 GetDescriptor()
    {
        return descriptor;
    }


    public double GetAdvance()
    {
        return advance;
    }


    public double GetAscender()
    {
        return ascender;
    }


    public double GetCapHeight()
    {
        return capHeight;
    }


    public double GetDescender()
    {
        return descender;
    }


    public double GetCharSpacing()
    {
        return charSpacing;
    }


    public double GetWordSpacing()
    {
        return wordSpacing;
    }


    public double GetBaselineOffset()
    {
        return baselineOffset;
    }

    #endregion
}
