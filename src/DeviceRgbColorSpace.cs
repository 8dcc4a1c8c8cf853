using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;

/// <summary>
/// The DeviceRGB color space: red, green and blue components from 0 to 1.
/// </summary>
internal sealed class DeviceRgbColorSpace : PdfColorSpace
{
    private static readonly double[] decodeRange = new double[] { 0.0, 1.0, 0.0, 1.0, 0.0, 1.0 };

    private readonly PdfColor blackColor;

    public DeviceRgbColorSpace() : base(null)
    {
        blackColor = new PdfColor(this, 0.0, 0.0, 0.0);
    }

    public override PdfColorSpaceFamily Family => PdfColorSpaceFamily.DeviceRGB;

    public override int ColorantCount => 3;

    internal override PdfColor InitialColor => blackColor;

    internal override double[] DefaultDecode => decodeRange;

    /// <summary>
    /// The components are returned clamped to 0..1; any other component count fails with NaN outputs.
    /// </summary>
    internal override bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        if (components.Length != 3)
        {
            red = green = blue = double.NaN;
            return false;
        }
        red = PdfFunction.Clamp(components[0], 0.0, 1.0);
        green = PdfFunction.Clamp(components[1], 0.0, 1.0);
        blue = PdfFunction.Clamp(components[2], 0.0, 1.0);
        return true;
    }
}
