using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;

/// <summary>
/// The DeviceGray color space: one component, 0 is black and 1 is white.
/// </summary>
internal sealed class DeviceGrayColorSpace : PdfColorSpace
{
    private static readonly double[] decodeRange = new double[] { 0.0, 1.0 };

    private readonly PdfColor blackColor;

    public DeviceGrayColorSpace() : base(null)
    {
        blackColor = new PdfColor(this, 0.0);
    }

    public override PdfColorSpaceFamily Family => PdfColorSpaceFamily.DeviceGray;

    public override int ColorantCount => 1;

    internal override PdfColor InitialColor => blackColor;

    internal override double[] DefaultDecode => decodeRange;

    /// <summary>
    /// The gray level is copied into all three channels; any other component count fails with NaN outputs.
    /// </summary>
    internal override bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        if (components.Length != 1)
        {
            red = green = blue = double.NaN;
            return false;
        }
        red = green = blue = PdfFunction.Clamp(components[0], 0.0, 1.0);
        return true;
    }
}
