/*
 * Tests PdfCertificate: wrapping a .NET certificate, reading the same DER bytes back from PEM
 * text, comparing certificates by content, and rejecting input that is not a certificate.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SautinSoft.Pdf.Security;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class CertificateTests
    {
        /// <summary>
        /// Each call makes a new 2048-bit RSA key and a self-signed certificate valid from one day
        /// before to one day after now, so separate calls give different certificates.
        /// </summary>
        private static X509Certificate2 CreateCertificate(string commonName)
        {
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + commonName + ", O=Tests", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            }
        }

        [Fact]
        public void CertificateReadsFromDotNetAndFromPem()
        {
            var source = CreateCertificate("Signer");
            var certificate = new PdfCertificate(source);
            Assert.Equal("Signer", certificate.SubjectCommonName);
            Assert.Equal(source.RawData, certificate.GetRawData());

            // PEM here is the base64 of the DER bytes, broken into lines, between BEGIN and END
            // markers; the equality check then compares two separate instances.
            var pem = "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(source.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n";
            var fromPem = PdfCertificate.FromPem(pem);
            Assert.Equal(certificate, fromPem);
            Assert.NotEqual(certificate, new PdfCertificate(CreateCertificate("Other")));
        }

        [Fact]
        public void CertificateRejectsAnythingButX509Certificate2()
        {
            // Casting to object reaches the constructor that checks the runtime type, which must
            // be X509Certificate2.
            Assert.Throws<ArgumentException>(() => new PdfCertificate((object)"not a certificate"));
        }
    }
}
