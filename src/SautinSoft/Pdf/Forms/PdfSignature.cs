/*
 * Wraps a PDF signature dictionary. Its text entries and signing date are exposed as properties
 * that delete the entry when set to null, and the SubFilter name is mapped to a format enum. The
 * Contents bytes are parsed lazily into a PdfSignatureContent. Create builds a new dictionary with
 * zero-filled Contents and a four-entry ByteRange, while FromDictionary returns the wrapper for an
 * existing dictionary. ComputeHash and Validate both read the signed bytes through
 * OpenSignedDataStream, which pairs the ByteRange numbers into the ranges handed to XV.
 */
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SautinSoft.Pdf.Forms
{
	public sealed partial class PdfSignature : PdfObject
	{
		/// <summary>
		/// Backs every property here; the constructor registers this wrapper as the dictionary's
		/// owner.
		/// </summary>
		private readonly PdfDictionary dictionary;

		/// <summary>
		/// Filled by LoadContent; the Content getter loads it only while it is still null.
		/// </summary>
		private PdfSignatureContent contentCache;

		public string ContactInfo
		{
			get
			{
				// A missing entry, or one that is not a string, fails the `as` cast and gives
				// null.
				PdfString pdfString = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.ContactInfo, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
				if (pdfString == null)
				{
					return null;
				}
				return pdfString.ToString();
			}
			set
			{
				// Null deletes the key instead of storing an empty string, so the getter returns
				// null again afterwards.
				if (value == null)
				{
					this.GetDictionary().Remove(PdfName.ContactInfo);
					return;
				}
				this.GetDictionary()[PdfName.ContactInfo] = PdfString.Create(value);
			}
		}

		public PdfSignatureContent Content
		{
			get
			{
				if (this.contentCache == null)
				{
					this.LoadContent();
				}
				return this.contentCache;
			}
		}

		public int ContentsLength
		{
			get
			{
				// Length counts bytes, not hex digits, so it matches the value given to the
				// setter.
				return ((PdfString)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Contents, new PdfBasicObjectType[] { PdfBasicObjectType.String })).Length;
			}
			set
			{
				// Writes that many zero bytes in hexadecimal form; a value of 4 stores four zero
				// bytes, written as eight hex digits.
				this.GetDictionary()[PdfName.Contents] = PdfString.CreateFromBytes(Enumerable.Repeat<byte>(0, value).ToArray<byte>(), PdfStringForm.Hexadecimal);
			}
		}

		public DateTimeOffset? Date
		{
			get
			{
				// The signing time is kept under the M key.
				PdfString pdfString = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.M, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
				if (pdfString == null)
				{
					return null;
				}
				return pdfString.ToDateTimeOffset();
			}
			set
			{
				if (value == null)
				{
					this.GetDictionary().Remove(PdfName.M);
					return;
				}
				DateTimeOffset value2 = value.Value;
				this.GetDictionary()[PdfName.M] = PdfString.Create(value2);
			}
		}

		public PdfSignatureFormat Format
		{
			get
			{
				PdfName pdfName = (PdfName)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.SubFilter, new PdfBasicObjectType[] { PdfBasicObjectType.Name });
				// Each known SubFilter name maps to one format, and any other name falls through
				// to Unknown.
				if (pdfName.Equals(PdfName.ETSI_CAdES_DETACHED))
				{
					return PdfSignatureFormat.CAdES;
				}
				if (pdfName.Equals(PdfName.Adbe_pkcs7_detached))
				{
					return PdfSignatureFormat.PKCS7;
				}
				if (pdfName.Equals(PdfName.Adbe_pkcs7_sha1))
				{
					return PdfSignatureFormat.PKCS7_SHA1;
				}
				if (pdfName.Equals(PdfName.Adbe_x509_rsa_sha1))
				{
					return PdfSignatureFormat.PKCS1;
				}
				if (pdfName.Equals(PdfName.ETSI_RFC3161))
				{
					return PdfSignatureFormat.RFC3161;
				}
				return PdfSignatureFormat.Unknown;
			}
		}

		public string Location
		{
			get
			{
				PdfString pdfString = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Location, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
				if (pdfString == null)
				{
					return null;
				}
				return pdfString.ToString();
			}
			set
			{
				if (value == null)
				{
					this.GetDictionary().Remove(PdfName.Location);
					return;
				}
				this.GetDictionary()[PdfName.Location] = PdfString.Create(value);
			}
		}

		public IList<PdfSignatureLock> Locks
		{
			get
			{
				// Reads the Reference entry and returns null when it is absent or not an array.
				PdfArray pdfArray = DictionaryChain.GetEntryResolved(this.dictionary, PdfName.Reference, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
				if (pdfArray == null)
				{
					return null;
				}
				return PdfSignatureLockCollection.FromArray(pdfArray);
			}
		}

		public string Name
		{
			get
			{
				PdfString pdfString = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Name, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
				if (pdfString == null)
				{
					return null;
				}
				return pdfString.ToString();
			}
			set
			{
				if (value == null)
				{
					this.GetDictionary().Remove(PdfName.Name);
					return;
				}
				this.GetDictionary()[PdfName.Name] = PdfString.Create(value);
			}
		}

		public string Reason
		{
			get
			{
				PdfString pdfString = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Reason, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
				if (pdfString == null)
				{
					return null;
				}
				return pdfString.ToString();
			}
			set
			{
				if (value == null)
				{
					this.GetDictionary().Remove(PdfName.Reason);
					return;
				}
				this.GetDictionary()[PdfName.Reason] = PdfString.Create(value);
			}
		}

		private PdfSignature(PdfDictionary dictionary)
		{
			this.dictionary = dictionary;
			this.dictionary.SetOwner(this);
		}

		internal override PdfBasicCollection GetCollection()
		{
			return this.dictionary;
		}

		internal void LoadContent()
		{
			IX509Store store = null;
			// Only the PKCS1 format takes certificates from the Cert entry; for every other format
			// the store stays null.
			if (this.Format == PdfSignatureFormat.PKCS1)
			{
				PdfBasicObject pdfBasicObject = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Cert, new PdfBasicObjectType[] { PdfBasicObjectType.Array, PdfBasicObjectType.String });
				PdfString pdfString;
				// Cert may be an array, in which case only its first element is read, or a single
				// string.
				PdfArray pdfArray = pdfBasicObject as PdfArray;
				if (pdfArray != null)
				{
					pdfString = (PdfString)ObjectEnumerations.GetResolvedItem(pdfArray, 0, new PdfBasicObjectType[] { PdfBasicObjectType.String });
				}
				else
				{
					pdfString = (PdfString)pdfBasicObject;
				}
				ICollection certificates = new X509CertificateParser().ReadCertificates(pdfString.GetRawBytes());
				// Wraps the parsed certificates in a collection store so the signature content can
				// look them up.
				store = X509StoreFactory.Create(StringLookup.Z(-1718223238), new X509CollectionStoreParameters(certificates));
			}
			// The raw Contents bytes are handed over unchanged, together with the format and the
			// optional store.
			this.contentCache = new PdfSignatureContent(this.Format, ((PdfString)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Contents, new PdfBasicObjectType[] { PdfBasicObjectType.String })).GetRawBytes(), store);
		}

		internal Stream OpenSignedDataStream()
		{
			// With no source from hvi(), an empty stream with no ranges is returned, so hashing
			// digests zero bytes.
			if (this.GetCollection().GetDocument().hvi() == null)
			{
				return new XV(new MemoryStream(Array.Empty<byte>()), 0L, Array.Empty<long>());
			}
			List<long> list = new List<long>();
			PdfArray pdfArray = (PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.ByteRange, new PdfBasicObjectType[] { PdfBasicObjectType.Array });
			// Reads ByteRange as offset/length pairs; [0 100 300 50] yields {0, 100, 300, 50}, and
			// an odd trailing element is skipped.
			for (int i = 1; i < pdfArray.Count; i += 2)
			{
				list.Add((long)((PdfInteger)ObjectEnumerations.GetResolvedItem(pdfArray, i - 1, new PdfBasicObjectType[] { PdfBasicObjectType.Number })).Value);
				list.Add((long)((PdfInteger)ObjectEnumerations.GetResolvedItem(pdfArray, i, new PdfBasicObjectType[] { PdfBasicObjectType.Number })).Value);
			}
			// The ranges are applied over hvi().Z() with the length reported by gwl().
			return new XV(this.GetCollection().GetDocument().hvi().Z(), this.GetCollection().GetDocument().hvi().gwl(), list.ToArray());
		}

		public byte[] ComputeHash(PdfHashAlgorithm hashAlgorithm)
		{
			// A fresh stream is opened on each call, so repeated hashes read the current source
			// again.
			return HashAlgorithmMapper.GetDigestBytes(HashAlgorithmMapper.ComputeDigest(this.OpenSignedDataStream(), hashAlgorithm));
		}

		public PdfSignatureValidationResult Validate()
		{
			// The content receives CreateDigest as a callback, so it decides which hash algorithm
			// is requested.
			return new PdfSignatureValidationResult(this.Content.VerifySignature2(new Func<PdfHashAlgorithm, Org.BouncyCastle.Crypto.IDigest>(this.CreateDigest)));
		}

		internal static PdfSignature FromDictionary(PdfDictionary dictionary)
		{
			// The lambda runs only when GetOrCreate finds no existing wrapper for this dictionary.
			return PdfObjectExtensions.GetOrCreate<PdfSignature>((PdfBasicCollection)dictionary, () => new PdfSignature(dictionary));
		}

		internal static PdfSignature Create(PdfSignatureFormat format, int contentsLength)
		{
			PdfDictionary pdfDictionary = PdfDictionary.Create();
			pdfDictionary.GetDocument();
			pdfDictionary[PdfName.Filter] = PdfName.Adobe_PPKLite;
			// An Unknown format matches no case and leaves SubFilter unset; RFC3161 also marks the
			// dictionary as a DocTimeStamp.
			switch (format)
			{
			case PdfSignatureFormat.CAdES:
				pdfDictionary[PdfName.SubFilter] = PdfName.ETSI_CAdES_DETACHED;
				break;
			case PdfSignatureFormat.PKCS7:
				pdfDictionary[PdfName.SubFilter] = PdfName.Adbe_pkcs7_detached;
				break;
			case PdfSignatureFormat.PKCS7_SHA1:
				pdfDictionary[PdfName.SubFilter] = PdfName.Adbe_pkcs7_sha1;
				break;
			case PdfSignatureFormat.PKCS1:
				pdfDictionary[PdfName.SubFilter] = PdfName.Adbe_x509_rsa_sha1;
				break;
			case PdfSignatureFormat.RFC3161:
				pdfDictionary[PdfName.Type] = PdfName.DocTimeStamp;
				pdfDictionary[PdfName.SubFilter] = PdfName.ETSI_RFC3161;
				break;
			}
			// Reserves space in Contents as zero bytes, in the same form the ContentsLength setter
			// writes.
			pdfDictionary[PdfName.Contents] = PdfString.CreateFromBytes(Enumerable.Repeat<byte>(0, contentsLength).ToArray<byte>(), PdfStringForm.Hexadecimal);
			// Four entries, so the pair loop in OpenSignedDataStream reads two offset/length
			// pairs.
			pdfDictionary[PdfName.ByteRange] = PdfArray.Create<PdfNumber>(new PdfNumber[] { PdfNumber.Create(4294967295.0), PdfNumber.Create(4294967295.0), PdfNumber.Create(4294967295.0), PdfNumber.Create(4294967295.0) });
			return PdfSignature.FromDictionary(pdfDictionary);
		}

		private Org.BouncyCastle.Crypto.IDigest CreateDigest(PdfHashAlgorithm hashAlgorithm)
		{
			// Same digest as ComputeHash, but the digest object itself is returned for the
			// validation callback.
			return HashAlgorithmMapper.ComputeDigest(this.OpenSignedDataStream(), hashAlgorithm);
		}
	}
}
