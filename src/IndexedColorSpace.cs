/*
 * Implements an Indexed PDF color space over the backing array. Item 1 is the base color space,
 * item 2 is the high index value, and item 3 is the lookup table, held either as a string or as a
 * stream. A color has a single index component. LookupColor clamps that index, slices one
 * base-color entry out of the table and scales each byte to the 0 to 1 range. TryConvertToRgb then
 * passes that entry to the base space's own conversion.
 */
using System;
using System.IO;
using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

internal sealed class IndexedColorSpace : PdfColorSpace
{
    /// <summary>
    /// The single index component decodes over 0 to 255.
    /// </summary>
    private static readonly double[] defaultDecode = new double[] { 0d, 255d };

    /// <summary>
    /// Filled on the first LookupColor call and kept afterwards; the backing array is not read
    /// again.
    /// </summary>
    private byte[] lookupTable;

    private IndexedColorSpace(PdfArray data)
        : base(data)
    {
    }

    public override PdfColorSpaceFamily Family => PdfColorSpaceFamily.Indexed;

    public override int ColorantCount => 1;

    public PdfColorSpace GetBaseColorSpace()
    {
        PdfBasicObject value = ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 1, new PdfBasicObjectType[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
        PdfName name = value as PdfName;
        if (name != null)
        {
            return PdfColorSpace.FromName(name);
        }
        return PdfColorSpace.FromArray((PdfArray)value);
    }

    public int GetHighValue()
    {
        return ((PdfInteger)ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 2, new PdfBasicObjectType[] { PdfBasicObjectType.Number })).Value;
    }

    private byte[] ReadLookupTable()
    {
        // A string's raw bytes are used as they are; a stream is read in its decoded form.
        PdfBasicObject pdfBasicObject = ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 3, new PdfBasicObjectType[] { PdfBasicObjectType.String, PdfBasicObjectType.Stream });
        PdfString pdfString = pdfBasicObject as PdfString;
        if (pdfString != null)
        {
            return pdfString.GetRawBytes();
        }
        using (Stream stream = ((PdfStream)pdfBasicObject).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
        {
            byte[] array = new byte[stream.Length];
            stream.Read(array, 0, array.Length);
            return array;
        }
    }

    internal double[] LookupColor(int index)
    {
        if (lookupTable == null)
        {
            lookupTable = ReadLookupTable();
        }
        // With an empty table, every index maps to all zeros in the base space, one zero per base
        // colorant.
        if (lookupTable.Length == 0)
        {
            return Enumerable.Repeat(0d, GetBaseColorSpace().ColorantCount).ToArray();
        }
        // Example: with a DeviceRGB base (3 colorants) and a high value of 255, index 2 skips 6
        // bytes and takes 3; bytes 0, 128 and 255 become 0, about 0.502 and 1. Index 300 clamps to
        // 255, and index -5 clamps to 0. If the table is too short, Take returns fewer values.
        return lookupTable.Skip(Math.Max(0, Math.Min(GetHighValue(), index)) * GetBaseColorSpace().ColorantCount).Take(GetBaseColorSpace().ColorantCount).Select(b => b / 255d).ToArray();
    }

    internal override bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        // An indexed color must have exactly one component; any other count gives NaN for every
        // channel.
        if (components.Length != 1)
        {
            red = (green = (blue = double.NaN));
            return false;
        }
        // The cast truncates toward zero, so a component of 2.7 looks up index 2.
        return GetBaseColorSpace().TryConvertToRgb(LookupColor((int)components[0]), out red, out green, out blue);
    }

    internal override PdfColor InitialColor
    {
        get
        {
            // The initial color is index 0.
            return new PdfColor(this, (PdfPattern)null, Enumerable.Repeat(0d, ColorantCount).ToArray());
        }
    }

    internal override double[] DefaultDecode
    {
        get
        {
            return defaultDecode;
        }
    }

    public static IndexedColorSpace Create(PdfArray array)
    {
        // Instances are obtained through GetOrCreate keyed on the array, not by calling the
        // private constructor directly.
        return PdfObjectExtensions.GetOrCreate<IndexedColorSpace>(array, () => new IndexedColorSpace(array));
    }
}
