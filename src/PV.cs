using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Security;

/// <summary>
/// The CMS signature factory of a <see cref="PdfSigner"/>: the digital ID signs the digest of the
/// bytes that CMS writes to the calculator, with the signer's hash algorithm and RSA padding. With
/// signed attributes those bytes are the attributes and are hashed first; without them, in the
/// detached formats, they are the document digest already and are signed as they are.
/// </summary>
internal sealed class PV : ISignatureFactory
{
	private readonly PdfDigitalId id;

	private readonly PdfSigner signer;

	private readonly bool hashContent;

	private readonly AlgorithmIdentifier algorithm;

	internal PV(PdfDigitalId id, PdfSigner signer, bool signedAttributes)
	{
		this.id = id;
		this.signer = signer;
		#pragma warning disable 618
		this.hashContent = signedAttributes || signer.SignatureFormat == PdfSignatureFormat.PKCS7_SHA1;
		#pragma warning restore 618
		this.algorithm = GetAlgorithm(id.Certificate.GetBouncyCertificate().GetPublicKey(), signer.HashAlgorithm, signer.RSASignaturePadding);
	}

	public object AlgorithmDetails => this.algorithm;

	public IStreamCalculator CreateCalculator() => new Calculator(this);

	/// <summary>
	/// The signature algorithm identifier for the key type: RSA (PKCS #1 v1.5 or PSS), ECDSA or
	/// DSA, combined with the hash algorithm.
	/// </summary>
	private static AlgorithmIdentifier GetAlgorithm(AsymmetricKeyParameter key, PdfHashAlgorithm hash, PdfRSASignaturePadding padding)
	{
		if (key is ECPublicKeyParameters)
		{
			switch (hash)
			{
				case PdfHashAlgorithm.SHA256: return new AlgorithmIdentifier(X9ObjectIdentifiers.ECDsaWithSha256);
				case PdfHashAlgorithm.SHA384: return new AlgorithmIdentifier(X9ObjectIdentifiers.ECDsaWithSha384);
				case PdfHashAlgorithm.SHA512: return new AlgorithmIdentifier(X9ObjectIdentifiers.ECDsaWithSha512);
				default: return new AlgorithmIdentifier(X9ObjectIdentifiers.ECDsaWithSha1);
			}
		}
		if (key is DsaPublicKeyParameters)
		{
			switch (hash)
			{
				case PdfHashAlgorithm.SHA256: return new AlgorithmIdentifier(NistObjectIdentifiers.DsaWithSha256);
				case PdfHashAlgorithm.SHA384: return new AlgorithmIdentifier(NistObjectIdentifiers.DsaWithSha384);
				case PdfHashAlgorithm.SHA512: return new AlgorithmIdentifier(NistObjectIdentifiers.DsaWithSha512);
				default: return new AlgorithmIdentifier(X9ObjectIdentifiers.IdDsaWithSha1);
			}
		}
		if (PdfRSASignaturePadding.Pss.Equals(padding))
		{
			AlgorithmIdentifier hashId = new AlgorithmIdentifier(HashAlgorithmMapper.ToObjectIdentifier(hash), DerNull.Instance);
			return new AlgorithmIdentifier(PkcsObjectIdentifiers.IdRsassaPss, new RsassaPssParameters(
				hashId,
				new AlgorithmIdentifier(PkcsObjectIdentifiers.IdMgf1, hashId),
				new DerInteger(HashAlgorithmMapper.CreateDigest(hash).GetDigestSize()),
				new DerInteger(1)));
		}
		switch (hash)
		{
			case PdfHashAlgorithm.MD5: return new AlgorithmIdentifier(PkcsObjectIdentifiers.MD5WithRsaEncryption, DerNull.Instance);
			case PdfHashAlgorithm.RIPEMD160: return new AlgorithmIdentifier(TeleTrusTObjectIdentifiers.RsaSignatureWithRipeMD160, DerNull.Instance);
			case PdfHashAlgorithm.SHA256: return new AlgorithmIdentifier(PkcsObjectIdentifiers.Sha256WithRsaEncryption, DerNull.Instance);
			case PdfHashAlgorithm.SHA384: return new AlgorithmIdentifier(PkcsObjectIdentifiers.Sha384WithRsaEncryption, DerNull.Instance);
			case PdfHashAlgorithm.SHA512: return new AlgorithmIdentifier(PkcsObjectIdentifiers.Sha512WithRsaEncryption, DerNull.Instance);
			default: return new AlgorithmIdentifier(PkcsObjectIdentifiers.Sha1WithRsaEncryption, DerNull.Instance);
		}
	}

	/// <summary>
	/// Collects the bytes to sign; the result signs them when it is taken.
	/// </summary>
	private sealed class Calculator : IStreamCalculator, IBlockResult
	{
		private readonly PV owner;

		private readonly MemoryStream data = new MemoryStream();

		internal Calculator(PV owner)
		{
			this.owner = owner;
		}

		public Stream Stream => this.data;

		public object GetResult() => this;

		public byte[] Collect()
		{
			byte[] bytes = this.data.ToArray();
			byte[] hash = this.owner.hashContent
				? HashAlgorithmMapper.GetDigestBytes(HashAlgorithmMapper.ComputeDigest(bytes, this.owner.signer.HashAlgorithm))
				: bytes;
			return this.owner.id.SignWithSigner(hash, this.owner.signer);
		}

		public int Collect(byte[] destination, int offset)
		{
			byte[] result = this.Collect();
			System.Array.Copy(result, 0, destination, offset, result.Length);
			return result.Length;
		}
	}
}
