using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents a validation information combining different online services responses.
    /// </summary>
    public sealed class PdfSignatureValidationInfo
    {
        private readonly IList<PdfCertificateRevocationList> _certificateRevocationLists;
        private readonly IList<PdfCertificate> _certificates;
        private readonly IList<PdfOnlineCertificateStatusProtocolResponse> _onlineCertificateStatusProtocolResponses;
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfSignatureValidationInfo" /> class.
        /// </summary>
        /// <param name="certificates">The response from Certificate Store.</param>
        /// <param name="certificateRevocationLists">The response from Certificate Revocation List.</param>
        /// <param name="onlineCertificateStatusProtocolResponses">The response from Online Certificate Status Protocol.</param>
        public PdfSignatureValidationInfo(IEnumerable<PdfCertificate> certificates, IEnumerable<PdfCertificateRevocationList> certificateRevocationLists, IEnumerable<PdfOnlineCertificateStatusProtocolResponse> onlineCertificateStatusProtocolResponses)
        {
            var list = new List<PdfCertificate>();

            if (certificates != null)
            {
                if (certificates.Contains(null))
                {
                    throw new ArgumentNullException("Certificates are not allowed to be null.");
                }
                list.AddRange(certificates.ToArray());
            }
            _certificates = new System.Collections.ObjectModel.ReadOnlyCollection<PdfCertificate>(list);

            var list2 = new List<PdfCertificateRevocationList>();
            if (certificateRevocationLists != null)
            {
                if (certificateRevocationLists.Contains(null))
                {
                    throw new ArgumentNullException("Certificate Revocation Lists are not allowed to be null.");
                }
                list2.AddRange(certificateRevocationLists.ToArray());
            }
            _certificateRevocationLists = new System.Collections.ObjectModel.ReadOnlyCollection<PdfCertificateRevocationList>(list2);

            var list3 = new List<PdfOnlineCertificateStatusProtocolResponse>();
            if (onlineCertificateStatusProtocolResponses != null)
            {
                if (onlineCertificateStatusProtocolResponses.Contains(null))
                {
                    throw new ArgumentNullException("Online Certificate Status Protocol responses are not allowed to be null");
                }
                list3.AddRange(onlineCertificateStatusProtocolResponses.ToArray());
            }
            _onlineCertificateStatusProtocolResponses = new System.Collections.ObjectModel.ReadOnlyCollection<PdfOnlineCertificateStatusProtocolResponse>(list3);
        }

        /// <summary>
        /// Return a list with Certificate Revocation Lists linked to signature.
        /// </summary>
        /// <returns>The Certificate Revocation Lists.</returns>
        public IList<PdfCertificateRevocationList> CertificateRevocationLists
        {
            get
            {
                return _certificateRevocationLists;
            }
        }

        /// <summary>
        /// Returns a list with Certificate Store linked to signature.
        /// </summary>
        /// <returns>Certificates.</returns>
        public IList<PdfCertificate> Certificates
        {
            get
            {
                return _certificates;
            }
        }

        /// <summary>
        /// Revocation values containing list of Online Certificate Status Protocol.
        /// </summary>
        /// <returns>The Online Certificate Status Protocol responses.</returns>
        public IList<PdfOnlineCertificateStatusProtocolResponse> OnlineCertificateStatusProtocolResponses
        {
            get
            {
                return _onlineCertificateStatusProtocolResponses;
            }
        }
    }
}
