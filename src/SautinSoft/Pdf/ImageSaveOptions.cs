using System;
using System.IO;
using System.Linq;

namespace SautinSoft.Pdf
{
    /// <summary>
    /// Represents options for saving pages of a <see cref="PdfDocument"/> as raster images.
    /// </summary>
    public sealed class ImageSaveOptions : SaveOptions
    {
        private int _pageIndex;
        private int _pageCount;
        private int[] _selectedPages;
        private int _jpegQuality;

        /// <summary>
        /// Defaults: PNG of the first page (TIFF and GIF: every page) at 300 DPI, size from the page, JPEG quality 90.
        /// </summary>
        public ImageSaveOptions()
        {
            Format = ImageSaveFormat.Png;
            PixelFormat = PixelFormat.Default;
            TiffCompression = TiffCompression.Default;
            Width = double.NaN;
            Height = double.NaN;
            DpiX = double.NaN;
            DpiY = double.NaN;
            PageIndex = 0;
            PageCount = int.MaxValue;
            JpegQuality = 90;
            GifDelay = 100;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageSaveOptions"/> class for the given format.
        /// </summary>
        /// <param name="format">The image format.</param>
        public ImageSaveOptions(ImageSaveFormat format) : this()
        {
            Format = format;
        }

        /// <summary>
        /// Gets or sets the image format.
        /// </summary>
        public ImageSaveFormat Format { get; set; }

        /// <summary>
        /// Gets or sets the pixel format. The formats that a file type cannot hold fall back to its default.
        /// </summary>
        public PixelFormat PixelFormat { get; set; }

        /// <summary>
        /// Gets or sets the TIFF compression. <see cref="TiffCompression.Default"/> is LZW.
        /// </summary>
        public TiffCompression TiffCompression { get; set; }

        /// <summary>
        /// Gets or sets the image width in pixels. NaN (the default) takes it from the page size and DPI, or from
        /// <see cref="Height"/> keeping the page aspect ratio.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the image height in pixels. NaN (the default) takes it from the page size and DPI, or from
        /// <see cref="Width"/> keeping the page aspect ratio.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the horizontal resolution. NaN (the default) means 300.
        /// </summary>
        public double DpiX { get; set; }

        /// <summary>
        /// Gets or sets the vertical resolution. NaN (the default) means 300.
        /// </summary>
        public double DpiY { get; set; }

        /// <summary>
        /// Gets or sets whether the background stays transparent (PNG with an unpremultiplied pixel format only).
        /// </summary>
        public bool TrasparentBackground { get; set; }

        /// <summary>
        /// Gets or sets the JPEG quality, from 0 to 100. Values outside are clamped.
        /// </summary>
        public int JpegQuality { get => _jpegQuality; set => _jpegQuality = Math.Min(100, Math.Max(0, value)); }

        /// <summary>
        /// Gets or sets the delay between frames of a multi-page GIF, in milliseconds.
        /// </summary>
        public int GifDelay { get; set; }

        /// <summary>
        /// Gets or sets the index of the first page to save. Negative values are clamped to 0. Setting it clears
        /// <see cref="SelectedPages"/>.
        /// </summary>
        public int PageIndex { get => _pageIndex; set { _pageIndex = value < 0 ? 0 : value; _selectedPages = null; } }

        /// <summary>
        /// Gets or sets the number of pages that TIFF and GIF save; the default is all. Counts below 1 become 1. Setting it clears
        /// <see cref="SelectedPages"/>.
        /// </summary>
        public int PageCount { get => _pageCount; set { _pageCount = value < 1 ? 1 : value; _selectedPages = null; } }

        /// <summary>
        /// Gets or sets the indexes of the pages to save; single-image formats use the first. Any negative index throws.
        /// </summary>
        public int[] SelectedPages
        {
            get => _selectedPages;
            set
            {
                if (value != null && value.Any(index => index < 0))
                    throw new ArgumentOutOfRangeException(nameof(value));
                _selectedPages = value;
            }
        }

        internal override Action<PdfDocument, Stream, SaveOptions> CreateSaveAction()
        {
            return (document, stream, options) => PageImageExporter.Save(document, stream, (ImageSaveOptions)options);
        }
    }
}
