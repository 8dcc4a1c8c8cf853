/// <summary>
/// Wraps another color-space parser. When reader.irg() is true or the reader's current character is
/// a comma, it returns the fallback wrapped in an ExcludedItem instead of parsing.
/// </summary>
internal sealed class DelimiterAwareResolver : ColorSpaceRef
{
    readonly ColorSpaceRef inner;
    readonly Alignment     fallback;

    public DelimiterAwareResolver(ColorSpaceRef inner, Alignment fallback)
    {
        this.inner    = inner;
        this.fallback = fallback;
    }

    public Alignment Parse(TokenReader reader)
    {
        if (reader.irg() || reader.Z() == ',')
        {
            return new ExcludedItem(this.fallback);
        }
        return this.inner.Parse(reader);
    }
}
