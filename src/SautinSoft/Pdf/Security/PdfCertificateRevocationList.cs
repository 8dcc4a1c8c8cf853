using System;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Represents a certificate revocation list (CRL).
    /// </summary>
    public sealed class PdfCertificateRevocationList
    {
        private byte[] _rawData;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCertificateRevocationList"/> class based upon the raw
        /// data.
        /// </summary>
        /// <param name="rawData">The encoded certificate revocation list.</param>
        public PdfCertificateRevocationList(byte[] rawData)
        {
            // Null is rejected. The array is kept as passed, not copied, so later changes the
            // caller makes to it show through.
            if (rawData == null)
            {
                throw new ArgumentNullException(nameof(rawData));
            }

            _rawData = rawData;
        }

        /// <summary>
        /// Gets a copy of the raw data of the certificate revocation list.
        /// </summary>
        public byte[] GetRawData()
        {
            // Returns a clone so callers cannot alter the stored bytes.
            return (byte[])_rawData.Clone();
        }
    }
}
