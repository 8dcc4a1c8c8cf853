/*
 * Renders PDF pages into SkiaSharp bitmaps and encodes them to the output stream as PNG, JPEG,
 * TIFF, GIF or BMP. Save picks the pixel layout and alpha type for the requested format and
 * chooses the pages. It then calls RenderPage, which sizes a bitmap from the crop box, rotation,
 * user unit and either DPI or explicit dimensions, and draws the page content and annotation
 * appearances onto it. PNG, JPEG and BMP encode a single page. TIFF and GIF pass one render
 * delegate per page to the encoder, so each page is rendered only when the encoder invokes it. One
 * PatternShaderCache is shared by every page in a call and is disposed when Save ends.
 */
using System;
using System.IO;
using System.Linq;

using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

using SkiaSharp;

/// <summary>
///     Contains routines for saving PDF page as raster image.
/// </summary>
internal static class PageImageExporter
{
    #region Methods: Public (static)

    /// <summary>
    /// Returns a new bitmap that the caller owns and must dispose; only the canvas is disposed
    /// here. The drawing is scaled to the rotated page size, so the content fills the whole bitmap.
    /// </summary>
    private static SKBitmap RenderPage(PdfPage page, PatternShaderCache cache, ImageSaveOptions options, SKColorType colorType, SKAlphaType alphaType, double dpiX, double dpiY)
    {
        var cropQuad = PdfQuad.FromRectangle(page.CropBox);
        var userUnit = page.UserUnit;
        // The modulo keeps the sign of Rotate and Math.Abs folds negatives over: 450 becomes 90,
        // -270 becomes 270 and -90 becomes 90, which swaps dimensions just as 270 does.
        var rotation = Math.Abs(page.Rotate % 360);
        PdfSize rotatedSize;
        switch (rotation)
        {
            // A quarter turn swaps the axes: a 612 x 792 crop box with UserUnit 1 and Rotate 90
            // yields a 792 x 612 size.
            case 90:
            case 270:
                rotatedSize = new PdfSize(cropQuad.Height * userUnit, cropQuad.Width * userUnit);
                break;
            // 0, 180 and any value that is not a multiple of 90 keep the crop box orientation.
            default:
                rotatedSize = new PdfSize(cropQuad.Width * userUnit, cropQuad.Height * userUnit);
                break;
        }

        PdfSize pageSize = rotatedSize;

        PdfSize bitmapSize;
        // With neither Width nor Height set, each bitmap dimension comes from the page size and
        // the matching DPI through PathFlattener.Z.
        if (double.IsNaN(options.Width) && double.IsNaN(options.Height))
        {
            bitmapSize = new PdfSize(
                PathFlattener.Z(pageSize.Width, dpiX),
                PathFlattener.Z(pageSize.Height, dpiY));
        }
        else if (double.IsNaN(options.Width))
        {
            // Only Height is set, so the width keeps the page aspect ratio: a 612 x 792 page with
            // Height 1000 gives a width of 1000 * 612 / 792 ≈ 772.7.
            var scaledWidth = options.Height * pageSize.Width / pageSize.Height;
            bitmapSize = new PdfSize(
                scaledWidth,
                options.Height);
        }
        else if (double.IsNaN(options.Height))
        {
            // Only Width is set, so the height follows the aspect ratio the same way: Width 612 on
            // a 612 x 792 page gives height 792.
            var scaledHeight = options.Width * pageSize.Height / pageSize.Width;
            bitmapSize = new PdfSize(
                options.Width,
                scaledHeight);
        }
        else
        {
            // Both are set, so the page is stretched to exactly these dimensions and its aspect
            // ratio may change.
            bitmapSize = new PdfSize(
                options.Width,
                options.Height);
        }

        // Both dimensions are capped at 22000 pixels by one shared factor, which keeps the aspect
        // ratio: 30000 x 15000 scales by min(0.733, 1.467) to 22000 x 11000.
        const int MaxBitmapSize = 22000;
        if (bitmapSize.Width > MaxBitmapSize || bitmapSize.Height > MaxBitmapSize)
        {
            var scale = Math.Min(MaxBitmapSize / bitmapSize.Width, MaxBitmapSize / bitmapSize.Height);
            bitmapSize = new PdfSize(bitmapSize.Width * scale, bitmapSize.Height * scale);
        }

        // The cast truncates fractions, so 772.7 becomes 772 pixels, while the transform below
        // still uses the unrounded size.
        var bitmap = new SKBitmap((int)bitmapSize.Width, (int)bitmapSize.Height, colorType, alphaType);
        var canvas = new SKCanvas(bitmap);
        // The finally block disposes the canvas even when drawing throws.
        try
        {
            // A transparent background needs both an unpremultiplied alpha type and the
            // TrasparentBackground option. In Save, that combination arises only for PNG with
            // Bgra32, Rgba32, Rgba128Float or an unlisted format, and for TIFF with an unlisted
            // format; every other case clears to white.
            canvas.Clear(alphaType == SKAlphaType.Unpremul && options.TrasparentBackground ? SKColors.Transparent : SKColors.White);
            // Scales page units to pixels and negates y, because PDF y grows upward while bitmap
            // rows grow downward.
            var transform = new PdfMatrix(bitmapSize.Width / pageSize.Width, 0, 0, -bitmapSize.Height / pageSize.Height, 0, 0);

            // Together with the flip, this shift by the page height places the page's top edge at
            // bitmap row 0 and its bottom edge at the last row.
            transform.Translate(0, -pageSize.Height);
            // page.Transform is combined with the scale-and-flip so that content coordinates reach
            // bitmap pixels through one matrix; the same result is reused for every annotation
            // below.
            transform = PdfMatrix.Multiply(page.Transform, transform);
            // One renderer draws the page content and then each annotation, which is why it is
            // reset before every annotation.
            var renderer = new ContentCanvasRenderer(canvas, cache);
            page.Content.Render(renderer, transform);
            var document = page.GetBasicCollection().GetDocument();
            // Annotations are drawn after the page content, in collection order, so they paint
            // over it; an annotation whose appearance Get returns null is skipped.
            foreach (var annotation in page.Annotations)
            {
                var form = annotation.Appearance.Get();
                if (form != null)
                {
                    // Resources fall back from the form's own, to document.Form.huc(false), to
                    // PdfResources.Empty, so the content is never built with null resources.
                    var resources = form.GetResources() ?? document.Form.huc(false) ?? PdfResources.Empty;
                    var content = PdfContent.CreateFromForm(form, new ContentScope(), true, resources);
                    var formTransform = form.Transform;
                    // The form's bounding box is mapped through the form's own matrix to find
                    // where the appearance lies in form space.
                    var formBounds = formTransform.Transform(PdfQuad.FromRectangle(form.BoundingBox));
                    var bounds = annotation.Bounds;
                    // Placement moves the transformed box's lower-left corner onto the
                    // annotation's and scales about the box's lower-left corner to fill the
                    // annotation rectangle. For example, a box at 0,0-100,50 on bounds at 200,300
                    // sized 50 x 25 gives a translation of 200,300 and a scale of 0.5 on both
                    // axes.
                    var placement = PdfMatrix.CreateTranslation(bounds.Left - formBounds.Left, bounds.Bottom - formBounds.Bottom);
                    placement.Scale(bounds.Width / (formBounds.Right - formBounds.Left), bounds.Height / (formBounds.Top - formBounds.Bottom), formBounds.Left, formBounds.Bottom);
                    // The appearance goes through the form matrix, then the placement, then the
                    // page-to-bitmap transform.
                    var annotationTransform = form.Transform * placement;
                    // Clears renderer state left by the page content or a previous annotation
                    // before the next appearance is drawn.
                    renderer.Reset();
                    content.Render(renderer, annotationTransform * transform);
                }
            }

            // When the license state is not zero, a fixed red text line is drawn near the top-left
            // corner. The canvas matrix is replaced by a plain scale with no flip, so the origin
            // 5,14 is in page units measured from the top-left. With Width 2550 on a page 612
            // units wide the scale is about 4.17, placing the text near pixel 20.8, 58.3.
            if ((int)PdfDocument.GetLicenseState() != 0)
            {
                canvas.SetMatrix(SKMatrix.CreateScale((float)(bitmapSize.Width / pageSize.Width), (float)(bitmapSize.Height / pageSize.Height)));

                using (var paint = new SKPaint { Color = SKColors.Red, IsAntialias = true, TextSize = 12 })
                {
                    string text = StringLookup.Z(-1718258364);
                    SKRect textBounds;
                    textBounds = default(SKRect);
                    paint.MeasureText(text, ref textBounds);
                    var origin = new SKPoint(5, 14);
                    canvas.DrawText(text, origin, paint);
                }
            }
        }
        finally
        {
            ((IDisposable)canvas).Dispose();
        }

        return bitmap;
    }


