using SautinSoft.Pdf.Forms;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Provides digital ID for deferral of PDF signing.
    /// </summary>
    public sealed class PdfDelayOrReSignDigitalId : PdfDigitalId
    {
        private byte[] _hash;

        private byte[] _signature;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDelayOrReSignDigitalId"/> class based upon the certificate.
        /// </summary>
        /// <param name="certificate">The certificate object associated with the digital ID.</param>
        public PdfDelayOrReSignDigitalId(PdfCertificate certificate)
            : base(certificate)
        {
        }

        /// <summary>
        /// Gets the hash value.
        /// </summary>
        public byte[] Hash => _hash;

        /// <summary>
        /// Gets or sets the digital signature.
        /// </summary>
        /// <remarks>The encrypted hash value (or digest) pursuant to RFC 5652.</remarks>
        public byte[] Signature
        {
            get => _signature;
            set => _signature = value;
        }

        /// <summary>
        /// Signs the hash value with the private key pursuant to the public key encryption standard. The custom
        /// implementation produces an empty signature.
        /// </summary>
        /// <param name="hash">The hash value to sign.</param>
        /// <param name="hashAlgorithm">The cryptographic hash algorithm used.</param>
        /// <param name="rsaSignaturePadding">The padding mode and parameters for RSA signature operations.</param>
        /// <returns>The PKCS #1 v1.5 digital signature.</returns>
        protected override byte[] SignHash(byte[] hash, PdfHashAlgorithm hashAlgorithm,
            PdfRSASignaturePadding rsaSignaturePadding)
        {
            // Records the hash so the caller can read it through Hash and sign it outside the
            // library. Hash stays null until signing has run at least once.
            _hash = hash;

            // With no signature supplied, an empty array lets this first pass finish. A supplied
            // Signature is returned unchanged and is not checked against the hash.
            if (Signature == null)
            {
                return new byte[0];
            }

            return Signature;
        }
    }
}
