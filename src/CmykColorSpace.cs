/*
 * Describes the DeviceCMYK PDF color space: four colorants, black as the starting color, a 0-to-1
 * decode range per colorant, and a conversion to RGB. The conversion blends fixed RGB colors
 * assigned to the corners of the CMYK unit hypercube, weighting each corner by a product of
 * component or one-minus-component terms, then clamps each channel.
 */
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;

internal sealed class CmykColorSpace : PdfColorSpace
{
    /// <summary>
    /// Shared by every instance: four 0-to-1 pairs, one per colorant, in cyan, magenta, yellow,
    /// black order.
    /// </summary>
    private static readonly double[] decodeRange;

    private readonly PdfColor blackColor;

    public CmykColorSpace() : base(null)
    {
        // The initial color is full black ink with no cyan, magenta or yellow; it is built once
        // per instance and returned by InitialColor.
        blackColor = new PdfColor(this, 0.0, 0.0, 0.0, 1.0);
    }

    static CmykColorSpace()
    {
        decodeRange = new double[] { 0.0, 1.0, 0.0, 1.0, 0.0, 1.0, 0.0, 1.0 };
    }

    public override PdfColorSpaceFamily Family
    {
        get
        {
            return PdfColorSpaceFamily.DeviceCMYK;
        }
    }

    public override int ColorantCount
    {
        get
        {
            return 4;
        }
    }

    internal override PdfColor InitialColor => blackColor;

    internal override double[] DefaultDecode => decodeRange;

    internal override bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        // Any other component count sets all three channels to NaN and returns false, so callers
        // must check the result.
        if (components.Length != 4)
        {
            red = (green = (blue = double.NaN));
            return false;
        }
        double cyan = components[0];
        double magenta = components[1];
        double yellow = components[2];
        double black = components[3];
        double invCyan = 1.0 - cyan;
        double invMagenta = 1.0 - magenta;
        double invYellow = 1.0 - yellow;
        double invBlack = 1.0 - black;
        // For components in [0,1], the sixteen corner weights sum to one. This first corner, no
        // ink at all, adds full white to every channel, so (0,0,0,0) gives RGB (1,1,1). Later
        // corners add only to the channels they list.
        double weight = invCyan * invMagenta * invYellow * invBlack;
        double blueSum = weight;
        double greenSum = weight;
        double redSum = weight;
        // Example: (0,0,0,1) puts all the weight on this corner and gives RGB (0.1373, 0.1216,
        // 0.1255).
        weight = invCyan * invMagenta * invYellow * black;
        redSum += 0.13729999959468842 * weight;
        greenSum += 0.12160000205039978 * weight;
        blueSum += 0.12549999356269836 * weight;
        weight = invCyan * invMagenta * yellow * invBlack;
        redSum += weight;
        greenSum += 0.9490000009536743 * weight;
        weight = invCyan * invMagenta * yellow * black;
        redSum += 0.10980000346899033 * weight;
        greenSum += 0.10199999809265137 * weight;
        weight = invCyan * magenta * invYellow * invBlack;
        redSum += 0.9254999756813049 * weight;
        blueSum += 0.5490000247955322 * weight;
        weight = invCyan * magenta * invYellow * black;
        redSum += 0.1412000060081482 * weight;
        weight = invCyan * magenta * yellow * invBlack;
        redSum += 0.9294000267982483 * weight;
        greenSum += 0.10980000346899033 * weight;
        blueSum += 0.1412000060081482 * weight;
        weight = invCyan * magenta * yellow * black;
        redSum += 0.13330000638961792 * weight;
        weight = cyan * invMagenta * invYellow * invBlack;
        greenSum += 0.6783999800682068 * weight;
        blueSum += 0.9373000264167786 * weight;
        weight = cyan * invMagenta * invYellow * black;
        greenSum += 0.058800000697374344 * weight;
        blueSum += 0.1412000060081482 * weight;
        weight = cyan * invMagenta * yellow * invBlack;
        greenSum += 0.6510000228881836 * weight;
        blueSum += 0.31369999051094055 * weight;
        weight = cyan * invMagenta * yellow * black;
        greenSum += 0.07450000196695328 * weight;
        weight = cyan * magenta * invYellow * invBlack;
        redSum += 0.18039999902248383 * weight;
        greenSum += 0.19220000505447388 * weight;
        blueSum += 0.5724999904632568 * weight;
        weight = cyan * magenta * invYellow * black;
        blueSum += 0.007799999788403511 * weight;
        weight = cyan * magenta * yellow * invBlack;
        redSum += 0.2117999941110611 * weight;
        greenSum += 0.211899995803833 * weight;
        blueSum += 0.22349999845027924 * weight;
        // Clamping keeps each channel within [0,1] when out-of-range components push the sums past
        // it. The all-ink corner has no term, so (1,1,1,1) yields (0,0,0).
        red = PdfFunction.Clamp(redSum, 0.0, 1.0);
        green = PdfFunction.Clamp(greenSum, 0.0, 1.0);
        blue = PdfFunction.Clamp(blueSum, 0.0, 1.0);
        return true;
    }
}
