/*
 * Models a PDF signature field: its value is the signature dictionary under V, its lock settings
 * live in a Lock dictionary, and its look is a PdfSignatureAppearance. The SetLockedFields
 * overloads funnel into two methods that replace Lock with a new indirect dictionary and fill it.
 * Every Sign and Timestamp overload builds a PdfSigner and ends in Sign(PdfSigner). On an unsigned
 * field that method fills the signature dictionary, optional DocMDP and FieldMDP locks and the
 * appearance, then installs a PdfSignatureWriter as the document's save target; on a field that
 * already has a value it runs the writer at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf.Forms
{
	public sealed partial class PdfSignatureField : PdfField
	{
		private PdfAppearance appearanceField { get => appearance2; set => appearance2 = value; }

		private PdfDictionary fieldDictionary => cnx;

		public PdfSignatureAppearance Appearance => (PdfSignatureAppearance)appearanceField;

		public PdfSignature Value
		{
			get
			{
				return (PdfSignature)ReadValue();
			}
			set
			{
				WriteValue(value);
			}
		}

		public override PdfFieldType FieldType => PdfFieldType.Signature;

		public PdfSignatureLockedFieldCollection LockedFields
		{
			get
			{
				// Returns null when no Lock entry resolves to a dictionary; otherwise wraps the
				// resolved dictionary.
				if (!(DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Lock, true, PdfBasicObjectType.Dictionary) is PdfDictionary dictionary))
				{
					return null;
				}
				return PdfSignatureLockedFieldCollection.FromDictionary(dictionary);
			}
			set
			{
				// Only null is accepted, and it removes the Lock entry; a new lock set has to be
				// made through SetLockedFields.
				if (value != null)
				{
					throw new System.InvalidOperationException(StringLookup.GetString(-1718223706));
				}
				this.GetDictionary().Remove(PdfName.Lock);
			}
		}

		public bool Required
		{
			get
			{
				// Uses field flag value 2, which the PDF standard defines as the Required flag.
				return this.HasFlag(2);
			}
			set
			{
				this.SetFlag(value, 2);
			}
		}

		public PdfSignatureLockedFieldCollection SetLockedFields()
		{
			// Replaces any existing Lock entry with a new indirect dictionary and sets All on it.
			PdfDictionary dictionary = PdfDictionary.Create();
			this.GetDictionary()[PdfName.Lock]=dictionary.MakeIndirect(true);
			PdfSignatureLockedFieldCollection pdfSignatureLockedFieldCollection = PdfSignatureLockedFieldCollection.FromDictionary(dictionary);
			pdfSignatureLockedFieldCollection.All = true;
			return pdfSignatureLockedFieldCollection;
		}

		public PdfSignatureLockedFieldCollection SetLockedFields(params PdfField[] fields)
		{
			return SetLockedFields(excluded: false, (IEnumerable<PdfField>)fields);
		}

		public PdfSignatureLockedFieldCollection SetLockedFields(bool excluded, params PdfField[] fields)
		{
			return SetLockedFields(excluded, (IEnumerable<PdfField>)fields);
		}

		public PdfSignatureLockedFieldCollection SetLockedFields(bool excluded, IEnumerable<PdfField> fields)
		{
			// An empty sequence is rejected the same as null, so this overload writes no Lock
			// dictionary for an empty list.
			if (fields == null || !fields.Any())
			{
				throw new ArgumentNullException(StringLookup.GetString(-1718224013));
			}
			PdfDictionary dictionary = PdfDictionary.Create();
			this.GetDictionary()[PdfName.Lock]=dictionary.MakeIndirect(true);
			PdfSignatureLockedFieldCollection pdfSignatureLockedFieldCollection = PdfSignatureLockedFieldCollection.FromDictionary(dictionary);
			// By this point the old Lock entry is already replaced; Excluded is set before any
			// field is added.
			pdfSignatureLockedFieldCollection.Excluded = excluded;
			foreach (PdfField field in fields)
			{
				pdfSignatureLockedFieldCollection.Add(field);
			}
			return pdfSignatureLockedFieldCollection;
		}

		public PdfSignatureLockedFieldCollection SetLockedFields(bool excluded, IEnumerable<string> fieldNames)
		{
			if (fieldNames == null || !fieldNames.Any())
			{
				throw new ArgumentNullException(StringLookup.GetString(-1718224008));
			}
			// Same steps as the PdfField overload, except that fields are added by name.
			PdfDictionary dictionary = PdfDictionary.Create();
			this.GetDictionary()[PdfName.Lock]=dictionary.MakeIndirect(true);
			PdfSignatureLockedFieldCollection pdfSignatureLockedFieldCollection = PdfSignatureLockedFieldCollection.FromDictionary(dictionary);
			pdfSignatureLockedFieldCollection.Excluded = excluded;
			foreach (string fieldName in fieldNames)
			{
				pdfSignatureLockedFieldCollection.Add(fieldName);
			}
			return pdfSignatureLockedFieldCollection;
		}

		public PdfSignatureLockedFieldCollection SetLockedFields(bool excluded, params string[] fieldNames)
		{
			return SetLockedFields(excluded, (IEnumerable<string>)fieldNames);
		}

		public PdfSignatureLockedFieldCollection SetLockedFields(IEnumerable<PdfField> fields)
		{
			return SetLockedFields(excluded: false, fields);
		}

		public PdfSignatureLockedFieldCollection SetLockedFields(IEnumerable<string> fieldNames)
		{
			return SetLockedFields(excluded: false, fieldNames);
		}

		public PdfSignatureLockedFieldCollection SetLockedFields(params string[] fieldNames)
		{
			return SetLockedFields(excluded: false, (IEnumerable<string>)fieldNames);
		}

		public PdfSignature Sign(Func<Stream, byte[]> signer, PdfSignatureFormat signatureFormat, int estimatedSignatureContentsLength)
		{
			if (signer == null)
			{
				throw new ArgumentNullException(StringLookup.GetString(-1718224123));
			}
			// The delegate is wrapped in a PdfSigner together with the format and the estimated
			// length of the signature contents.
			return Sign(new PdfSigner((Stream stream) => signer(stream), signatureFormat, estimatedSignatureContentsLength));
		}

		public PdfSignature Sign(PdfSigner signer)
		{
			if (signer == null)
			{
				throw new ArgumentNullException(StringLookup.GetString(-1718224110));
			}
			PdfDocument document = GetCollection().GetDocument();
			// Refuses to run while the document already has a save target, such as the
			// PdfSignatureWriter set further down by an earlier call.
			if (document.GetSaveTarget() != null)
			{
				throw new System.InvalidOperationException(StringLookup.GetString(-1718224097));
			}
			if (!document.Form.Fields.Contains(this))
			{
				throw new System.InvalidOperationException(StringLookup.GetString(-1718223904));
			}
			// No value yet: the signature dictionary is prepared here and the writer is deferred
			// to the save target.
			if (Value == null)
			{
				// A signature with AuthorPermission set is refused when any other signature field
				// exists in the form.
				if (signer.AuthorPermission.HasValue && document.Form.Fields.Any(IsOtherSignatureField))
				{
					throw new System.InvalidOperationException(StringLookup.GetString(-1718223946));
				}
				PdfSignature pdfSignature = PdfSignature.Create(signer.SignatureFormat, signer.EstimatedSignatureContentsLength);
				fieldDictionary[PdfName.V]=pdfSignature.GetCollection().MakeIndirect(true);
				// Value 3 sets both SignaturesExist and AppendOnly in the form's SigFlags;
				// WriteValue resets it to 0.
				document.Form.SetSignatureFlags(3);
				// The App dictionary gets Name and REx only when they are non-empty, and
				// Prop_Build is written only if at least one of them was.
				PdfDictionary pdfDictionary = PdfDictionary.Create();
				if (!string.IsNullOrEmpty(signer.ApplicationName))
				{
					pdfDictionary[PdfName.Name] = PdfName.Create(signer.ApplicationName);
				}
				if (!string.IsNullOrEmpty(signer.ApplicationVersion))
				{
					pdfDictionary[PdfName.REx] = PdfString.Create(signer.ApplicationVersion);
				}
				if (pdfDictionary.Count > 0)
				{
					pdfSignature.GetDictionary()[PdfName.Prop_Build] = PdfDictionary.Create(new PdfDictionaryEntry(PdfName.App, pdfDictionary));
				}
				pdfSignature.ContactInfo = signer.ContactInfo;
				pdfSignature.Date = signer.Date;
				pdfSignature.Location = signer.Location;
				pdfSignature.Name = signer.Name;
				pdfSignature.Reason = signer.Reason;
				if (signer.AuthorPermission.HasValue)
				{
					// DocMDP lock: a fresh Reference array receives a transform dictionary whose
					// parameters carry P from the author permission, mapping None to 1, FillForm
					// to 2 and CommentAndFillForm to 3; any other permission value leaves P unset.
					pdfSignature.GetDictionary()[PdfName.Reference] = PdfArray.Create();
					PdfDictionary pdfDictionary2 = PdfDictionary.Create();
					pdfDictionary2[PdfName.TransformMethod] = PdfName.DocMDP;
					PdfDictionary pdfDictionary3 = PdfDictionary.Create();
					pdfDictionary2[PdfName.TransformParams] = pdfDictionary3;
					pdfDictionary3[PdfName.V] = PdfName.Create(StringLookup.GetString(-1718224237));
					switch (signer.AuthorPermission.Value)
					{
					case PdfUserAccessPermissions.None:
						pdfDictionary3[PdfName.P] = PdfInteger.Create(1);
						break;
					case PdfUserAccessPermissions.FillForm:
						pdfDictionary3[PdfName.P] = PdfInteger.Create(2);
						break;
					case PdfUserAccessPermissions.CommentAndFillForm:
						pdfDictionary3[PdfName.P] = PdfInteger.Create(3);
						break;
					}
					// DigestMethod is SHA1 only when the signer's hash algorithm is SHA1; every
					// other algorithm is written as MD5.
					pdfDictionary2[PdfName.DigestMethod] = ((signer.HashAlgorithm == PdfHashAlgorithm.SHA1) ? PdfName.SHA1 : PdfName.MD5);
					pdfSignature.Locks.Add(PdfSignatureLock.FromDictionary(pdfDictionary2));
					// The catalog's Perms dictionary is created if absent or emptied if present,
					// then its DocMDP entry points to this signature, so it ends with that single
					// entry.
					if (!(DictionaryChain.GetEntryResolved(document.GetCatalog(), PdfName.Perms, true, PdfBasicObjectType.Dictionary) is PdfDictionary dictionary))
					{
						dictionary = PdfDictionary.Create();
						document.GetCatalog()[PdfName.Perms] = dictionary;
					}
					else
					{
						dictionary.Clear();
					}
					dictionary[PdfName.DocMDP] = pdfSignature.GetDictionary().MakeIndirect(true);
				}
				// FieldMDP lock: the field's Lock dictionary is cloned into the indirect
				// TransformParams, and Data refers to the document catalog.
				if (LockedFields != null)
				{
					// Reference is created here only when Locks is still null, so when the DocMDP
					// branch ran, both locks go into the same array.
					if (pdfSignature.Locks == null)
					{
						pdfSignature.GetDictionary()[PdfName.Reference] = PdfArray.Create();
					}
					PdfDictionary pdfDictionary4 = PdfDictionary.Create();
					pdfDictionary4[PdfName.TransformMethod] = PdfName.FieldMDP;
					PdfDictionary pdfDictionary5 = LockedFields.GetDictionary().Clone(true);
					pdfDictionary5[PdfName.V] = PdfName.Create(StringLookup.GetString(-1718224237));
					pdfDictionary4[PdfName.TransformParams] = pdfDictionary5.MakeIndirect(true);
					pdfDictionary4[PdfName.Data] = document.GetCatalog().Indirect;
					pdfDictionary4[PdfName.DigestMethod] = ((signer.HashAlgorithm == PdfHashAlgorithm.SHA1) ? PdfName.SHA1 : PdfName.MD5);
					pdfSignature.Locks.Add(PdfSignatureLock.FromDictionary(pdfDictionary4));
				}
				if (pdfSignature.Locks != null)
				{
					((PdfCollection)pdfSignature.Locks).GetCollection().MakeIndirect(true);
				}
				// The appearance is refreshed from the signer, and the PdfSignatureWriter is
				// stored as the document's save target instead of being run here.
				Appearance.Update(signer);
				document.SetSaveTarget(new PdfSignatureWriter(signer, this, false));
				return pdfSignature;
			}
			// The field already has a value: a writer created with the flag set to true signs the
			// document core immediately, and the field's current value is returned.
			PdfSignatureWriter writer = new PdfSignatureWriter(signer, this, true);
			writer.Sign(document.GetDocumentCore());
			return Value;
		}

		public PdfSignature Sign(object digitalIdSource)
		{
			return Sign(new PdfSigner(digitalIdSource));
		}

		public PdfSignature Sign(string digitalIdFileName, string digitalIdPassword)
		{
			return Sign(new PdfSigner(digitalIdFileName, digitalIdPassword));
		}

		public PdfSignature Timestamp(PdfTimestamper timestamper)
		{
			if (timestamper == null)
			{
				throw new ArgumentNullException(StringLookup.GetString(-1718224231));
			}
			// Timestamping reuses Sign with an RFC3161 signer whose callback returns the timestamp
			// token for the stream and whose reserved length comes from the timestamper's
			// estimate.
			return Sign(new PdfSigner((Stream stream) => timestamper.GetTimestampToken(stream), PdfSignatureFormat.RFC3161, timestamper.EstimateSignatureSize()));
		}

		private protected override object ReadValue()
		{
			// Only a V entry that resolves to a dictionary counts as a value; anything else reads
			// as null.
			if (!(DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.V, true, PdfBasicObjectType.Dictionary) is PdfDictionary pdfDictionary))
			{
				return null;
			}
			return PdfSignature.FromDictionary(pdfDictionary);
		}

		private protected override void WriteValue(object value)
		{
			// A signature can only be cleared through this setter; clearing removes V, resets
			// SigFlags to 0 and refreshes the appearance.
			if (value != null)
			{
				throw new System.InvalidOperationException(StringLookup.GetString(-1718224218));
			}
			fieldDictionary.Remove(PdfName.V);
			fieldDictionary.GetDocument().Form.SetSignatureFlags(0);
			appearanceField.Refresh();
		}

		internal override PdfAnnotation CloneFor(PdfDocument document)
		{
			// The appearance finishes initialization first, then a fresh widget dictionary is
			// bound to the target document and filled by CopyFrom.
			appearanceField.EndInit();
			PdfSignatureField pdfSignatureField = GetParentDictionary();
			pdfSignatureField.GetDictionary().Indirect.SetDocument(document);
			pdfSignatureField.CopyFrom(this);
			return pdfSignatureField;
		}

		internal override void OnPrepare()
		{
			Appearance.Update(null);
		}

		private PdfSignatureField(PdfDictionary dictionary)
			: base(dictionary)
		{
			appearanceField = new PdfSignatureAppearance(this);
		}

		internal static PdfSignatureField FromDictionary(PdfDictionary dictionary)
		{
			return dictionary.GetOrCreate(() => new PdfSignatureField(dictionary));
		}

		internal static PdfSignatureField GetParentDictionary()
		{
			// Builds a new indirect widget dictionary with field type Sig and a random GUID as NM,
			// so each call yields a distinct annotation name.
			PdfDictionary pdfDictionary = PdfDictionary.Create();
			pdfDictionary.MakeIndirect(true);
			pdfDictionary[PdfName.Subtype] = PdfName.Widget;
			pdfDictionary[PdfName.FT] = PdfName.Sig;
			pdfDictionary[PdfName.NM] = PdfString.Create(Guid.NewGuid().ToString());
			return FromDictionary(pdfDictionary);
		}

		private bool IsOtherSignatureField(PdfField field)
		{
			// Compares references, so this field itself never counts as another signature field.
			return field is PdfSignatureField && !((object)this == (object)field);
		}
	}
}
