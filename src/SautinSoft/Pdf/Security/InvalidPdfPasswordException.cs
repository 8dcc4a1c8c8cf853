namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// The exception that is thrown when the password for an encrypted PDF document is invalid.
    /// </summary>
    public sealed class InvalidPdfPasswordException : PdfException, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Internal, so only the library raises it. The message is fixed and there is no inner
        /// exception.
        /// </summary>
        internal InvalidPdfPasswordException()
            : base("The password to open the PDF document is incorrect.", null)
        {
        }
    }
}
