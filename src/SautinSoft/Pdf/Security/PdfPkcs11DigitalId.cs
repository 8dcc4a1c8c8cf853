using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using System.Collections.Generic;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Represents a DigitalId object having the generated private key and the corresponding X509 certificate.
    /// </summary>
    /// <remarks>This class represents a signing certificate with the corresponding private key from PKCS#11-token.</remarks>
    public sealed class PdfPkcs11DigitalId : PdfDigitalId
    {
        /// <summary>
        /// Shared with the PdfPkcs11Token that created this id. This class never opens or closes
        /// it, so it must still be open when SignHash runs.
        /// </summary>
        private ISession session;
        private byte[] id;
        private readonly string stringId;

        /**
           Embeds a PKCS#11 certificate 
           @param session The session
           @param certificate The certificate.
           @param id The id
        */
        internal PdfPkcs11DigitalId(ISession session, PdfCertificate certificate, byte[] id)
            : base(certificate)
        {
            this.session = session;
            this.id = id;
            // The hex form is computed once from the CKA_ID bytes. For example, the bytes 0x01
            // 0xAB give "01ab".
            this.stringId = Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(id);
        }

        /// <summary>
        /// Gets the identifier of PKCS#11 token.
        /// </summary>
        public string Id => stringId;

        /// <summary>
        /// Signs given hash
        /// </summary>
        /// <param name="hash">Array of bytes that need to be signed</param>
        /// <param name="hashAlgorithm">Hash Algorithm</param>
        /// <param name="rsaSignaturePadding">Padding used for RSA signature</param>
        /// <returns>Signed array</returns>
        protected override byte[] SignHash(byte[] hash, PdfHashAlgorithm hashAlgorithm, PdfRSASignaturePadding rsaSignaturePadding)
        {
            // Every key-type branch below assigns this before signing. Unsupported key types
            // continue the loop instead, so it is always assigned at the Sign call.
            CKM ckm;
        
            // Here we can learn more:
            // http://doc.sitekit.net/cryptoki-2.01-spec.pdf

            var attList = new List<CKA>() { CKA.CKA_ID };
            // Each list asks for exactly one attribute, so index [0] of each GetAttributeValue
            // result is that attribute.
            var attList1 = new List<CKA>() { CKA.CKA_KEY_TYPE };

            // The template matches every private key on the token. The key is tied to this
            // certificate only by an equal CKA_ID, checked per object below.
            var privateKeyAttributes = new List<IObjectAttribute>();
            privateKeyAttributes.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_PRIVATE_KEY));

            foreach (var objectHandle in session.FindAllObjects(privateKeyAttributes))
            {
                // The first private key whose CKA_ID equals this id and whose type is supported is
                // used. Keys with other IDs are skipped.
                if (ByteArrayComparer.AreEqual(session.GetAttributeValue(objectHandle, attList)[0].GetValueAsByteArray(), id))
                {
                    // This key is right.

                    var keyType = (CKK)(uint)session.GetAttributeValue(objectHandle, attList1)[0].GetValueAsUlong();
                    // A combined hash-and-sign mechanism hashes its input on the token, so it is
                    // replaced below by the raw mechanism, which signs the input bytes as given.
                    switch (keyType)
                    {
                        case CKK.CKK_RSA:
                            switch (hashAlgorithm)
                            {
                                case PdfHashAlgorithm.SHA256:
                                    // A null padding is not equal to Pss, so it selects PKCS#1
                                    // v1.5. For example, SHA256 with Pss gives
                                    // CKM_SHA256_RSA_PKCS_PSS.
                                    if (PdfRSASignaturePadding.Pss.Equals(rsaSignaturePadding))
                                    {
                                        ckm = CKM.CKM_SHA256_RSA_PKCS_PSS; // Sign all attributes with signature algorithm RSA-SHA256 PKCS#1-PSS
                                    }
                                    else
                                    {
                                        ckm = CKM.CKM_SHA256_RSA_PKCS;     // Sign all attributes with signature algorithm RSA-SHA256 PKCS#1
                                    }
                                    break;
                                case PdfHashAlgorithm.SHA384:
                                    if (PdfRSASignaturePadding.Pss.Equals(rsaSignaturePadding))
                                    {
                                        ckm = CKM.CKM_SHA384_RSA_PKCS_PSS; // Sign all attributes with signature algorithm RSA-SHA384 PKCS#1-PSS
                                    }
                                    else
                                    {
                                        ckm = CKM.CKM_SHA384_RSA_PKCS;     // Sign all attributes with signature algorithm RSA-SHA384 PKCS#1
                                    }
                                    break;
                                case PdfHashAlgorithm.SHA512:
                                    if (PdfRSASignaturePadding.Pss.Equals(rsaSignaturePadding))
                                    {
                                        ckm = CKM.CKM_SHA512_RSA_PKCS_PSS; // Sign all attributes with signature algorithm RSA-SHA512 PKCS#1-PSS
                                    }
                                    else
                                    {
                                        ckm = CKM.CKM_SHA512_RSA_PKCS;     // Sign all attributes with signature algorithm RSA-SHA512 PKCS#1
                                    }
                                    break;
                                // Any other hash algorithm uses the raw mechanism, so the bytes in
                                // hash are passed to the token unchanged.
                                default:
                                    if (PdfRSASignaturePadding.Pss.Equals(rsaSignaturePadding))
                                    {
                                        ckm = CKM.CKM_RSA_PKCS_PSS; // Sign the given hash with RSA PKCS#1-PSS
                                    }
                                    else
                                    {
                                        ckm = CKM.CKM_RSA_PKCS;     // Sign the given hash with RSA PKCS#1
                                    }
                                    break;
                            }

                            // The input is already a digest, so a combined mechanism is not used.
                            // Only the padding choice is kept.
                            if (ckm != CKM.CKM_RSA_PKCS && ckm != CKM.CKM_RSA_PKCS_PSS)
                            {
                                // when ckm is a combined mechanism, the given hash is signed directly
                                if (PdfRSASignaturePadding.Pss.Equals(rsaSignaturePadding))
                                {
                                    ckm = CKM.CKM_RSA_PKCS_PSS; // Sign the given hash with RSA PKCS#1-PSS
                                }
                                else
                                {
                                    ckm = CKM.CKM_RSA_PKCS;     // Sign the given hash with RSA PKCS#1
                                }
                            }
                            break;
                        case CKK.CKK_ECDSA:
                            switch (hashAlgorithm)
                            {
                                case PdfHashAlgorithm.SHA256:
                                    ckm = CKM.CKM_ECDSA_SHA256;
                                    break;
                                case PdfHashAlgorithm.SHA384:
                                    ckm = CKM.CKM_ECDSA_SHA384;
                                    break;
                                case PdfHashAlgorithm.SHA512:
                                    ckm = CKM.CKM_ECDSA_SHA512;
                                    break;
                                default:
                                    // CKM_ECDSA does no hashing on the token; it signs the input
                                    // as an already computed digest.
                                    ckm = CKM.CKM_ECDSA;
                                    break;
                            }

                            if (ckm != CKM.CKM_ECDSA)
                            {
                                // when ckm is a combined mechanism, the given hash is signed directly
                                ckm = CKM.CKM_ECDSA;
                            }
                            break;

                        case CKK.CKK_DSA:
                            switch (hashAlgorithm)
                            {
                                case PdfHashAlgorithm.SHA256:
                                    ckm = CKM.CKM_DSA_SHA256;
                                    break;
                                case PdfHashAlgorithm.SHA384:
                                    ckm = CKM.CKM_DSA_SHA384;
                                    break;
                                case PdfHashAlgorithm.SHA512:
                                    ckm = CKM.CKM_DSA_SHA512;
                                    break;
                                default:
                                    ckm = CKM.CKM_DSA;
                                    break;
                            }

                            if (ckm != CKM.CKM_DSA)
                            {
                                // when ckm is a combined mechanism, the given hash is signed directly
                                ckm = CKM.CKM_DSA;
                            }
                            break;
                        default:
                            // A matching key of another type does not end the search. The next
                            // private key is tried, and if none fits the exception below is
                            // thrown.
                            continue;
                    }

                    // Specification of the signature scheme
                    var signingMechanism = session.Factories.MechanismFactory.Create(ckm);
                    byte[] input = hash;
                    if (ckm == CKM.CKM_RSA_PKCS)
                    {
                        // Raw PKCS#1 pads the input as given, so the hash goes in a DigestInfo
                        // that names its algorithm.
                        input = new Org.BouncyCastle.Asn1.X509.DigestInfo(new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(HashAlgorithmMapper.ToObjectIdentifier(hashAlgorithm), Org.BouncyCastle.Asn1.DerNull.Instance), hash).GetDerEncoded();
                    }
                    else if (ckm == CKM.CKM_RSA_PKCS_PSS)
                    {
                        // Raw PSS needs the hash and MGF1 of the digest; the salt is as long as
                        // the digest.
                        var (hashMechanism, mgf) = hashAlgorithm switch
                        {
                            PdfHashAlgorithm.SHA256 => (CKM.CKM_SHA256, CKG.CKG_MGF1_SHA256),
                            PdfHashAlgorithm.SHA384 => (CKM.CKM_SHA384, CKG.CKG_MGF1_SHA384),
                            PdfHashAlgorithm.SHA512 => (CKM.CKM_SHA512, CKG.CKG_MGF1_SHA512),
                            _ => (CKM.CKM_SHA_1, CKG.CKG_MGF1_SHA1)
                        };
                        signingMechanism = session.Factories.MechanismFactory.Create(ckm, session.Factories.MechanismParamsFactory.CreateCkRsaPkcsPssParams((ulong)hashMechanism, (ulong)mgf, (ulong)hash.Length));
                    }

                    // Sign the hash
                    byte[] signature = session.Sign(signingMechanism, objectHandle, input);

                    // (EC)DSA tokens return r || s, and CMS carries the two as a DER sequence.
                    if (keyType != CKK.CKK_RSA)
                    {
                        int half = signature.Length / 2;
                        signature = new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, signature, 0, half)),
                            new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, signature, half, half))).GetDerEncoded();
                    }

                    // return the signature
                    return signature;
                }
            }

            // Reached when no private key carries this CKA_ID, or when every key that does has a
            // type other than RSA, ECDSA or DSA.
            throw new System.InvalidOperationException("The corresponding key is not present.");
        }
    }
}
