/*
 * An immutable width and height pair. The constructor rejects negative sizes and passes both
 * values through a finiteness check. Equality is exact on both doubles. A default instance is 0 by
 * 0, which the constructor would also accept.
 */
using System;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

public readonly struct PdfSize : IEquatable<PdfSize>
{
    private readonly double height;
    private readonly double width;

    public double Height => height;

    public double Width => width;

    public PdfSize(double width, double height)
    {
        // Both values go through PdfNumber.ValidateFinite before the sign checks. Zero is allowed
        // and only values below zero throw, so new PdfSize(0, 5) is valid.
        PdfNumber.ValidateFinite(width);
        PdfNumber.ValidateFinite(height);
        if (width < 0.0)
        {
            throw ExceptionFactory.ArgumentTooSmall(new object[] { StringLookup.Get(-1718206254), width, 0 });
        }
        if (height < 0.0)
        {
            throw ExceptionFactory.ArgumentTooSmall(new object[] { StringLookup.Get(-1718206242), height, 0 });
        }
        this.width = width;
        this.height = height;
    }

    public bool Equals(PdfSize other)
    {
        // Compares the doubles exactly with no tolerance, so sizes that differ only by rounding
        // error are unequal.
        if (Width == other.Width)
        {
            return Height == other.Height;
        }
        return false;
    }

    public override bool Equals(object obj)
    {
        if (obj is PdfSize)
        {
            PdfSize other = (PdfSize)obj;
            return Equals(other);
        }
        return false;
    }

    public override int GetHashCode()
    {
        return HashCombiner.Combine(new int[] { Width.GetHashCode(), Height.GetHashCode() });
    }

    public override string ToString()
    {
        return string.Format(StringLookup.Get(-1718233400), Width, Height);
    }

    public static bool operator ==(PdfSize first, PdfSize second)
    {
        return first.Equals(second);
    }

    public static bool operator !=(PdfSize first, PdfSize second)
    {
        return !first.Equals(second);
    }
}
