namespace SautinSoft.Pdf.Content;

using SautinSoft.Pdf.Content.Colors;


/// <summary>
/// Represents predefined colors.
/// </summary>
public static partial class PdfColors
{
    /// <summary>Gets the black color (DeviceGray 0).</summary>
    public static PdfColor Black { get; }

    /// <summary>Gets the gray color (DeviceGray 0.5).</summary>
    public static PdfColor Gray { get; }

    /// <summary>Gets the white color (DeviceGray 1).</summary>
    public static PdfColor White { get; }

    /// <summary>Gets the red color (DeviceRGB).</summary>
    public static PdfColor Red { get; }

    /// <summary>Gets the green color (DeviceRGB).</summary>
    public static PdfColor Green { get; }

    /// <summary>Gets the blue color (DeviceRGB).</summary>
    public static PdfColor Blue { get; }

    /// <summary>Gets the cyan color (DeviceCMYK).</summary>
    public static PdfColor Cyan { get; }

    /// <summary>Gets the magenta color (DeviceCMYK).</summary>
    public static PdfColor Magenta { get; }

    /// <summary>Gets the yellow color (DeviceCMYK).</summary>
    public static PdfColor Yellow { get; }

    /// <summary>
    /// Initializes static members of the <see cref="PdfColors"/> class.
    /// </summary>
    static PdfColors()
    {
        // DeviceGray uses one component: 0 is black, 0.5 mid grey, 1 white.
        Black = new(PdfColorSpace.DeviceGray, 0);
        Gray = new(PdfColorSpace.DeviceGray, 0.5);
        White = new(PdfColorSpace.DeviceGray, 1.0);
        // DeviceRGB components range from 0 to 1.
        Red = new(PdfColorSpace.DeviceRGB, 1.0, 0.0, 0.0);
        Green = new(PdfColorSpace.DeviceRGB, 0.0, 1.0, 0.0);
        Blue = new(PdfColorSpace.DeviceRGB, 0.0, 0.0, 1.0);
        // DeviceCMYK order is C, M, Y, K, so each colour sets its own ink to 1 and leaves K at 0.
        Cyan = new(PdfColorSpace.DeviceCMYK, 1.0, 0.0, 0.0, 0.0);
        Magenta = new(PdfColorSpace.DeviceCMYK, 0.0, 1.0, 0.0, 0.0);
        Yellow = new(PdfColorSpace.DeviceCMYK, 0.0, 0.0, 1.0, 0.0);
    }
}
