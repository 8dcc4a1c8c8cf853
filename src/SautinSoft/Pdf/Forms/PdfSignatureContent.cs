/*
 * Wraps the raw bytes of a PDF signature's contents and lazily parses them with BouncyCastle to
 * expose the hash algorithm, signer certificate, RSA padding, policy, timestamp token, revocation
 * data and signature value, and verifies the signature against a digest the caller supplies. The
 * PdfSignatureFormat given at construction decides how the bytes are read: PKCS1 content is a bare
 * DER octet string, the other formats are parsed as CMS signed data, and RFC3161 content is read
 * as a timestamp token. Helpers such as GetCmsSignedData and GetSignerInformation cache what they
 * parse in private fields, so later reads reuse the first parse. Public members wrap any failure
 * in CryptographicException, while VerifySignature2 turns any failure into false. A timestamp
 * token found in the unsigned attributes is returned as a nested RFC3161 instance and is verified
 * against a digest of this signature's value.
 */
using SautinSoft.Pdf.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using IDigest = Org.BouncyCastle.Crypto.IDigest;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Ocsp;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Defines the content of signature.
    /// </summary>
    public class PdfSignatureContent
    {
        /// <summary>
        /// Selects the parse path every member takes; it is fixed at construction.
        /// </summary>
        private readonly PdfSignatureFormat _pdfSignatureFormat;
        /// <summary>
        /// The encoded signature bytes as given; all parsing starts from this buffer, and
        /// GetRawData hands out copies of it.
        /// </summary>
        private readonly byte[] _content;


        /// <summary>
        /// Lazily filled caches: each starts null and is set on the first successful read, so a
        /// read that throws leaves it null and is retried next time.
        /// </summary>
        private CmsSignedData _cmsSignedData;
        private SignerInformation _signerInformation;
        /// <summary>
        /// Certificate store; the constructor may supply it, and otherwise GetCertificates fills it
        /// from the CMS data.
        /// </summary>
        private IX509Store _certificate;
        private PdfSignaturePolicyIdentifier _policyIdentifier;
        private PdfCertificate _signerCertificate;
        private PdfSignatureContent _timestampToken;
        private PdfSignatureValidationInfo _validationInfo;
        /// <summary>
        /// Only the format and bytes are stored and nothing is parsed here, so malformed content
        /// surfaces as an exception from the first member that reads it.
        /// </summary>
        internal PdfSignatureContent(PdfSignatureFormat pdfSignatureFormat, byte[] content, IX509Store certificates = null)
        {
            _pdfSignatureFormat = pdfSignatureFormat;
            _content = content;
            _certificate = certificates;
        }

        /// <summary>
        /// Gets a value that specifies the hash algorithm used to compute the hash value of signed data.
        /// </summary>
        /// <returns>The hash algorithm used to compute the hash value of signed data.</returns>
        /// <exception cref="CryptographicException">The catching source for all thrown exceptions.</exception>
        public PdfHashAlgorithm HashAlgorithm
        {
            get
            {
                try
                {
                    // PKCS1 content carries no algorithm identifier, so SHA-1 is assumed, matching
                    // the digest VerifySignature2 requests for that format.
                    if (_pdfSignatureFormat == PdfSignatureFormat.PKCS1)
                    {
                        return PdfHashAlgorithm.SHA1;
                    }
                    else if (_pdfSignatureFormat == PdfSignatureFormat.RFC3161)
                    {
                        // For a timestamp token the algorithm comes from the message imprint
                        // inside the token info, not from the signer info.
                        return HashAlgorithmMapper.ToHashAlgorithm(new TimeStampToken(GetCmsSignedData()).TimeStampInfo.HashAlgorithm.Algorithm);
                    }
                    // The other formats read the digest algorithm of the single signer;
                    // GetSignerInformation throws unless there is exactly one.
                    return HashAlgorithmMapper.ToHashAlgorithm(GetSignerInformation().DigestAlgorithmID.Algorithm);
                }
                catch (Exception ex)
                {
                    // Every failure, including an algorithm the mapper cannot translate, reaches
                    // callers as CryptographicException with the cause kept as the inner
                    // exception.
                    throw new CryptographicException("Error occurred while loading signature content.", ex);
                }
            }
        }

        /// <summary>
        /// Gets the policy identifier of signature.
        /// </summary>
        /// <returns>The policy identifier.</returns>
        /// <exception cref="CryptographicException">The catching source for all thrown exceptions.</exception>
        public PdfSignaturePolicyIdentifier PolicyIdentifier
        {
            get
            {
                try
                {
                    // A bare PKCS1 signature has no attributes, so there is no policy to report.
                    if (_pdfSignatureFormat == PdfSignatureFormat.PKCS1)
                    {
                        return null;
                    }
                    if (_policyIdentifier != null)
                    {
                        return _policyIdentifier;
                    }
                    // Only the signed attributes are searched; a missing attribute yields null,
                    // and because null is not cached the lookup repeats on every read.
                    Asn1Set attributeValues = GetAttribute(PkcsObjectIdentifiers.IdAAEtsSigPolicyID);
                    if (attributeValues == null)
                    {
                        return null;
                    }
                    // Only the first attribute value is used and only its policy OID is kept, so
                    // the returned identifier carries no URI.
                    string oid = SignaturePolicyId.GetInstance(attributeValues[0]).SigPolicyIdentifier.Id;
                    _policyIdentifier = new PdfSignaturePolicyIdentifier(oid);
                    return _policyIdentifier;
                }
                catch (Exception ex)
                {
                    throw new CryptographicException("Error occurred while loading signature content.", ex);
                }
            }
        }

        /// <summary>
        /// Gets the signature padding mode that was used to encode the signature.
        /// </summary>
        /// <returns>The signature padding mode that was used to encode the signature.</returns>
        /// <exception cref="CryptographicException">The catching source for all thrown exceptions.</exception>
        public PdfRSASignaturePadding RSASignaturePadding
        {
            get
            {
                try
                {
                    // Keys that are not RSA have no RSA padding, so null is returned; because
                    // SignerCertificate is read here, a missing signer certificate makes this
                    // getter throw.
                    if (!SignerCertificate.GetSubjectPublicKeyInfo().AlgorithmID.Algorithm.Equals(PkcsObjectIdentifiers.RsaEncryption))
                    {
                        return null;
                    }
                    // PKCS1 has no signer info, so its RSA signatures are always reported as
                    // PKCS#1 v1.5; CMS signatures report PSS only when the signer's signature
                    // algorithm is RSASSA-PSS.
                    if (_pdfSignatureFormat != PdfSignatureFormat.PKCS1 && GetSignerInformation().EncryptionAlgorithmID.Algorithm.Equals(PkcsObjectIdentifiers.IdRsassaPss))
                    {
                        return PdfRSASignaturePadding.Pss;
                    }
                    return PdfRSASignaturePadding.Pkcs1;
                }
                catch (Exception ex)
                {
                    throw new CryptographicException("Error occurred while loading signature content.", ex);
                }
            }
        }

        /// <summary>
        /// Gets the signer certificate attached to signature.
        /// </summary>
        /// <returns>The signer certificate attached to signature.</returns>
        /// <exception cref="CryptographicException">The catching source for all thrown exceptions.</exception>
        public PdfCertificate SignerCertificate
        {
            get
            {
                try
                {
                    // Once found, the same PdfCertificate instance is returned on every read, and
                    // ValidationInfo relies on that to reuse it.
                    if (_signerCertificate != null)
                    {
                        return _signerCertificate;
                    }
                    X509Certificate signerCertificate;
                    if (_pdfSignatureFormat == PdfSignatureFormat.PKCS1)
                    {
                        // No signer identifier is available here, so the first certificate in the
                        // store is taken as the signer's.
                        signerCertificate = GetCertificates().GetMatches(null).Cast<X509Certificate>().FirstOrDefault();
                    }
                    else if (_pdfSignatureFormat == PdfSignatureFormat.RFC3161)
                    {
                        // A timestamp token names its signer through the token's SignerID, which
                        // selects the matching certificate from the store.
                        TimeStampToken timeStampToken = new TimeStampToken(GetCmsSignedData());
                        signerCertificate = GetCertificates().GetMatches(timeStampToken.SignerID).Cast<X509Certificate>().FirstOrDefault();
                    }
                    else
                    {
                        signerCertificate = GetCertificates().GetMatches(GetSignerInformation().SignerID).Cast<X509Certificate>().FirstOrDefault();
                    }
                    // A missing certificate is an error, but this exception is itself caught
                    // below, so callers see it only as the inner exception of the wrapper.
                    if (signerCertificate == null)
                    {
                        throw new CryptographicException("The signer certificate attached to signature was not found.");
                    }
                    _signerCertificate = new PdfCertificate(signerCertificate);
                    return _signerCertificate;
                }
                catch (Exception ex)
                {
                    throw new CryptographicException("Error occurred while loading signature content.", ex);
                }
            }
        }

        /// <summary>
        /// Gets the timestamp token attached to signature.
        /// </summary>
        /// <returns>The timestamp token attached to signature.</returns>
        /// <exception cref="CryptographicException">The catching source for all thrown exceptions.</exception>
        public PdfSignatureContent TimestampToken
        {
            get
            {
                try
                {
                    if (_pdfSignatureFormat == PdfSignatureFormat.PKCS1)
                    {
                        return null;
                    }
                    if (_timestampToken != null)
                    {
                        return _timestampToken;
                    }
                    // Timestamp tokens are carried as an unsigned attribute of the signer, so they
                    // are not covered by the signature they timestamp.
                    Asn1Set attributeValues = GetUnsignedAttribute(PkcsObjectIdentifiers.IdAASignatureTimeStampToken);
                    if (attributeValues == null)
                    {
                        return null;
                    }
                    // The first attribute value is re-encoded as DER and parsed as separate
                    // RFC3161 content; no certificate store is passed, so the nested instance
                    // reads its certificates from the token itself.
                    byte[] timeStampToken = attributeValues[0].GetDerEncoded();
                    _timestampToken = new PdfSignatureContent(PdfSignatureFormat.RFC3161, timeStampToken);
                    return _timestampToken;
                }
                catch (Exception ex)
                {
                    throw new CryptographicException("Error occurred while loading signature content.", ex);
                }
            }
        }

        /// <summary>
        /// Gets the validation information combining different online services responses.
        /// </summary>
        /// <returns>The validation information.</returns>
        /// <exception cref="CryptographicException">The catching source for all thrown exceptions.</exception>
        public PdfSignatureValidationInfo ValidationInfo
        {
            get
            {
                try
                {
                    if (_validationInfo != null)
                    {
                        return _validationInfo;
                    }
                    // Resolved first so a missing signer certificate fails here, and so the
                    // certificate list below can reuse the same instance.
                    PdfCertificate singerCertificate = SignerCertificate;
                    // Each certificate in the store becomes a PdfCertificate, except the signer's,
                    // which is replaced by the cached SignerCertificate object; the query is
                    // deferred, and PdfSignatureValidationInfo runs it once through ToArray when
                    // it is constructed.
                    IEnumerable<PdfCertificate> pdfCertificates = from X509Certificate x509Certificate
                                                                  in GetCertificates().GetMatches(null).Cast<X509Certificate>()
                                                                  select new Func<Org.BouncyCastle.X509.X509Certificate, SautinSoft.Pdf.Security.PdfCertificate>((certificate) =>
                                                                   {
                                                                       if (!certificate.Equals(singerCertificate.GetBouncyCertificate()))
                                                                           return new PdfCertificate(certificate);
                                                                       return singerCertificate;
                                                                   })(x509Certificate);
                    // Both stay null when the signed attributes hold no revocation values, and
                    // PdfSignatureValidationInfo turns null into an empty list.
                    IEnumerable<PdfCertificateRevocationList> certificateRevocationLists = null;
                    IEnumerable<PdfOnlineCertificateStatusProtocolResponse> onlineCertificateStatusProtocolResponses = null;
                    // Revocation data is read from the signed attributes; only the first value of
                    // this attribute is used, parsed as RevocationValues.
                    Asn1Set revocationValuesAttr = GetAttribute(new DerObjectIdentifier("1.2.840.113549.1.9.16.2.24"));
                    if (revocationValuesAttr != null)
                    {
                        RevocationValues revocationValues = RevocationValues.GetInstance(revocationValuesAttr[0]);
                        // CRLs and OCSP responses are passed on as DER bytes, each wrapped in its
                        // own type.
                        certificateRevocationLists = from CertificateList certificateList
                                                     in revocationValues.GetCrlVals()
                                                     select new PdfCertificateRevocationList(certificateList.GetDerEncoded());
                        onlineCertificateStatusProtocolResponses = from BasicOcspResponse basicOcspResponse
                                                                   in revocationValues.GetOcspVals()
                                                                   select new PdfOnlineCertificateStatusProtocolResponse(basicOcspResponse.GetDerEncoded());
                    }
                    _validationInfo = new PdfSignatureValidationInfo(pdfCertificates, certificateRevocationLists, onlineCertificateStatusProtocolResponses);
                    return _validationInfo;
                }
                catch (Exception ex)
                {
                    throw new CryptographicException("Error occurred while loading signature content.", ex);
                }
            }
        }

        /// <summary>
        /// Gets the signature of signature content.
        /// </summary>
        /// <returns>The signature of signature content.</returns>
        /// <exception cref="CryptographicException">The catching source for all thrown exceptions.</exception>
        public byte[] Value
        {
            get
            {
                try
                {
                    if (_pdfSignatureFormat == PdfSignatureFormat.PKCS1)
                    {
                        // PKCS1 content is a DER octet string whose octets are the raw signature.
                        return ((Asn1OctetString)new Asn1InputStream(new MemoryStream(_content)).ReadObject()).GetOctets();
                    }
                    // For CMS formats, RFC3161 tokens included, the signature bytes of the single
                    // signer info are returned.
                    return GetSignerInformation().GetSignature();
                }
                catch (Exception ex)
                {
                    throw new CryptographicException("Error occurred while loading signature content.", ex);
                }
            }
        }

        /// <summary>
        /// A store passed to the constructor takes precedence; otherwise the certificates embedded
        /// in the CMS data are loaded once and cached, and every signer certificate lookup and
        /// ValidationInfo use this store.
        /// </summary>
        private IX509Store GetCertificates()
        {
            if (_certificate == null)
            {
                _certificate = GetCmsSignedData().GetCertificates("Collection");
            }

            return _certificate;
        }

        private CmsSignedData GetCmsSignedData()
        {
            // Parsing happens at most once; if the constructor throws, the cache stays null.
            _cmsSignedData ??= new CmsSignedData(_content);

            return _cmsSignedData;
        }

        private SignerInformation GetSignerInformation()
        {
            if (_signerInformation == null)
            {
                ICollection signerCollection = GetCmsSignedData().GetSignerInfos().GetSigners();

                // Zero signers or several signers are rejected, so callers can treat the signer as
                // unique; the public getters wrap this exception in CryptographicException.
                if (signerCollection.Count != 1)
                {
                    throw new NotSupportedException("Signerinfo count must be equal to 1.");
                }

                _signerInformation = signerCollection.Cast<SignerInformation>().First();
            }

            return _signerInformation;
        }

        /// <summary>
        /// Returns null when the signer has no signed attributes, when the attribute is absent, or
        /// when it has no values, so callers can index [0] whenever the result is not null.
        /// </summary>
        private Asn1Set GetAttribute(DerObjectIdentifier oid)
        {
            if (GetSignerInformation().SignedAttributes == null)
            {
                return null;
            }

            Org.BouncyCastle.Asn1.Cms.Attribute attribute = GetSignerInformation().SignedAttributes[oid];
            if (attribute == null || attribute.AttrValues.Count == 0)
            {
                return null;
            }

            return attribute.AttrValues;
        }

        /// <summary>
        /// Same rules as GetAttribute, applied to the unsigned attributes.
        /// </summary>
        private Asn1Set GetUnsignedAttribute(DerObjectIdentifier oid)
        {
            if (GetSignerInformation().UnsignedAttributes == null)
            {
                return null;
            }

            var attribute = GetSignerInformation().UnsignedAttributes[oid];
            if (attribute == null || attribute.AttrValues.Count == 0)
            {
                return null;
            }

            return attribute.AttrValues;
        }

        /// <summary>
        /// Builds a verifier for the signer certificate's public key: RSA uses PSS or PKCS#1 v1.5
        /// depending on RSASignaturePadding, EC uses ECDSA and DSA uses DSA, each wrapping the
        /// given digest; any other key type throws.
        /// </summary>
        private ISigner GetSigner(IDigest digest)
        {
            AsymmetricKeyParameter publicKey = SignerCertificate.GetBouncyCertificate().GetPublicKey();
            ISigner signer;
            if (publicKey is RsaKeyParameters)
            {
                if (PdfRSASignaturePadding.Pss.Equals(RSASignaturePadding))
                {
                    signer = new PssSigner(new RsaBlindedEngine(), digest);
                }
                else
                {
                    signer = new RsaDigestSigner(digest);
                }
            }
            else if (publicKey is ECPublicKeyParameters)
            {
                signer = new DsaDigestSigner(new ECDsaSigner(), digest);
            }
            else if (publicKey is DsaPublicKeyParameters)
            {
                signer = new DsaDigestSigner(new DsaSigner(), digest);
            }
            else
            {
                throw new CryptographicException("The algorithm specified is not supported.");
            }

            // false initializes the signer for verification with the public key.
            signer.Init(false, publicKey);

            return signer;
        }

        /// <summary>
        /// A signature without a timestamp passes; otherwise the token is verified with GetDigest,
        /// so its message imprint must match the hash of this signature's Value in the token's
        /// algorithm.
        /// </summary>
        private bool HasValidTimestamp()
        {
            return TimestampToken == null || TimestampToken.VerifySignature2(GetDigest);
        }

        /// <summary>
        /// Checks the ESS signing-certificate attribute that binds the signer certificate: version
        /// 1 compares a SHA-1 hash of the certificate's raw data, and version 2 uses the hash
        /// algorithm named in the attribute; if neither attribute is present the check passes.
        /// </summary>
        private bool HasValidIdAASigningCertificate()
        {
            Asn1Set essCertIDAttribute = GetAttribute(PkcsObjectIdentifiers.IdAASigningCertificate);
            if (essCertIDAttribute != null)
            {
                // Takes the first attribute value as a sequence, then its first element (the
                // certificate list), then that list's first entry, so only the first ESS
                // certificate ID is compared.
                EssCertID essCertID = EssCertID.GetInstance(((Asn1Sequence)((Asn1Sequence)essCertIDAttribute[0])[0])[0]);
                return ByteArrayHelper.AreEqual(HashAlgorithmMapper.GetDigestBytes(HashAlgorithmMapper.ComputeDigest(SignerCertificate.GetRawData(), PdfHashAlgorithm.SHA1)), essCertID.GetCertHash());
            }

            essCertIDAttribute = GetAttribute(PkcsObjectIdentifiers.IdAASigningCertificateV2);
            if (essCertIDAttribute != null)
            {
                EssCertIDv2 essCertIDv2 = EssCertIDv2.GetInstance(((Asn1Sequence)((Asn1Sequence)essCertIDAttribute[0])[0])[0]);
                return ByteArrayHelper.AreEqual(HashAlgorithmMapper.GetDigestBytes(HashAlgorithmMapper.ComputeDigest(SignerCertificate.GetRawData(), HashAlgorithmMapper.ToHashAlgorithm(essCertIDv2.HashAlgorithm.Algorithm))), essCertIDv2.GetCertHash());
            }

            return true;
        }

        /// <summary>
        /// Validates the signature of signature content against the specified hash and signature algorithms.
        /// </summary>
        /// <param name="getDigest">The hash function.</param>
        /// <returns>
        ///   true if the signature was verified, otherwise false.
        /// </returns>
        internal bool VerifySignature2(Func<PdfHashAlgorithm, IDigest> getDigest)
        {
            try
            {
                switch (_pdfSignatureFormat)
                {
                    case PdfSignatureFormat.PKCS1:
                        {
                            // The caller's SHA-1 digest becomes the signer's digest directly; no
                            // data is fed to the signer before Value is checked.
                            ISigner signer = GetSigner(getDigest(PdfHashAlgorithm.SHA1));
                            return signer.VerifySignature(Value);
                        }

                    case PdfSignatureFormat.PKCS7_SHA1:
                        {
                            byte[] hash = GetHash(out PdfHashAlgorithm hashAlgorithmContent);
                            byte[] hashed = HashAlgorithmMapper.GetDigestBytes(getDigest(hashAlgorithmContent));

                            // A null embedded hash skips this comparison and leaves the decision
                            // to the signature check.
                            if (hash != null && !ByteArrayHelper.AreEqual(hashed, hash))
                            {
                                return false;
                            }

                            // In this format the signed data is the content digest itself: the
                            // computed digest bytes are fed to a signer whose own digest follows
                            // HashAlgorithm, so the signature covers a hash of that digest.
                            ISigner signer = GetSigner(HashAlgorithmMapper.CreateDigest(HashAlgorithm));
                            signer.BlockUpdate(hashed, 0, hashed.Length);
                            // The timestamp and signing-certificate checks run only after the
                            // signature verifies, and all three must pass.
                            return signer.VerifySignature(Value) && HasValidTimestamp() && HasValidIdAASigningCertificate();
                        }

                    case PdfSignatureFormat.CAdES:
                    case PdfSignatureFormat.PKCS7:
                        {
                            byte[] hash = GetHash(out PdfHashAlgorithm hashAlgorithmContent);
                            byte[] hashed = HashAlgorithmMapper.GetDigestBytes(getDigest(hashAlgorithmContent));

                            if (hash != null && !ByteArrayHelper.AreEqual(hashed, hash))
                            {
                                return false;
                            }

                            // Maps the digest algorithm's OID to the precomputed digest, so the
                            // CmsSignedData built from it lets BouncyCastle verify the signer info
                            // without the signed content bytes.
                            var dictionary = new Dictionary<object, object>();
                            dictionary.Add(Org.BouncyCastle.Security.DigestUtilities.GetObjectIdentifier(hashAlgorithmContent.ToString()).Id, hashed);
                            // Only the first signer is verified, against the public key of
                            // SignerCertificate.
                            SignerInformation signerInformation = new CmsSignedData(dictionary, GetCmsSignedData().ContentInfo).GetSignerInfos().GetSigners().Cast<SignerInformation>().First();
                            return signerInformation.Verify(SignerCertificate.GetBouncyCertificate().GetPublicKey()) && HasValidTimestamp() && HasValidIdAASigningCertificate();
                        }

                    case PdfSignatureFormat.RFC3161:
                        {
                            byte[] hash = GetHash(out PdfHashAlgorithm hashAlgorithmContent);
                            byte[] hashed = HashAlgorithmMapper.GetDigestBytes(getDigest(hashAlgorithmContent));

                            if (hash != null && !ByteArrayHelper.AreEqual(hashed, hash))
                            {
                                return false;
                            }

                            // Validate throws when the token signature or certificate does not
                            // check out; the catch below turns that into false.
                            new TimeStampToken(GetCmsSignedData()).Validate(SignerCertificate.GetBouncyCertificate());
                            return true;
                        }

                    default:
                        {
                            // Formats not listed here never verify.
                            return false;
                        }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the content hash value that is present in signature.
        /// </summary>
        /// <param name="hashAlgorithm">The hash algorithm used to compute the hash value of signed data.</param>
        /// <returns>The content hash value that is present in signature.</returns>
        /// <exception cref="CryptographicException">The catching source for all thrown exceptions.</exception>
        public byte[] GetHash(out PdfHashAlgorithm hashAlgorithm)
        {
            try
            {
                if (_pdfSignatureFormat == PdfSignatureFormat.PKCS1)
                {
                    hashAlgorithm = PdfHashAlgorithm.SHA1;
                    // PKCS1 embeds no hash, so null is returned with SHA-1 as the algorithm.
                    return null;
                }
                else if (_pdfSignatureFormat == PdfSignatureFormat.RFC3161)
                {
                    TimeStampToken timeStampToken = new TimeStampToken(GetCmsSignedData());
                    hashAlgorithm = HashAlgorithmMapper.ToHashAlgorithm(timeStampToken.TimeStampInfo.HashAlgorithm.Algorithm);
                    // For a timestamp token the hash is the message imprint stored in the token
                    // info.
                    return timeStampToken.TimeStampInfo.GetMessageImprintDigest();
                }
                if (_pdfSignatureFormat == PdfSignatureFormat.PKCS7_SHA1)
                {
                    // PKCS7_SHA1 always reports SHA-1, whatever digest algorithm the signer
                    // declares.
                    hashAlgorithm = PdfHashAlgorithm.SHA1;
                }
                else
                {
                    hashAlgorithm = HashAlgorithmMapper.ToHashAlgorithm(GetSignerInformation().DigestAlgorithmID.Algorithm);
                }

                // When the message-digest signed attribute is present, its octets are returned
                // first.
                Asn1Set messageDigestAttribute = GetAttribute(PkcsObjectIdentifiers.Pkcs9AtMessageDigest);
                if (messageDigestAttribute != null)
                {
                    return ((Asn1OctetString)messageDigestAttribute[0]).GetOctets();
                }

                // Without that attribute, the encapsulated content bytes are returned if the CMS
                // data holds them as a byte array; otherwise the result is null.
                if (GetCmsSignedData().SignedContent is CmsProcessableByteArray cmsProcessableByteArray)
                {
                    var memoryStream = new MemoryStream();
                    cmsProcessableByteArray.Write(memoryStream);
                    return memoryStream.ToArray();
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new CryptographicException("Error occurred while loading signature content.", ex);
            }
        }

        /// <summary>
        /// Gets the raw data of signature content.
        /// </summary>
        /// <returns>The raw data of signature content.</returns>
        public byte[] GetRawData()
        {
            // Returns a copy so callers cannot change the bytes this instance parses.
            return (byte[])_content.Clone();
        }

        /// <summary>
        /// Returns a string that represents the current PdfSignatureContent.
        /// </summary>
        /// <returns>A string that represents the current PdfSignatureContent</returns>
        public override string ToString()
        {
            // Shows only the format name and does not parse the content.
            return _pdfSignatureFormat.ToString();
        }

        /// <summary>
        /// Callback for the nested timestamp token: it hashes this signature's Value with the
        /// algorithm the token requests.
        /// </summary>
        private IDigest GetDigest(PdfHashAlgorithm pdfHashAlgorithm)
        {
            return HashAlgorithmMapper.ComputeDigest(Value, pdfHashAlgorithm);
        }
    }
}