    /// <summary>
    /// Writes one or more pages of the document to output in options.Format and throws
    /// NotSupportedException for any other format value.
    /// </summary>
    public static void Save(PdfDocument document, Stream output, ImageSaveOptions options)
    {
        var cache = new PatternShaderCache();
        try
        {
            // A DPI option left as NaN falls back to 300; an explicit Width or Height in
            // RenderPage overrides the DPI-based size.
            var dpiX = !double.IsNaN(options.DpiX) ? options.DpiX : 300;
            var dpiY = !double.IsNaN(options.DpiY) ? options.DpiY : 300;
            switch (options.Format)
            {
                // PNG starts from premultiplied alpha. Bgra32, Rgba32, Rgba128Float and unlisted
                // formats switch to unpremultiplied alpha, which is what lets RenderPage clear to
                // transparent.
                case ImageSaveFormat.Png:
                    {
                        var alphaType = SKAlphaType.Premul;
                        SKColorType colorType;
                        switch (options.PixelFormat)
                        {
                            case PixelFormat.Bgra32:
                                colorType = SKColorType.Bgra8888;
                                alphaType = SKAlphaType.Unpremul;
                                break;
                            case PixelFormat.Gray8:
                                colorType = SKColorType.Gray8;
                                break;
                            case PixelFormat.Pbgra32:
                                colorType = SKColorType.Bgra8888;
                                break;
                            // Prgba128Float and Rgb128Float both map to premultiplied RgbaF32, so
                            // Rgb128Float output also carries an alpha channel.
                            case PixelFormat.Prgba128Float:
                                colorType = SKColorType.RgbaF32;
                                break;
                            case PixelFormat.Rgb128Float:
                                colorType = SKColorType.RgbaF32;
                                break;
                            case PixelFormat.Rgba32:
                                colorType = SKColorType.Rgba8888;
                                alphaType = SKAlphaType.Unpremul;
                                break;
                            case PixelFormat.Rgb565:
                                colorType = SKColorType.Rgb565;
                                break;
                            case PixelFormat.Rgba128Float:
                                colorType = SKColorType.RgbaF32;
                                alphaType = SKAlphaType.Unpremul;
                                break;
                            default:
                                colorType = SKColorType.Rgba8888;
                                alphaType = SKAlphaType.Unpremul;
                                break;
                        }

                        // Only one page is encoded: the first entry of SelectedPages when it has
                        // any, otherwise PageIndex. Further selected pages are ignored.
                        PdfPage page = options.SelectedPages != null && options.SelectedPages.Length > 0 ? document.Pages[options.SelectedPages[0]] : document.Pages[options.PageIndex];
                        using (var bitmap = PageImageExporter.RenderPage(page, cache, options, colorType, alphaType, dpiX, dpiY))
                        {
                            // The third argument is a fixed 100 here, where the JPEG branch passes
                            // JpegQuality instead.
                            BitmapFactory.u(bitmap, output, 100);
                        }
                    }

                    break;
                // JPEG always renders with premultiplied alpha, so RenderPage clears to white
                // whatever TrasparentBackground says. Float, Rgba32 and unlisted formats fall back
                // to Rgba8888.
                case ImageSaveFormat.Jpeg:
                    {
                        SKColorType colorType;
                        switch (options.PixelFormat)
                        {
                            case PixelFormat.Bgra32:
                                colorType = SKColorType.Bgra8888;
                                break;
                            case PixelFormat.Gray8:
                                colorType = SKColorType.Gray8;
                                break;
                            case PixelFormat.Pbgra32:
                                colorType = SKColorType.Bgra8888;
                                break;
                            case PixelFormat.Rgb565:
                                colorType = SKColorType.Rgb565;
                                break;
                            default:
                                colorType = SKColorType.Rgba8888;
                                break;
                        }

                        PdfPage page = options.SelectedPages != null && options.SelectedPages.Length > 0 ? document.Pages[options.SelectedPages[0]] : document.Pages[options.PageIndex];

                        using (var bitmap = PageImageExporter.RenderPage(page, cache, options, colorType, SKAlphaType.Premul, dpiX, dpiY))
                        {
                            // The using block disposes the bitmap once encoding returns.
                            BitmapFactory.Z(bitmap, output, options.JpegQuality);
                        }
                    }

                    break;
                // TIFF maps Gray8 and Rgb24 to premultiplied types and every other format to
                // unpremultiplied Rgba8888, so a transparent background is possible only in that
                // default case.
                case ImageSaveFormat.Tiff:
                    {
                        var alphaType = SKAlphaType.Premul;
                        SKColorType colorType;
                        switch (options.PixelFormat)
                        {
                            case PixelFormat.Gray8:
                                colorType = SKColorType.Gray8;
                                break;
                            case PixelFormat.Rgb24:
                                colorType = SKColorType.Rgb888x;
                                break;
                            default:
                                colorType = SKColorType.Rgba8888;
                                alphaType = SKAlphaType.Unpremul;
                                break;
                        }

                        // Compression follows TiffCompression, and any value not listed here falls
                        // back to LZW.
                        FilterParams compression;
                        switch (options.TiffCompression)
                        {
                            case TiffCompression.Ccitt3:
                                compression = FilterParams.CCITTFAX3;
                                break;
                            case TiffCompression.Ccitt4:
                                compression = FilterParams.CCITTFAX4;
                                break;
                            case TiffCompression.Rle:
                                compression = FilterParams.CCITTRLE;
                                break;
                            case TiffCompression.Zip:
                                compression = FilterParams.DEFLATE;
                                break;
                            case TiffCompression.None:
                                compression = FilterParams.NONE;
                                break;
                            default:
                                compression = FilterParams.LZW;
                                break;
                        }

                        // Pages are rendered in SelectedPages order, and a repeated index yields a
                        // repeated page. The page lookup in the let clause runs when the encoder
                        // enumerates the query.
                        if (options.SelectedPages != null && options.SelectedPages.Length > 0)
                        {
                            BitmapFactory.Z(
                                from index in options.SelectedPages
                                let selectedPage = document.Pages[index]
                                select new Func<SKBitmap>(
                                    () => PageImageExporter.RenderPage(
                                        selectedPage,
                                        cache,
                                        options,
                                        colorType,
                                        alphaType,
                                        dpiX,
                                        dpiY)),
                                output,
                                compression,
                                colorType,
                                dpiX,
                                dpiY);
                        }
                        else
                        {
                            // Without a selection, Skip and Take produce a contiguous range
                            // clipped at the end. With 10 pages, PageIndex 8 and PageCount 5, only
                            // pages 8 and 9 are written, and PageCount 0 writes none.
                            BitmapFactory.Z(
                                from rangePage in document.Pages.Skip(options.PageIndex).Take(options.PageCount) select new Func<SKBitmap>(
                                    () => PageImageExporter.RenderPage(
                                        rangePage,
                                        cache,
                                        options,
                                        colorType,
                                        alphaType,
                                        dpiX,
                                        dpiY)),
                                output,
                                compression,
                                colorType,
                                dpiX,
                                dpiY);
                        }
                    }

                    break;
                // GIF frames always use premultiplied Bgra8888 regardless of PixelFormat, and
                // GifDelay and a fixed true are passed to the encoder.
                case ImageSaveFormat.Gif:
                    {
                        if (options.SelectedPages != null && options.SelectedPages.Length > 0)
                        {
                            BitmapFactory.Z(
                                from index in options.SelectedPages
                                let selectedPage = document.Pages[index]
                                select new Func<SKBitmap>(() => PageImageExporter.RenderPage(selectedPage, cache, options, SKColorType.Bgra8888, SKAlphaType.Premul, dpiX, dpiY)),
                                output,
                                options.GifDelay,
                                true);
                        }
                        else
                        {
                            BitmapFactory.Z(
                                from rangePage in document.Pages.Skip(options.PageIndex).Take(options.PageCount) select new Func<SKBitmap>(
                                    () => PageImageExporter.RenderPage(
                                        rangePage,
                                        cache,
                                        options,
                                        SKColorType.Bgra8888,
                                        SKAlphaType.Premul,
                                        dpiX,
                                        dpiY)),
                                output,
                                options.GifDelay,
                                true);
                        }
                    }

                    break;
                case ImageSaveFormat.Bmp:
                    {
                        // BMP uses only Gray8 or Rgb888x. Like PNG and JPEG, it encodes the single
                        // first selected page or the page at PageIndex.
                        var colorType = options.PixelFormat == PixelFormat.Gray8 ? SKColorType.Gray8 : SKColorType.Rgb888x;
                        PdfPage page = options.SelectedPages != null && options.SelectedPages.Length > 0 ? document.Pages[options.SelectedPages[0]] : document.Pages[options.PageIndex];
                        using (var bitmap = PageImageExporter.RenderPage(page, cache, options, colorType, SKAlphaType.Premul, dpiX, dpiY))
                        {
                            // No color type or DPI values are passed for BMP.
                            BitmapFactory.Z(bitmap, output, default(SKColorType?), default(double?), default(double?));
                        }
                    }

                    break;
                // Any other format value throws, with the format inserted into a looked-up
                // message.
                default:
                    throw new NotSupportedException(
                        string.Format(
                            StringLookup.Z(-1718256603),
                            options.Format));
            }
        }
        finally
        {
            // The cache is disposed only here, after every encoder call has returned. The TIFF and
            // GIF render delegates capture the cache, so they must run before Save returns.
            if (cache != null)
            {
                ((IDisposable)cache).Dispose();
            }
        }
    }

    #endregion
}
