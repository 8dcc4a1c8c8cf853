/*
 * Wraps a PDF array whose item 1 is an ICC profile stream, reading the stream dictionary's N for
 * the component count and Alternate for the fallback space. RGB conversion passes the components
 * unchanged to that fallback space and does not read the profile data. Instances come only from
 * CreateIccBased through GetOrCreate, since the constructor is private.
 */
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

internal sealed class IccColorSpace : PdfColorSpace
{
    private IccColorSpace(PdfArray array) : base(array)
    {
    }

    public override PdfColorSpaceFamily Family
    {
        get { return PdfColorSpaceFamily.ICCBased; }
    }

    private PdfStream GetStream()
    {
        return (PdfStream)ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 1, new[] { PdfBasicObjectType.Stream });
    }

    public override int ColorantCount
    {
        get
        {
            // N must resolve to an integer object for this cast to succeed.
            return ((PdfInteger)DictionaryChain.GetEntryResolved(GetStream().Dictionary, PdfName.N, new[] { PdfBasicObjectType.Number })).Value;
        }
    }

    public PdfColorSpace GetAlternateSpace()
    {
        PdfBasicObject alternate = DictionaryChain.GetEntryResolved(GetStream().Dictionary, PdfName.Alternate, true, new[] { PdfBasicObjectType.Array, PdfBasicObjectType.Name });
        if (alternate is PdfName name)
        {
            return PdfColorSpace.FromName(name);
        }
        if (alternate is PdfArray array)
        {
            return PdfColorSpace.FromArray(array);
        }
        // Without a usable Alternate entry the space follows the component count: 3 gives
        // DeviceRGB, 4 gives DeviceCMYK, and any other count, such as 1, gives DeviceGray.
        if (ColorantCount == 3)
        {
            return PdfColorSpace.DeviceRGB;
        }
        if (ColorantCount == 4)
        {
            return PdfColorSpace.DeviceCMYK;
        }
        return PdfColorSpace.DeviceGray;
    }

    internal override bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        return GetAlternateSpace().TryConvertToRgb(components, out red, out green, out blue);
    }

    internal override PdfColor InitialColor
    {
        // Unlike DeviceN, every component starts at 0, e.g. N = 3 gives {0, 0, 0}.
        get { return new PdfColor(this, (PdfPattern)null, Enumerable.Repeat(0d, ColorantCount).ToArray()); }
    }

    internal override double[] DefaultDecode
    {
        // One 0-to-1 pair per component, e.g. N = 4 gives {0, 1, 0, 1, 0, 1, 0, 1}.
        get { return Enumerable.Range(0, ColorantCount * 2).Select(i => (double)(i % 2)).ToArray(); }
    }

    public static IccColorSpace CreateIccBased(PdfArray array)
    {
        return PdfObjectExtensions.GetOrCreate<IccColorSpace>(array, () => new IccColorSpace(array));
    }
}
