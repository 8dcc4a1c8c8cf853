/*
 * Models the Pattern color space by deferring colorant count, initial color, default decode ranges
 * and RGB conversion to an optional base space read from element 1 of the backing array. Without
 * an array, as with the parameterless constructor, no base space resolves, so the colorant count
 * is zero and conversion reports failure.
 */
using System;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

internal sealed class PatternColorSpace : PdfColorSpace
{
    public PatternColorSpace() : base(null) { }
    private PatternColorSpace(PdfArray array) : base(array) { }
    public override PdfColorSpaceFamily Family
    {
        get => PdfColorSpaceFamily.Pattern;
    }
    public PdfColorSpace ResolveBaseSpace()
    {
        if (GetCollection() == null)
            return null;
        // Element 1 may be a bare name or an array; a name is wrapped in a one-element array so
        // FromArray handles both forms.
        PdfBasicObject description = ObjectEnumerations.GetResolvedItem(((PdfObject)this).GetArray(), 1, new[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
        if (description is PdfName name)
            return FromArray(PdfArray.Create(name));
        else return FromArray((PdfArray)description);
    }
    /// <summary>
    /// The base space is resolved again on every access, and InitialColor and DefaultDecode both
    /// depend on this count.
    /// </summary>
    public override int ColorantCount => ResolveBaseSpace()?.ColorantCount ?? 0;
    internal override PdfColor InitialColor
    {
        get
        {
            return new PdfColor(this, (PdfPattern)null, Enumerable.Repeat(0.0, ColorantCount).ToArray());
        }
    }
    internal override double[] DefaultDecode
    {
        get
        {
            // Yields a 0,1 pair per colorant; a three-colorant base gives [0,1,0,1,0,1].
            return Enumerable.Range(0, ColorantCount * 2).Select(t => (double)(t % 2)).ToArray();
        }
    }
    internal override bool TryConvertToRgb(double[] color, out double red, out double green, out double blue)
    {
        PdfColorSpace cs = ResolveBaseSpace();
        if (cs != null)
        {
            bool ret = cs.TryConvertToRgb(color, out red, out green, out blue);
            return ret;
        }
        // Without a base space the outputs are NaN and the caller gets false.
        red = green = blue = double.NaN;
        return false;
    }
    public static PatternColorSpace CreatePattern(PdfArray array)
    {
        // Builds the wrapper through array.GetOrCreate, passing the private array constructor as
        // the factory.
        return(array.GetOrCreate(() => new PatternColorSpace(array)));
    }
}
