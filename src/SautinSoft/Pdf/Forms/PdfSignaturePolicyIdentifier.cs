using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents signature policy ID (OID) and an URI specifying where a copy of it is stored.
    /// </summary>
    public sealed class PdfSignaturePolicyIdentifier
    {
        private readonly string _spuri;
        private readonly string _oid;
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSignaturePolicyIdentifier" /> class.
        /// </summary>
        /// <param name="oid">The signature policy ID (OID).</param>
        public PdfSignaturePolicyIdentifier(string oid)
        {
            _oid = oid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSignaturePolicyIdentifier" /> class.
        /// </summary>
        /// <param name="oid">The signature policy ID (OID).</param>
        /// <param name="uri">The URI specifying where a copy of the signature policy is stored.</param>
        public PdfSignaturePolicyIdentifier(string oid, string uri)
        {
            _oid = oid;
            _spuri = uri;
        }

        internal string GetUri()
        {
            return _spuri;
        }

        /// <summary>
        /// Gets the signature policy ID (OID).
        /// </summary>
        /// <returns>The signature policy ID (OID).</returns>
        public string Oid
        {
            get
            {
                return _oid;
            }
        }
    }
}
