namespace SautinSoft.Pdf
{
    /// <summary>
    /// Represents options for loading images with <see cref="Content.PdfImage.Load(string, ImageLoadOptions)"/>.
    /// </summary>
    public sealed class ImageLoadOptions
    {
        /// <summary>
        /// Gets the default options. Each access returns a new instance.
        /// </summary>
        public static ImageLoadOptions Default => new ImageLoadOptions();
    }
}
