/*
 * Maps between BouncyCastle digest object identifiers, the PdfHashAlgorithm enum and BouncyCastle
 * IDigest instances, and hashes streams or byte arrays. ComputeDigest builds a digest with
 * CreateDigest and feeds it data but does not finish it. GetDigestBytes must then be called to
 * finalize the digest and read the hash.
 */
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Security;
using SautinSoft.Pdf.Security;

internal static class HashAlgorithmMapper
{
	public static PdfHashAlgorithm ToHashAlgorithm(DerObjectIdentifier oid)
	{
		// The OID is turned into a BouncyCastle algorithm name, which is compared with six
		// looked-up names in turn; a name that matches none of them yields Unknown.
		string algorithmName = DigestUtilities.GetAlgorithmName(oid);
		if (algorithmName == StringLookup.Z(-1718239706))
		{
			return PdfHashAlgorithm.MD5;
		}
		if (algorithmName == StringLookup.Z(-1718461870))
		{
			return PdfHashAlgorithm.SHA1;
		}
		if (algorithmName == StringLookup.Z(-1718461858))
		{
			return PdfHashAlgorithm.RIPEMD160;
		}
		if (algorithmName == StringLookup.Z(-1718461842))
		{
			return PdfHashAlgorithm.SHA256;
		}
		if (algorithmName == StringLookup.Z(-1718461832))
		{
			return PdfHashAlgorithm.SHA384;
		}
		if (algorithmName == StringLookup.Z(-1718461942))
		{
			return PdfHashAlgorithm.SHA512;
		}
		return PdfHashAlgorithm.Unknown;
	}

	public static DerObjectIdentifier ToObjectIdentifier(PdfHashAlgorithm algorithm)
	{
		switch (algorithm)
		{
		case PdfHashAlgorithm.MD5:
			return PkcsObjectIdentifiers.MD5;
		case PdfHashAlgorithm.RIPEMD160:
			return TeleTrusTObjectIdentifiers.RipeMD160;
		case PdfHashAlgorithm.SHA256:
			return NistObjectIdentifiers.IdSha256;
		case PdfHashAlgorithm.SHA384:
			return NistObjectIdentifiers.IdSha384;
		case PdfHashAlgorithm.SHA512:
			return NistObjectIdentifiers.IdSha512;
		// SHA1 and any other value, Unknown included, land here, so an Unknown from
		// ToHashAlgorithm comes back as the SHA-1 identifier; CreateDigest falls back to SHA-1 the
		// same way.
		default:
			return OiwObjectIdentifiers.IdSha1;
		}
	}

	public static IDigest CreateDigest(PdfHashAlgorithm algorithm)
	{
		switch (algorithm)
		{
		case PdfHashAlgorithm.RIPEMD160:
			return new RipeMD160Digest();
		case PdfHashAlgorithm.SHA256:
			return new Sha256Digest();
		case PdfHashAlgorithm.SHA384:
			return new Sha384Digest();
		case PdfHashAlgorithm.SHA512:
			return new Sha512Digest();
		case PdfHashAlgorithm.MD5:
			return new MD5Digest();
		default:
			return new Sha1Digest();
		}
	}

	public static IDigest ComputeDigest(Stream stream, PdfHashAlgorithm algorithm)
	{
		IDigest digest = HashAlgorithmMapper.CreateDigest(algorithm);
		// Reads from the stream's current position in 8192-byte chunks until Read returns 0,
		// hashing only the bytes each read returned. A 20000-byte stream is fed as 8192, 8192 and
		// 3616 bytes. The stream is neither rewound nor closed.
		byte[] array = new byte[8192];
		int num;
		while ((num = stream.Read(array, 0, array.Length)) > 0)
		{
			digest.BlockUpdate(array, 0, num);
		}
		return digest;
	}

	public static IDigest ComputeDigest(byte[] data, PdfHashAlgorithm algorithm)
	{
		IDigest digest = HashAlgorithmMapper.CreateDigest(algorithm);
		digest.BlockUpdate(data, 0, data.Length);
		return digest;
	}

	public static byte[] GetDigestBytes(IDigest digest)
	{
		// The buffer is sized by the algorithm, for example 32 bytes for SHA-256, and DoFinal
		// writes the hash into it and resets the digest.
		byte[] array = new byte[digest.GetDigestSize()];
		digest.DoFinal(array, 0);
		return array;
	}
}
