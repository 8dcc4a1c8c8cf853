using System;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

/// <summary>
/// The CalRGB color space: A, B and C components raised to Gamma and mapped by Matrix to CIE XYZ.
/// </summary>
internal sealed class CalRgbColorSpace : PdfColorSpace
{
    private static readonly double[] decodeRange = new double[] { 0.0, 1.0, 0.0, 1.0, 0.0, 1.0 };

    private CalRgbColorSpace(PdfArray array) : base(array)
    {
    }

    public override PdfColorSpaceFamily Family => PdfColorSpaceFamily.CalRGB;

    public override int ColorantCount => 3;

    internal override PdfColor InitialColor => new PdfColor(this, (PdfPattern)null, 0.0, 0.0, 0.0);

    internal override double[] DefaultDecode => decodeRange;

    private PdfDictionary GetDictionary()
    {
        return (PdfDictionary)ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray(this), 1, new[] { PdfBasicObjectType.Dictionary });
    }

    /// <summary>
    /// Reads a numeric array entry, or returns the fallback when the entry is absent.
    /// </summary>
    private double[] GetNumbers(PdfName key, double[] fallback)
    {
        PdfArray array = DictionaryChain.GetEntryResolved(GetDictionary(), key, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
        return array != null ? array.Select(item => ((PdfNumber)item).Value).ToArray() : fallback;
    }

    /// <summary>
    /// Converts through CIE XYZ, scaled by the white point, to gamma-encoded sRGB.
    /// </summary>
    internal override bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        if (components.Length != 3)
        {
            red = green = blue = double.NaN;
            return false;
        }
        double[] gamma = GetNumbers(PdfName.Gamma, new double[] { 1, 1, 1 });
        double[] m = GetNumbers(PdfName.Matrix, new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 });
        double[] white = GetNumbers(PdfName.WhitePoint, new double[] { 0.9505, 1, 1.089 });
        double a = Math.Pow(PdfFunction.Clamp(components[0], 0, 1), gamma[0]);
        double b = Math.Pow(PdfFunction.Clamp(components[1], 0, 1), gamma[1]);
        double c = Math.Pow(PdfFunction.Clamp(components[2], 0, 1), gamma[2]);
        // The white point is brought onto D65 by scaling each axis.
        double x = (m[0] * a + m[3] * b + m[6] * c) * 0.9505 / white[0];
        double y = (m[1] * a + m[4] * b + m[7] * c) / white[1];
        double z = (m[2] * a + m[5] * b + m[8] * c) * 1.089 / white[2];
        red = Encode(3.240449 * x - 1.537136 * y - 0.498531 * z);
        green = Encode(-0.969265 * x + 1.876011 * y + 0.041556 * z);
        blue = Encode(0.055643 * x - 0.204026 * y + 1.057229 * z);
        return true;
    }

    private static double Encode(double linear)
    {
        linear = PdfFunction.Clamp(linear, 0.0, 1.0);
        return linear <= 0.0031308 ? 12.92 * linear : 1.055 * Math.Pow(linear, 1 / 2.4) - 0.055;
    }

    public static CalRgbColorSpace FromArray(PdfArray array)
    {
        return PdfObjectExtensions.GetOrCreate<CalRgbColorSpace>(array, () => new CalRgbColorSpace(array));
    }
}
