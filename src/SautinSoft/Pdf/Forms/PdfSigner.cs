using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents a signer which signs a PDF document.
    /// </summary>
    /// <remarks>
    /// <para>A PDF file can be signed using a digital ID PKCS#12 file.</para>
    /// <para>If you have a .pfx file, it contains a special certificate key - usually called Digital ID, and many times key and certificate are stored in separate
    /// .crt and .key files, which can be combined into one .pfx file.</para>
    /// <para>The <see cref="Forms.PdfForm.Signatures"/> property of a <see cref="PdfForm"/> gives access to all signatures. New signatures can be added by <see cref="PdfAcroSignatureCollection.Add"/>.
    /// An instance of <see cref="PdfSigner"/> has to be passed as parameter.</para>
    /// </remarks>
    /// <example>
    /// <code source="..\Examples\NET\PdfSigner\SigningPdf.cs"/>
    /// </example>
    public class PdfSigner
    {
        private string distinguishedName = String.Empty;
        private string applicationName;
        private string applicationVersion;
        private string contactInfo;
        private DateTimeOffset? signatureDate = null;
        private readonly Func<Stream, byte[]> computeFunc = null;
        private readonly Func<int> estimateFunc = null;
        private string location;
        private PdfDigitalId id;
        private string name;
        private string reason;
        private PdfHashAlgorithm hashAlgorithm = PdfHashAlgorithm.SHA256;
        private PdfRSASignaturePadding rsaSignaturePadding;
        private PdfSignatureFormat signatureFormat = PdfSignatureFormat.PKCS7;
        private PdfUserAccessPermissions? authorPermission = null;
        private bool updateDate = true;
        private PdfSignatureLevel signatureLevel;
        private PdfSignaturePolicyIdentifier signaturePolicyIdentifier;
        private PdfTimestamper timestamper;
        private PdfSignatureValidationInfo validationInfo;

        /// <summary>
        /// Leaves both delegates null, so ComputeSignature and EstimatedSignatureContentsLength
        /// throw NotImplementedException unless a derived class overrides them.
        /// </summary>
        protected PdfSigner()
        {
            computeFunc = null;
            estimateFunc = null;
        }

        /// <summary>
        /// This signer uses a compute function and a fixed contents length supplied by the caller.
        /// Id stays null and Date is never set here, so the Id-dependent checks in HashAlgorithm
        /// and RSASignaturePadding are skipped. UpdateDate is turned off.
        /// </summary>
        internal PdfSigner(
            Func<Stream, byte[]> computeFunc,
            PdfSignatureFormat signatureFormat,
            int estimateLength)
        {
            this.computeFunc = computeFunc;
            this.estimateFunc = () => estimateLength;
            this.signatureFormat = signatureFormat;
            this.UpdateDate = false;
        }

        /// <summary>
        /// Initialize the <see cref="PdfSigner"/> with a digital ID file name and a password to decrypt it.
        /// </summary>
        /// <param name="digitalIdFileName">Path to .PFX file that contains a certificate key</param>
        /// <param name="digitalIdPassword">Password for .PFX file</param>
        public PdfSigner(string digitalIdFileName, string digitalIdPassword) :
            this(new PdfDigitalId(digitalIdFileName, digitalIdPassword))
        {
            
        }

        /// <summary>
        /// Initialize the <see cref="PdfSigner"/> with an object that contains a digital ID.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="digitalIdSource"/> is <see langword="null"/>.</exception>
        /// <param name="digitalIdSource">Can be one of the following: PfxFileInfo, X509Certificate2, X509CollectionParameters</param>
        public PdfSigner(object digitalIdSource) :
            this(new PdfDigitalId(digitalIdSource))
        {
        }

        /// <summary>
        /// Initialize the <see cref="PdfSigner"/> with a prepared instance of the <see cref="PdfDigitalId"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="id"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">Digital ID without certificate provided.</exception>
        /// <param name="id">Prepared instance of the <see cref="PdfDigitalId"/>.</param>
        public PdfSigner(PdfDigitalId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(PdfDigitalId));
            }

            if (id.Certificate == null)
            {
                throw new ArgumentException("Digital ID without certificate provided.");
            }
            // Compute and Estimate both read Id. They are bound only here, after the Id and its
            // certificate have been checked.
            computeFunc = Compute;
            estimateFunc = Estimate;

            this.id = id;
            this.ApplicationName = PdfDocument.GetAssemblyName();
            this.ApplicationVersion = PdfDocument.GetAssemblyVersion();
            // Date gets a value here so that SignatureLevel can be raised to Basic or higher
            // without setting Date first. Name defaults to the certificate's subject common name.
            this.Date = DateTimeOffset.Now;
            this.Name = id.Certificate.SubjectCommonName;
        }

        /// <summary>
        /// Gets or sets the name of the application generating the digital signature.
        /// </summary>
        public string ApplicationName
        {
            get => applicationName;
            set => applicationName = value;
        }

        /// <summary>
        /// Gets or sets the version of the application generating the digital signature.
        /// </summary>
        public string ApplicationVersion
        {
            get => applicationVersion;
            set => applicationVersion = value;
        }
        
        /// <summary>
        /// Gets or sets the author's permissions for a document with a signature field.
        /// </summary>
        /// <remarks>
        /// <para>If you donot specified it, the <see langword="null"/> value will deactivate author's permissions.</para>
        /// <para>If the value is <see cref="PdfUserAccessPermissions.FillForm"/>, the document can be freely printed and used as a
        /// background for new filled form. This means either a total signature or certification.</para>
        /// <para>If the value is <see cref="PdfUserAccessPermissions.CommentAndFillForm"/>, it is allowed to add annotations before filling a form.</para>
        /// </remarks>
        /// <exception cref="NotSupportedException">Only permissions <see cref="PdfUserAccessPermissions.FillForm"/> and
        /// <see cref="PdfUserAccessPermissions.CommentAndFillForm"/> are supported.</exception>
        public PdfUserAccessPermissions? AuthorPermission
        {
            get => authorPermission;
            set
            {
                // Accepted values are null (author permissions off), None, FillForm and
                // CommentAndFillForm.
                if (value.HasValue &&
                    value != PdfUserAccessPermissions.None &&
                    value != PdfUserAccessPermissions.FillForm &&
                    value != PdfUserAccessPermissions.CommentAndFillForm)
                {
                    throw new NotSupportedException("Only permissions FillForm and CommentAndFillForm are supported.");
                }
                authorPermission = value;
            }
        }

        /// <summary>
        /// Gets or sets information provided by the signer to enable a recipient to contact the signer to verify the signature.
        /// </summary>
        public string ContactInfo
        {
            get => contactInfo;
            set => contactInfo = value;
        }

        /// <summary>
        /// Gets or sets the date when the signature was created.
        /// </summary>
        /// <exception cref="InvalidOperationException">Cannot be <see langword="null"/> if CAdES-BES or CAdES-T.</exception>
        public DateTimeOffset? Date
        {
            get
            {
                return signatureDate;
            }
            set
            {
                // Date can be cleared only while the level is below Basic. CheckLevel applies the
                // same rule when the level is raised, so the two can be assigned in either order.
                if (!value.HasValue && SignatureLevel >= PdfSignatureLevel.PAdES_B_B)
                {
                    throw new InvalidOperationException("Cannot be null if CAdES-BES or CAdES-T.");
                }
                signatureDate = value;
            }
        }

        /// <summary>
        /// Gets or sets the distinguished name of the X.500 subject of digital ID.
        /// </summary>
        public string DistinguishedName
        {
            get => distinguishedName;
            set => distinguishedName = value;
        }

        /// <summary>
        /// Gets an maximum length length for PdfSignature.Contents.
        /// </summary>
        public virtual int EstimatedSignatureContentsLength
        {
            get
            {
                // This is null only after the protected constructor.
                if (estimateFunc == null)
                {
                    throw new NotImplementedException($"{nameof(EstimatedSignatureContentsLength)} cannot be calculated.");
                }
                return estimateFunc();
            }
        }

        /// <summary>
        /// Gets or sets the algorithm used to calculate hash value if it is standalone.
        /// </summary>
        /// <exception cref="ArgumentException">Can not be <see cref="PdfHashAlgorithm.MD5"/>.</exception>
        public PdfHashAlgorithm HashAlgorithm
        {
            get
            {
                return hashAlgorithm;
            }
            set
            {
                // MD5 and None are always rejected. If the certificate key is DSA (id-dsa),
                // anything but SHA1 is rejected too. The check uses Id as it is at the moment of
                // assignment, so with no Id only the first two rules apply.
                if (value == PdfHashAlgorithm.MD5 ||
                    value == PdfHashAlgorithm.Unknown ||
                    (Id != null &&
                    value != PdfHashAlgorithm.SHA1 &&
                    Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.IdDsa.Equals(Id.Certificate.GetSubjectPublicKeyInfo().AlgorithmID.Algorithm)))
                {
                    throw new ArgumentException("Can not be " + PdfHashAlgorithm.MD5 + ".");
                }
                hashAlgorithm = value;
            }
        }

        /// <summary>
        /// Gets the instance of the <see cref="PdfDigitalId"/>.
        /// </summary>
        public PdfDigitalId Id => id;

        /// <summary>
        /// Gets or sets the location where the document was signed.
        /// </summary>
        public string Location
        {
            get => location;
            set => location = value;
        }

        /// <summary>
        /// Gets or sets the name of the signer creating the signature.
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// Gets or sets the reason a signature was created such as I agree.
        /// </summary>
        public string Reason
        {
            get => reason;
            set
            {
                // Reason and a policy identifier exclude each other at Basic or higher. The same
                // rule is repeated in SignaturePolicyIdentifier and CheckLevel, so whichever of
                // the three is assigned last throws.
                if (value != null && SignaturePolicyIdentifier != null && SignatureLevel >= PdfSignatureLevel.PAdES_B_B)
                {
                    throw new InvalidOperationException("Cannot be not null if CAdES-BES or CAdES-T with signature policy.");
                }
                reason = value;
            }
        }

        /// <summary>
        /// Gets or sets the RSA signature padding that should be used for the signature.
        /// </summary>
        /// <remarks>
        /// <para>The padding can be null if no padding should be used.</para>
        /// <para>This padding effects only private key encryption, you still can set additionally different hash algorithms like SHA1 or SHA512.</para>
        /// <para>Will be used only if <see cref="Id"/> is set to an object that points to external storage of digital certificate, for example, a token.</para>
        /// </remarks>
        /// <exception cref="ArgumentException">Only generic digital ID could supply RSA signature padding.</exception>
        public PdfRSASignaturePadding RSASignaturePadding
        {
            get
            {
                return rsaSignaturePadding;
            }
            set
            {
                // Null is always allowed. Any other padding needs a certificate whose public key
                // algorithm is rsaEncryption. Without an Id this check is skipped.
                if (value != null && Id != null &&
                    !Id.Certificate.GetSubjectPublicKeyInfo().AlgorithmID.Algorithm.Equals(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.RsaEncryption))
                {
                    throw new ArgumentException("Only generic digital ID could supply RSA signature padding.");
                }
                rsaSignaturePadding = value;
            }
        }

        /// <summary>
        /// Gets or sets the format of a signature.
        /// </summary>
        /// <remarks>
        /// <see cref="PdfSignatureFormat.PKCS7_SHA1"/> format needs special certificates.
        /// </remarks>
        /// <exception cref="InvalidOperationException">Unknown signature format.</exception>
        public PdfSignatureFormat SignatureFormat
        {
            get
            {
                return signatureFormat;
            }
            set
            {
                // Callers may set only these three; the internal constructor also takes RFC3161
                // and PKCS1, whose signers compute through their own function, not Compute.
                if (value != PdfSignatureFormat.PKCS7 &&
                    value != PdfSignatureFormat.PKCS7_SHA1 &&
                    value != PdfSignatureFormat.CAdES)
                {
                    throw new InvalidOperationException($"Unknown signature format: {value}");
                }
                signatureFormat = value;
            }
        }

        /// <summary>
        /// Rules for Basic and higher are: CAdES format, a non-null Date, not both Reason and a
        /// policy, no CRLs or OCSP responses in ValidationInfo (certificates alone are fine), and a
        /// Timestamper from WithTime on. Below Basic nothing is checked.
        /// </summary>
        private void CheckLevel(PdfSignatureLevel value)
        {
            if (value >= PdfSignatureLevel.PAdES_B_B)
            {
                if (SignatureFormat != PdfSignatureFormat.CAdES)
                {
                    throw new InvalidOperationException("Cannot be CAdES-BES or CAdES-T if not CAdES.");
                }
                if (Date == null)
                {
                    throw new InvalidOperationException("Cannot be null if CAdES-BES or CAdES-T.");
                }
                if (Reason != null && SignaturePolicyIdentifier != null)
                {
                    throw new InvalidOperationException("Cannot be not null if CAdES-BES or CAdES-T with signature policy.");
                }
                if (ValidationInfo != null)
                {
                    if (ValidationInfo.CertificateRevocationLists.Count > 0 ||
                    ValidationInfo.OnlineCertificateStatusProtocolResponses.Count > 0)
                    {
                        throw new InvalidOperationException("ValidationInfo needed only for Long Term Validation (CAdES-LT).");
                    }
                }
                // The >= comparisons treat levels as ordered, so each higher level also carries
                // the requirements of the lower ones.
                if (value >= PdfSignatureLevel.PAdES_B_T && Timestamper == null)
                {
                    throw new InvalidOperationException("Cannot be null if CAdES-T or higher.");
                }
            }
        }

        /// <summary>
        /// The new level is checked against the current state. SignatureFormat, Date, Timestamper
        /// and the other settings therefore have to be in place before the level is raised.
        /// </summary>
        public PdfSignatureLevel SignatureLevel
        {
            get
            {
                return signatureLevel;
            }
            set
            {
                CheckLevel(value);
                signatureLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the policy identifier of a signature.
        /// </summary>
        /// <exception cref="InvalidOperationException"><see cref="SignatureLevel"/> is CAdES-BES or CAdES-T.</exception>
        public PdfSignaturePolicyIdentifier SignaturePolicyIdentifier
        {
            get
            {
                return signaturePolicyIdentifier;
            }
            set
            {
                if (value != null && Reason != null && SignatureLevel >= PdfSignatureLevel.PAdES_B_B)
                {
                    throw new InvalidOperationException("Cannot be not null if CAdES-BES or CAdES-T with signature policy.");
                }

                signaturePolicyIdentifier = value;
            }
        }

        /// <summary>
        /// Gets or sets a timestamper to add <see cref="SignatureLevel"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException"><see cref="SignatureLevel"/> is CAdES-T or higher.</exception>
        public PdfTimestamper Timestamper
        {
            get
            {
                return timestamper;
            }
            set
            {
                // Once the level is WithTime or higher, the Timestamper cannot be removed.
                if (value == null && SignatureLevel >= PdfSignatureLevel.PAdES_B_T)
                {
                    throw new InvalidOperationException("Cannot be null if CAdES-T or higher.");
                }

                timestamper = value;
            }
        }

        /// <summary>
        /// Gets or sets an information required for Long Term Validation.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Contains data which not supported in this <see cref="SignatureLevel"/>.
        /// </exception>
        public PdfSignatureValidationInfo ValidationInfo
        {
            get
            {
                return validationInfo;
            }
            set
            {
                // At Basic or higher only certificates are allowed here. Compute writes CRLs and
                // OCSP responses only outside CAdES levels of Basic and above, so at those levels
                // they would not be written.
                if (value != null &&
                    SignatureLevel >= PdfSignatureLevel.PAdES_B_B)
                {
                    if (value.CertificateRevocationLists.Count > 0 ||
                        value.OnlineCertificateStatusProtocolResponses.Count > 0)
                    {
                        throw new InvalidOperationException("ValidationInfo needed only for Long Term Validation (CAdES-LT).");
                    }
                }
                validationInfo = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to update signature date by given signing date.
        /// </summary>
        public bool UpdateDate
        {
            get => updateDate;
            set => updateDate = value;
        }

        /// <summary>
        /// IDictionary.Add throws on a duplicate key, so each attribute type can be added only once
        /// per table. The value is wrapped in a DER SET because a CMS attribute holds a set of
        /// values.
        /// </summary>
        private static void SetAttribute(IDictionary attributes,
            Org.BouncyCastle.Asn1.DerObjectIdentifier attributeName,
            Org.BouncyCastle.Asn1.Asn1Encodable attributeValue)
        {
            attributes.Add(attributeName, new Org.BouncyCastle.Asn1.Cms.Attribute(attributeName, new Org.BouncyCastle.Asn1.DerSet(attributeValue)));
        }

        /// <summary>
        /// Hashes the whole stream and then signs the digest bytes as the CMS content. The document
        /// itself never appears in the output.
        /// </summary>
        private byte[] Compute(Stream stream)
        {
            Org.BouncyCastle.Cms.CmsSignedDataGenerator signedDataGenerator = new Org.BouncyCastle.Cms.CmsSignedDataGenerator();
            Org.BouncyCastle.Cms.SignerInfoGeneratorBuilder signerInfoGeneratorBuilder = new Org.BouncyCastle.Cms.SignerInfoGeneratorBuilder();
            // PKCS7_SHA1 always hashes with SHA1, whatever HashAlgorithm is set to.
            byte[] dataHash = HashAlgorithmMapper.GetDigestBytes(HashAlgorithmMapper.ComputeDigest(stream, SignatureFormat == PdfSignatureFormat.PKCS7_SHA1
                    ? PdfHashAlgorithm.SHA1
                    : HashAlgorithm));

            Org.BouncyCastle.X509.X509Certificate internalCertificate = this.Id.Certificate.GetBouncyCertificate();
            var attributes = new Dictionary<object, object>();

            // This flag is passed to the signature factory. It is true exactly when signed
            // attributes are written.
            bool directSignature = false;
            if (SignatureFormat == PdfSignatureFormat.CAdES)
            {
                // For the signing-certificate attribute, SHA1 uses the version 1 ESSCertID, whose
                // hash is implicitly SHA-1. Other algorithms use ESSCertIDv2, which carries the
                // algorithm identifier. Both hash the DER-encoded signer certificate.
                if (HashAlgorithm == PdfHashAlgorithm.SHA1)
                {
                    Org.BouncyCastle.Asn1.Ess.EssCertID essCertID
                        = new Org.BouncyCastle.Asn1.Ess.EssCertID(
                            HashAlgorithmMapper.GetDigestBytes(
                                HashAlgorithmMapper.ComputeDigest(internalCertificate.GetEncoded(), PdfHashAlgorithm.SHA1)));

                    // The outer sequence is the SigningCertificate structure. The inner one is its
                    // list of certificate IDs, holding only the signer's entry.
                    SetAttribute(attributes, Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASigningCertificate,
                        new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerSequence(essCertID.ToAsn1Object())));
                }
                else
                {
                    Org.BouncyCastle.Asn1.Ess.EssCertIDv2 essCertIDv2
                        = new Org.BouncyCastle.Asn1.Ess.EssCertIDv2(
                            new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Security.DigestUtilities.GetObjectIdentifier(HashAlgorithm.ToString())),
                            HashAlgorithmMapper.GetDigestBytes(
                                HashAlgorithmMapper.ComputeDigest(internalCertificate.GetEncoded(), HashAlgorithm)));

                    SetAttribute(attributes, Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASigningCertificateV2,
                        new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerSequence(essCertIDv2.ToAsn1Object())));
                }

                // Policy ID and signing time are added only at Basic or higher. Below that, CAdES
                // carries just the signing-certificate attribute.
                if (SignatureLevel >= PdfSignatureLevel.PAdES_B_B)
                {
                    if (SignaturePolicyIdentifier != null)
                    {
                        SetAttribute(attributes, Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAAEtsSigPolicyID,
                            new Org.BouncyCastle.Asn1.DerObjectIdentifier(SignaturePolicyIdentifier.Oid));
                    }

                    if (Date != null)
                    {
                        SetAttribute(attributes, Org.BouncyCastle.Asn1.Cms.CmsAttributes.SigningTime,
                            new Org.BouncyCastle.Asn1.Cms.Time(Date.Value.DateTime));
                    }
                }
            }

            // Revocation data is written as a signed attribute only for the PKCS7 formats or for
            // CAdES at level None. The setters keep CRLs and OCSP responses out of the higher
            // CAdES levels.
            if (SignatureFormat != PdfSignatureFormat.CAdES || SignatureLevel == PdfSignatureLevel.None)
            {
                if (ValidationInfo != null &&
                    (ValidationInfo.CertificateRevocationLists.Count > 0 ||
                    ValidationInfo.OnlineCertificateStatusProtocolResponses.Count > 0))
                {
                    Org.BouncyCastle.Asn1.Esf.RevocationValues value = new Org.BouncyCastle.Asn1.Esf.RevocationValues(
                        ValidationInfo.CertificateRevocationLists.Select(crl => Org.BouncyCastle.Asn1.X509.CertificateList.GetInstance(Org.BouncyCastle.Asn1.Asn1Sequence.GetInstance(crl.GetRawData()))).ToArray(),
                        ValidationInfo.OnlineCertificateStatusProtocolResponses.Select(ocsp => Org.BouncyCastle.Asn1.Ocsp.BasicOcspResponse.GetInstance(Org.BouncyCastle.Asn1.Asn1Sequence.GetInstance(ocsp.GetRawData()))).ToArray(),
                        null);
                    SetAttribute(attributes,
                        new Org.BouncyCastle.Asn1.DerObjectIdentifier("1.2.840.113583.1.1.8"),
                        value.ToAsn1Object());
                }
            }
            
            // Any attribute, or a timestamper on its own, switches to signed attributes. CMS then
            // requires contentType and messageDigest, and messageDigest here is the document
            // digest.
            if (attributes.Count > 0 || Timestamper != null)
            {
                directSignature = true;
                SetAttribute(attributes, Org.BouncyCastle.Asn1.Cms.CmsAttributes.ContentType, Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.Data);
                SetAttribute(attributes, Org.BouncyCastle.Asn1.Cms.CmsAttributes.MessageDigest, new Org.BouncyCastle.Asn1.DerOctetString(dataHash));
                signerInfoGeneratorBuilder.WithSignedAttributeGenerator(
                    new Org.BouncyCastle.Cms.SimpleAttributeTableGenerator(
                        new Org.BouncyCastle.Asn1.Cms.AttributeTable(attributes)));
            }
            else
            {
                // With no attributes and no timestamper, the signature covers the content directly
                // and carries no signed attributes.
                signerInfoGeneratorBuilder.SetDirectSignature(true);
            }

            // The signer certificate goes first, then the ValidationInfo certificates other than
            // the signer's. Repeats among those extra certificates are kept.
            List<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>();
            chain.Add(internalCertificate);
            if (ValidationInfo != null && ValidationInfo.Certificates != null)
            {
                foreach (var certificate in ValidationInfo.Certificates.Select(c => c.GetBouncyCertificate()).Where(c => !c.Equals(internalCertificate)))
                {
                    chain.Add(certificate);
                }
            }

            signedDataGenerator.AddCertificates(Org.BouncyCastle.X509.Store.X509StoreFactory.Create(
                "Certificate/Collection",
                new Org.BouncyCastle.X509.Store.X509CollectionStoreParameters(chain)));

            // The CMS content is the document digest, not the document.
            Org.BouncyCastle.Cms.CmsProcessableByteArray cmsByteArray = new Org.BouncyCastle.Cms.CmsProcessableByteArray(dataHash);

            Org.BouncyCastle.Cms.CmsSignedData signedData = null;
            // PKCS7 and CAdES produce detached signed data. PKCS7_SHA1 encapsulates the SHA-1
            // digest, which is why Generate gets true.
            switch (SignatureFormat)
            {
                case PdfSignatureFormat.PKCS7:
                case PdfSignatureFormat.CAdES:
                    {
                        Org.BouncyCastle.Cms.SignerInfoGenerator signerInfoGenerator = signerInfoGeneratorBuilder.Build(
                            new PV(Id, this, directSignature), Id.Certificate.GetBouncyCertificate());

                        signedDataGenerator.AddSignerInfoGenerator(signerInfoGenerator);

                        signedData = signedDataGenerator.Generate(cmsByteArray, false);
                        break;
                    }

                case PdfSignatureFormat.PKCS7_SHA1:
                    {
                        Org.BouncyCastle.Cms.SignerInfoGenerator signerInfoGenerator = signerInfoGeneratorBuilder.Build(
                            new PV(Id, this, directSignature), Id.Certificate.GetBouncyCertificate());

                        signedDataGenerator.AddSignerInfoGenerator(signerInfoGenerator);

                        signedData = signedDataGenerator.Generate(cmsByteArray, true);
                        break;
                    }
                default:
                    // Not reachable through the setter, which admits only the three formats above.
                    throw ExceptionFactory.hgc(new object[] { SignatureFormat.ToString(), StringLookup.Z(-1718225677) });
            }

            // Only one signer was added above, so First picks it. Its raw signature value is what
            // gets timestamped. The token becomes the signatureTimeStampToken unsigned attribute
            // and replaces the unsigned table.
            if (Timestamper != null)
            {
                var signerInformation = signedData.GetSignerInfos().GetSigners().Cast<Org.BouncyCastle.Cms.SignerInformation>().First();

                using (var inputStream = new MemoryStream(signerInformation.GetSignature()))
                {
                    var unsignedAttributes = new Dictionary<object, object>();

                    SetAttribute(unsignedAttributes,
                        Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASignatureTimeStampToken,
                        Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(Timestamper.GetTimestampToken(inputStream)));

                    signerInformation = Org.BouncyCastle.Cms.SignerInformation.ReplaceUnsignedAttributes(
                        signerInformation, new Org.BouncyCastle.Asn1.Cms.AttributeTable(unsignedAttributes));
                }

                // ReplaceUnsignedAttributes returns a new signer, so it has to be placed into a
                // new CmsSignedData.
                return Org.BouncyCastle.Cms.CmsSignedData.ReplaceSigners(signedData, new Org.BouncyCastle.Cms.SignerInformationStore(signerInformation))
                    .GetEncoded();
            }

            return signedData.GetEncoded();
        }

        /// <summary>
        /// Computes signature on a supplied PDF file stream.
        /// </summary>
        public virtual byte[] ComputeSignature(Stream pdfFileStream)
        {
            // This is null only after the protected constructor.
            if (computeFunc == null)
            {
                throw new NotImplementedException($"{nameof(ComputeSignature)} cannot be calculated.");
            }
            return computeFunc(pdfFileStream);
        }

        /// <summary>
        /// Estimates the length by really signing a one-byte stream. Document content enters the
        /// signature only through its fixed-length digest, and 20 bytes are added on top: 6,000
        /// encoded bytes give 6,020. The key signs and any Timestamper is called during the
        /// estimate.
        /// </summary>
        private int Estimate()
        {
            using (Stream stream = new MemoryStream(new byte[] { 0x01 }))
            {
                return Compute(stream).Length + 20;
            }
        }
    }
}
