/*
 * Wraps a PDF array as a DeviceN colour space: item 1 gives the colorant names, item 2 the
 * alternate space and item 3 the tint function. RGB conversion runs the components through the
 * tint function and passes the result to the alternate space. Instances come only from
 * CreateDeviceN through GetOrCreate, since the constructor is private.
 */
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

internal sealed class DeviceNColorSpace : PdfColorSpace
{
    private DeviceNColorSpace(PdfArray array) : base(array)
    {
    }

    public override PdfColorSpaceFamily Family
    {
        get { return PdfColorSpaceFamily.DeviceN; }
    }

    public PdfColorSpace GetBaseColorSpace()
    {
        // Item 2 is accepted only as a name or an array; a name goes to FromName and anything else
        // is cast to an array.
        PdfBasicObject alternate = ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 2, new[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
        if (alternate is PdfName name)
        {
            return PdfColorSpace.FromName(name);
        }
        return PdfColorSpace.FromArray((PdfArray)alternate);
    }

    public override int ColorantCount
    {
        get
        {
            PdfArray names = ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 1, new[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array }) as PdfArray;
            // Item 1 may also be a single name, which counts as one colorant.
            if (names == null)
            {
                return 1;
            }
            return names.Count;
        }
    }

    public PdfFunction GetTintTransform()
    {
        return PdfFunction.Create((PdfBasicContainer)ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 3, new[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.Stream }));
    }

    internal override PdfColor InitialColor
    {
        // Every colorant starts at full tint, e.g. three colorants give {1, 1, 1}.
        get { return new PdfColor(this, (PdfPattern)null, Enumerable.Repeat(1d, ColorantCount).ToArray()); }
    }

    internal override double[] DefaultDecode
    {
        // Yields a 0-to-1 pair per colorant: with two colorants i runs 0 to 3 and i % 2 gives {0,
        // 1, 0, 1}.
        get { return Enumerable.Range(0, ColorantCount * 2).Select(i => (double)(i % 2)).ToArray(); }
    }

    internal override bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        // A wrong component count fails with NaN outputs before the tint function is ever
        // evaluated.
        if (components.Length != ColorantCount)
        {
            red = green = blue = double.NaN;
            return false;
        }
        return GetBaseColorSpace().TryConvertToRgb(GetTintTransform().Evaluate(components), out red, out green, out blue);
    }

    public static DeviceNColorSpace CreateDeviceN(PdfArray array)
    {
        return PdfObjectExtensions.GetOrCreate<DeviceNColorSpace>(array, () => new DeviceNColorSpace(array));
    }
}
