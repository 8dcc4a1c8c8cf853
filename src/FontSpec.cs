/*
 * Value type that describes a font either by a size keyword or by an explicit size converted to
 * points, together with a style. Equality and hashing cover all three fields, so two specs match
 * only when keyword, style and size all agree.
 */
using System;

internal struct FontSpec : IEquatable<FontSpec>
{
    private FontSizeKeyword fontKey;
    private FontStyleValue fontStyle;
    private double size;

    public FontSpec(FontSizeKeyword fontKey, FontStyleValue fontStyle)
    {
        this.fontKey = fontKey;
        this.fontStyle = fontStyle;
        this.size = 0d;
    }

    /// <summary>
    /// The keyword stays at its default, and sizes compare by exact point value, so 12 and
    /// 12.0000001 points are different specs.
    /// </summary>
    public FontSpec(double size, LengthUnit unit, FontStyleValue fontStyle)
    {
        this.size = UnitConverter.ToPoints(size, unit);
        this.fontKey = default(FontSizeKeyword);
        this.fontStyle = fontStyle;
    }

    public FontSizeKeyword GetFontKey()
    {
        return this.fontKey;
    }

    public FontStyleValue GetFontStyle()
    {
        return this.fontStyle;
    }

    public double GetSize()
    {
        return this.size;
    }

    public bool Equals(FontSpec other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is FontSpec && this.Equals((FontSpec)obj);
    }

    public override int GetHashCode()
    {
        // Hashes the same three values that == compares, so specs that compare equal also hash
        // equally.
        return HashCombiner.Combine(new int[] { this.GetFontKey().GetHashCode(), this.GetFontStyle().GetHashCode(), this.GetSize().GetHashCode() });
    }

    public static bool operator ==(FontSpec left, FontSpec right)
    {
        return left.GetFontKey() == right.GetFontKey() && left.GetFontStyle() == right.GetFontStyle() && left.GetSize() == right.GetSize();
    }

    public static bool operator !=(FontSpec left, FontSpec right)
    {
        return !(left == right);
    }
}
