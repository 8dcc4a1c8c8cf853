using System;
using System.IO;

namespace SautinSoft.Pdf
{
    /// <summary>
    /// Encapsulates a configuration for saving a PDF document to a file or stream.
    /// </summary>
    public abstract class SaveOptions
    {
        /// <summary>
        /// Returns an object that represents the saving options for Image format.
        /// </summary>
        /// <value>A <see cref="ImageSaveOptions"/>.</value>
        public static ImageSaveOptions Image => new ImageSaveOptions();

        /// <summary>
        /// Returns an object that represents the saving options for PDF format.
        /// </summary>
        /// <value>A <see cref="PdfSaveOptions"/>.</value>
        public static PdfSaveOptions Pdf => new PdfSaveOptions();

        /// <summary>
        /// Returns an object that represents the saving options for Docx format.
        /// </summary>
        /// <value>A <see cref="DocxSaveOptions"/>.</value>
        public static DocxSaveOptions Docx => new DocxSaveOptions();

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveOptions"/> class.
        /// </summary>
        protected SaveOptions()
        {
        }

        /// <summary>
        /// Gets the function to save PDF document to output stream according to option presets.
        /// </summary>
        /// <returns>The save PDF document function.</returns>
        internal virtual Action<PdfDocument, Stream, SaveOptions> CreateSaveAction()
        {
            // The base type supplies no save action and returns null. Each static accessor above
            // builds a new options object, so settings made on one instance do not carry over to
            // the next access.
            return null;
        }
    }
}
