using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Represents an X.509 v.3 certificate recommended in RFC 5280.
    /// </summary>
    public sealed class PdfCertificate : IEquatable<PdfCertificate>
    {
        private readonly X509Certificate _certificate;

        /// <summary>
        /// Every member reads from this wrapped BouncyCastle certificate.
        /// </summary>
        internal PdfCertificate(X509Certificate certificate)
        {
            _certificate = certificate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCertificate"/> class based upon the source.
        /// </summary>
        /// <param name="source">The source to initialize from.</param>
        public PdfCertificate(object source)
        {
            // The parameter is typed as object, but only X509Certificate2 is accepted. Anything
            // else, including null, throws ArgumentException.
            var x509Certificate = source as X509Certificate2;
            if (x509Certificate == null)
            {
                throw new ArgumentException(nameof(x509Certificate));
            }

            // Converts the .NET certificate into its BouncyCastle form. No private key is kept
            // here.
            _certificate = DotNetUtilities.FromX509Certificate(x509Certificate);
        }

        internal PdfCertificate(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Parses a certificate starting at the stream's current position.
            _certificate = new X509CertificateParser().ReadCertificate(stream);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfCertificate"/> class using the information from a file that
        /// contains a certificate.
        /// </summary>
        /// <param name="fileName">A certificate file.</param>
        public PdfCertificate(string fileName)
        {
            // The file is opened read-only with shared read access and is closed as soon as
            // parsing finishes.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                _certificate = new X509CertificateParser().ReadCertificate(stream);
            }
        }

        /// <summary>
        /// Gets the distinguished name of the certificate subject.
        /// </summary>
        public string Subject => _certificate.SubjectDN.ToString();

        /// <summary>
        /// Gets the subject name of the certificate.
        /// </summary>
        public string SubjectCommonName => _certificate.SubjectDN.GetValueList(X509Name.CN).Cast<string>()
            .FirstOrDefault() ?? string.Empty;

        /// <summary>
        /// Determines whether the specified <see cref="PdfCertificate"/> object is equal to this instance.
        /// </summary>
        /// <param name="other">The object to compare with this instance.</param>
        /// <returns>True if other is of type <see cref="PdfCertificate"/> and is equal to this instance; otherwise, false.</returns>
        public bool Equals(PdfCertificate other)
        {
            // Delegates to BouncyCastle certificate equality. GetHashCode uses the same wrapped
            // object, so equality and hashing stay consistent.
            return other != null && _certificate.Equals(other._certificate);
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns>True if obj is of type <see cref="PdfCertificate"/> and is equal to this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as PdfCertificate);
        }

        /// <summary>
        /// Returns the hash code for this certificate.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            return _certificate.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the certificate.
        /// </summary>
        /// <returns>A string that represents the certificate.</returns>
        public override string ToString()
        {
            // Output is three tab-padded bracketed lines: subject, issuer and serial number.
            return
                $"[\t{Subject}\t]\nIssuer:[\t{_certificate.IssuerDN}\t]\nSerial:[\t{_certificate.SerialNumber}\t]";
        }

        /// <summary>
        /// Proceeds the certificate from its raw data.
        /// </summary>
        public byte[] GetRawData()
        {
            // Returns the encoded form of the certificate as BouncyCastle produces it.
            return _certificate.GetEncoded();
        }

        internal X509Certificate GetBouncyCertificate()
        {
            return _certificate;
        }

        internal SubjectPublicKeyInfo GetSubjectPublicKeyInfo()
        {
            return _certificate.CertificateStructure.SubjectPublicKeyInfo;
        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="PdfCertificate"/> class based upon the Privacy
        /// Enhanced Mail (PEM) value.
        /// </summary>
        /// <param name="pem">The source to initialize from.</param>
        /// <returns>The new certificate.</returns>
        public static PdfCertificate FromPem(string pem)
        {
            // Only the first PEM object in the text is read. A key or any other non-certificate
            // object makes the cast throw InvalidCastException.
            using (var reader = new System.IO.StringReader(pem))
            {
                return new PdfCertificate((X509Certificate)new PemReader(reader).ReadObject());
            }
        }
    }
}
