/*
 * Implements a Separation PDF color space over the backing array. Item 1 holds the colorant name
 * or names, item 2 the alternate color space, and item 3 the tint transform, given as a dictionary
 * or a stream. To convert to RGB, the tint transform is evaluated on the components, and its
 * output is passed to the alternate space's conversion.
 */
using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

internal sealed class SeparationColorSpace : PdfColorSpace
{
    private SeparationColorSpace(PdfArray data)
        : base(data)
    {
    }

    public override PdfColorSpaceFamily Family => PdfColorSpaceFamily.Separation;

    public PdfColorSpace GetAlternateColorSpace()
    {
        PdfBasicObject value = ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 2, new PdfBasicObjectType[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
        PdfName name = value as PdfName;
        if (name != null)
        {
            return PdfColorSpace.FromName(name);
        }
        return PdfColorSpace.FromArray((PdfArray)value);
    }

    public override int ColorantCount
    {
        get
        {
            // A single colorant name gives one colorant, while an array of names gives one
            // colorant per entry.
            PdfArray pdfArray = ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 1, new PdfBasicObjectType[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array }) as PdfArray;
            if (pdfArray == null)
            {
                return 1;
            }
            return pdfArray.Count;
        }
    }

    public PdfFunction GetTintTransform()
    {
        return PdfFunction.Create((PdfBasicContainer)ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 3, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.Stream }));
    }

    internal override PdfColor InitialColor
    {
        get
        {
            // Every colorant starts at full tint, 1.0.
            return new PdfColor(this, (PdfPattern)null, Enumerable.Repeat(1d, ColorantCount).ToArray());
        }
    }

    internal override double[] DefaultDecode
    {
        get
        {
            // Each colorant decodes over 0 to 1; for example, a colorant count of 2 gives i % 2
            // over 0 to 3, which is 0, 1, 0, 1.
            return Enumerable.Range(0, ColorantCount * 2).Select<int, double>(i => i % 2).ToArray();
        }
    }

    internal override bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        // The number of components must match ColorantCount; a mismatch gives NaN for every
        // channel.
        if (components.Length != ColorantCount)
        {
            red = (green = (blue = double.NaN));
            return false;
        }
        // The tint function and the alternate space are resolved from the array again on every
        // conversion.
        return GetAlternateColorSpace().TryConvertToRgb(GetTintTransform().Evaluate(components), out red, out green, out blue);
    }

    public static SeparationColorSpace Create(PdfArray array)
    {
        // Instances are obtained through GetOrCreate keyed on the array, not by calling the
        // private constructor directly.
        return PdfObjectExtensions.GetOrCreate<SeparationColorSpace>(array, () => new SeparationColorSpace(array));
    }
}
