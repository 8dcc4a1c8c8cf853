using System;
using System.Linq;

using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Represents a container of objects for the verification of signatures and timestamps in the document.
    /// </summary>
    public sealed partial class PdfDocumentSecurityStore : PdfObject
    {
        private readonly PdfDocument document;

        private readonly RevocationListCollection crlCollection;

        private readonly CertificateCollection certificateCollection;

        private readonly OcspResponseCollection responseCollection;

        /// <summary>
        /// The collections are created up front, but the DSS dictionary is looked up on every
        /// access rather than cached.
        /// </summary>
        internal PdfDocumentSecurityStore(PdfDocument document)
        {
            this.document = document;
            crlCollection = new RevocationListCollection(this);
            certificateCollection = new CertificateCollection(this);
            responseCollection = new OcspResponseCollection(this);
        }

        /// <summary>
        /// The read path returns null when the catalog has no DSS entry, so reading never adds one.
        /// </summary>
        internal override PdfBasicCollection GetCollection()
        {
            return GetSecurityDictionary(false);
        }

        /// <summary>
        /// The write path creates an empty DSS in the catalog on demand.
        /// </summary>
        internal override PdfBasicCollection GetBasicCollection()
        {
            return GetSecurityDictionary(true);
        }

        /// <summary>
        /// Gets a collection of CRLs. Each CRL is represented as a stream that contains the DER encoding of the CRL.
        /// </summary>
        public PdfCollection<PdfCertificateRevocationList> CertificateRevocationLists => crlCollection;

        /// <summary>
        /// Gets a collection of certificates. Each certificate is represented as a stream that contains the DER
        /// encoding of the X.509 certificate.
        /// </summary>
        public PdfCollection<PdfCertificate> Certificates => certificateCollection;

        /// <summary>
        /// Gets a collection of OCSP responses. Each OCSP response is represented as a stream that contains the BER
        /// encoding of an OCSPResponse.
        /// </summary>
        public PdfCollection<PdfOnlineCertificateStatusProtocolResponse> OnlineCertificateStatusProtocolResponses => responseCollection;

        private PdfDictionary GetSecurityDictionary(bool returnPhantom)
        {
            var value = DictionaryChain.GetEntryResolved(document.GetCatalog(), PdfName.DSS, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;

            if (value == null)
            {
                if (!returnPhantom)
                {
                    return null;
                }

                value = PdfDictionary.Create();
                document.GetCatalog()[PdfName.DSS] = value;
            }

            return value;
        }

        /// <summary>
        /// Adds the objects related to the signature validation to this instance.
        /// </summary>
        /// <param name="signature">The signature object.</param>
        public void AddValidationInfo(PdfSignature signature)
        {
            if (signature == null)
            {
                throw new ArgumentNullException(nameof(signature));
            }

            AddValidationInfo(signature.Content.ValidationInfo);
        }

        /// <summary>
        /// Adds the specified signature validation information to this instance.
        /// </summary>
        /// <param name="signatureValidationInfo">The signature validation information object.</param>
        public void AddValidationInfo(PdfSignatureValidationInfo signatureValidationInfo)
        {
            if (signatureValidationInfo == null)
            {
                throw new ArgumentNullException(nameof(signatureValidationInfo));
            }

            // Certificates are deduplicated. Where runs lazily, so each check also sees
            // certificates added earlier in this loop. CRLs and OCSP responses get no duplicate
            // check, so repeated calls append them again.
            foreach (var item in signatureValidationInfo.Certificates.Where(IsNewCertificate))
            {
                Certificates.Add(item);
            }

            foreach (var item in signatureValidationInfo.CertificateRevocationLists)
            {
                CertificateRevocationLists.Add(item);
            }

            foreach (var item in signatureValidationInfo.OnlineCertificateStatusProtocolResponses)
            {
                OnlineCertificateStatusProtocolResponses.Add(item);
            }
        }

        /// <summary>
        /// Removes all elements from this instance.
        /// </summary>
        public void Clear()
        {
            // Clear never creates a DSS. It removes only the three entries below, leaving the DSS
            // dictionary and any other entries in place.
            var dictionary = GetCollection() as PdfDictionary;

            if (dictionary == null)
            {
                return;
            }

            dictionary.Remove(PdfName.Certs);
            dictionary.Remove(PdfName.OCSPs);
            dictionary.Remove(PdfName.CRLs);
        }

        /// <summary>
        /// Returns a string that represents the instance.
        /// </summary>
        /// <returns>The instance as a String.</returns>
        public override string ToString()
        {
            return
                $"Certificates = {Certificates.Count}, CertificateRevocationLists = {CertificateRevocationLists.Count}, OnlineCertificateStatusProtocolResponses = {OnlineCertificateStatusProtocolResponses.Count}";
        }

        private bool IsNewCertificate(PdfCertificate certificate)
        {
            // Linear scan using PdfCertificate.Equals on each stored certificate.
            return !Certificates.Any(x => x.Equals(certificate));
        }
    }
}
