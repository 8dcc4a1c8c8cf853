using SautinSoft.Pdf.Filters;

/// <summary>
/// Decoded pixels: 4 bytes per pixel (R, G, B and alpha or padding) or, for gray, 1 byte per pixel,
/// rows without padding.
/// </summary>
internal sealed class BitmapSource
{
    private readonly byte[] pixels;
    private readonly int width;
    private readonly int height;
    private readonly bool hasAlpha;
    private readonly bool isGray;
    private readonly PdfFilterType? sourceFilter;

    public BitmapSource(byte[] pixels, int width, int height, bool hasAlpha, bool isGray, PdfFilterType? sourceFilter)
    {
        this.pixels = pixels;
        this.width = width;
        this.height = height;
        this.hasAlpha = hasAlpha;
        this.isGray = isGray;
        this.sourceFilter = sourceFilter;
    }

    /// <summary>The pixel bytes.</summary>
    public byte[] iea() => pixels;

    /// <summary>The width in pixels.</summary>
    public int idy() => width;

    /// <summary>The height in pixels.</summary>
    public int ieb() => height;

    /// <summary>Whether the fourth byte of each pixel is alpha.</summary>
    public bool Z() => hasAlpha;

    /// <summary>Whether the pixels are one gray byte each.</summary>
    public bool u() => isGray;

    /// <summary>The image codec filter the pixels were decoded from, if any.</summary>
    public PdfFilterType? idz() => sourceFilter;

    public int GetPixelWidth() => width;

    public int GetPixelHeight() => height;

    public bool HasAlpha() => hasAlpha;
}
