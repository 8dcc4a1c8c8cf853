using System;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Security
{
	/// <summary>
	///    Represents the parts of a document that are encrypted.
	/// </summary>
	[System.Flags]
    public enum PdfEncryptionOptions
    {
        /// <summary>
        ///     Represents that nothing is encrypted.
        /// </summary>
        None = 0x0000,

        /// <summary>
        ///     Represents that the content is encrypted.
        /// </summary>
        EncryptContent = 0x0001,

        /// <summary>
        ///     Represents that the metadata is encrypted.
        /// </summary>
        EncryptMetadata = 0x0004,

		/// <summary>
		///		Represents that the embedded files are encrypted.
		/// </summary>
        EncryptEmbeddedFiles = 0x0002,

        /// <summary>
        ///     Represents that everything is encrypted.
        /// </summary>
        EncryptAll = 0x0007
    }
}
