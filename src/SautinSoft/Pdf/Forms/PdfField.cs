/*
 * Maps a PDF form field, held as a widget annotation dictionary, onto typed properties whose
 * values are mostly resolved up the chain of parent field dictionaries, so inheritable entries
 * such as DV, V, Ff, FT and DA come from the nearest dictionary holding them. Writes go to the
 * dictionary that already holds an entry, or else to the parent or the field itself. Setting Name
 * runs TrySetName, which reshapes the document's field tree: EnsureFieldEntries copies inherited
 * entries down and detaches the field, then MoveInheritedEntries pushes them onto the new parent
 * and attaches it. FromDictionary picks the concrete field class from FT and Ff bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
	public abstract partial class PdfField : PdfAnnotation
	{
		/// <summary>
		/// Created once per field in the constructor and returned by Actions, so every read of
		/// Actions gives the same collection bound to this field.
		/// </summary>
		private readonly PdfFieldActionCollection cwf;

		/// <summary>
		/// Gets the type of the field.
		/// </summary>
		public abstract PdfFieldType FieldType { get; }

		/// <summary>
		/// The field's own (widget) dictionary.
		/// </summary>
		private protected PdfDictionary cnx => container;

		private protected PdfField(PdfDictionary dictionary) : base(dictionary)
		{
			cwf = new PdfFieldActionCollection(this);
		}
		public PdfFieldActionCollection Actions
		{
			get
			{
				return cwf;
			}
		}
		/// <summary>
		/// Sealed to Widget because every field here is modelled as a widget annotation, whatever
		/// its FieldType.
		/// </summary>
		public sealed override PdfAnnotationType AnnotationType
		{
			get
			{
				return PdfAnnotationType.Widget;
			}
		}
		public PdfFieldAppearance Appearance
		{
			get
			{
				return (PdfFieldAppearance)(object)appearance2;
			}
		}
		/// <summary>
		/// Walks from the field's own dictionary up through its parents and returns the first
		/// resolved DV; OfType drops the nulls from dictionaries lacking DV, so the result is null
		/// when no dictionary in the chain has one.
		/// </summary>
		private protected virtual object ReadDefaultValue()
		{
			return DictionaryChain.EnumerateParents(cnx, true).Select((PdfDictionary parent) => DictionaryChain.GetEntryResolved(parent, PdfName.DV, true, new PdfBasicObjectType[0])).OfType<PdfBasicObject>().FirstOrDefault();
		}
		private protected virtual void WriteDefaultValue(object value)
		{
			// Targets the nearest dictionary in the chain that already has DV, so an inherited
			// default is changed where it lives rather than shadowed on the widget.
			PdfDictionary pdfDictionary = (from parent in DictionaryChain.EnumerateParents(cnx, true)
			where parent.ContainsKey(PdfName.DV)
			select parent).FirstOrDefault();
			// Both a C# null and PdfBasicObject.Null clear the entry; when no dictionary holds DV
			// this does nothing.
			if (value == null || value == (object)PdfBasicObject.Null)
			{
				pdfDictionary?.Remove(PdfName.DV);
				return;
			}
			// With no existing DV, a new one goes on the parent when there is one, so sibling
			// widgets sharing that parent see it, otherwise on the field itself.
			if (pdfDictionary == null)
			{
				pdfDictionary = (GetParentDictionary() ?? cnx);
			}
			// Any value that is not a PdfBasicObject fails here with an InvalidCastException.
			pdfDictionary[PdfName.DV] = (PdfBasicObject)value;
		}
		public object DefaultValue
		{
			get
			{
				return ReadDefaultValue();
			}
			set
			{
				WriteDefaultValue(value);
			}
		}
		/// <summary>
		/// Hidden and Print go through the base class flag methods, while ReadOnly uses this
		/// class's Ff-based HasFlag and SetFlag.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return base.HasFlag(2);
			}
			set
			{
				base.SetFlag(value, 2);
			}
		}
		public string Name
		{
			get
			{
				bool flag = false;
				StringBuilder stringBuilder = new StringBuilder();
				bool flag2 = true;
				// Dictionaries are visited from the field upward, and each T is inserted at the
				// front, so the root's part ends up first. Example: widget T "c", parent T "b",
				// root T "a" gives "c", then "b.c", then "a.b.c". A widget without T adds no part
				// and no dot, so with parents "b" and "a" the result is "a.b".
				foreach (PdfDictionary item in DictionaryChain.EnumerateParents(cnx, true))
				{
					PdfString pdfString = (PdfString)(object)DictionaryChain.GetEntryResolved(item, PdfName.T, true, new PdfBasicObjectType[]
					{
						PdfBasicObjectType.String
					});
					// The dot goes before the text already built; after the first dictionary a dot
					// is always added, but after the first only when it had a T.
					if (flag)
					{
						stringBuilder.Insert(0, '.');
					}
					if (flag2)
					{
						flag = (pdfString != null);
						flag2 = false;
					}
					else
					{
						flag = true;
					}
					if (pdfString != null)
					{
						stringBuilder.Insert(0, pdfString.ToString());
					}
				}
				return stringBuilder.ToString();
			}
			set
			{
				// Null is treated as empty, which TrySetName handles by moving the field to the
				// root.
				if (value == null)
				{
					value = string.Empty;
				}
				// TrySetName returns 0 on success, 1 when another field of a different FieldType
				// already has this exact name, and 2 when the name clashes by prefix with another
				// field's name; 1 and 2 become exceptions.
				int num = TrySetName(value);
				if (num != 1)
				{
					if (num != 2)
					{
						return;
					}
					throw new InvalidOperationException(StringLookup.Z(-1718238763));
				}
				else
				{
					throw new InvalidOperationException(StringLookup.Z(-1718238920));
				}
			}
		}
		public bool Print
		{
			get
			{
				return base.HasFlag(4);
			}
			set
			{
				base.SetFlag(value, 4);
			}
		}
		public bool ReadOnly
		{
			get
			{
				return HasFlag(1);
			}
			set
			{
				SetFlag(value, 1);
			}
		}
		/// <summary>
		/// Unlike Name and Value, TU is read only from the field's own dictionary and is not
		/// inherited from parents; assigning null removes it.
		/// </summary>
		public string Tooltip
		{
			get
			{
				PdfString pdfString = DictionaryChain.GetEntryResolved(cnx, PdfName.TU, true, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.String
				}) as PdfString;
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
					cnx.Remove(PdfName.TU);
					return;
				}
				cnx[PdfName.TU] = PdfString.Create(value);
			}
		}
		/// <summary>
		/// Same nearest-in-chain lookup as ReadDefaultValue, applied to V.
		/// </summary>
		private protected virtual object ReadValue()
		{
			return DictionaryChain.EnumerateParents(cnx, true).Select((PdfDictionary parent) => DictionaryChain.GetEntryResolved(parent, PdfName.V, true, new PdfBasicObjectType[0])).OfType<PdfBasicObject>().FirstOrDefault();
		}
		/// <summary>
		/// Here any assignment throws; Value can only be written where a derived type overrides
		/// this.
		/// </summary>
		private protected virtual void WriteValue(object value)
		{
			throw new InvalidOperationException();
		}
		public object Value
		{
			get
			{
				return ReadValue();
			}
			set
			{
				WriteValue(value);
			}
		}
		public override string ToString()
		{
			return string.Format(StringLookup.Z(-1718232418), Name, Value);
		}
		/// <summary>
		/// Returns the first dictionary above the field's own, or null for a root-level field.
		/// </summary>
		internal PdfDictionary GetParentDictionary()
		{
			PdfDictionary pdfDictionary = DictionaryChain.EnumerateParents(cnx, false).FirstOrDefault();
			if (pdfDictionary == null)
			{
				return null;
			}
			return pdfDictionary;
		}
		/// <summary>
		/// Takes the first numeric Ff in the chain; if that number is not a PdfInteger the result
		/// is false, as it is when no Ff exists.
		/// </summary>
		private protected bool HasFlag(int flag)
		{
			PdfInteger pdfInteger = (from parent in DictionaryChain.EnumerateParents(cnx, true)
			select DictionaryChain.GetEntryResolved(parent, PdfName.Ff, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Number
			})).OfType<PdfNumber>().FirstOrDefault() as PdfInteger;
			return pdfInteger != null && (pdfInteger.Value & flag) != 0;
		}
		private protected void SetFlag(bool value, int flag)
		{
			// Finds the nearest dictionary whose Ff resolves to an integer, so the flag is changed
			// in the dictionary that actually supplies it.
			var anon = (from parent in DictionaryChain.EnumerateParents(cnx, true)
			select new
			{
				dictionary = parent,
				numbered = DictionaryChain.GetEntryResolved(parent, PdfName.Ff, true, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.Number
				}) as PdfInteger
			}).Where(entry => entry.numbered != null).FirstOrDefault();
			if (anon != null)
			{
				// Only the requested bit changes. Example: Ff 5 with flag 1 cleared gives 4; Ff 4
				// with flag 2 set gives 6.
				anon.dictionary[PdfName.Ff] = PdfInteger.Create(value ? (anon.numbered.Value | flag) : (anon.numbered.Value & ~flag));
				return;
			}
			// Clearing a flag when no Ff exists needs no write; setting one creates Ff holding
			// just that bit on the parent or, failing that, the field.
			if (value)
			{
				(GetParentDictionary() ?? cnx)[PdfName.Ff] = PdfInteger.Create(flag);
			}
		}
		/// <summary>
		/// Copies FT, Ff and DA from the nearest ancestor onto the field when it lacks them,
		/// skipping an Ff of 0, so the field keeps its effective values once detached.
		/// </summary>
		internal virtual void EnsureFieldEntries()
		{
			if (!cnx.ContainsKey(PdfName.FT))
			{
				PdfName pdfName = (from parent in DictionaryChain.EnumerateParents(cnx, false)
				select DictionaryChain.GetEntryResolved(parent, PdfName.FT, true, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.Name
				})).OfType<PdfName>().FirstOrDefault();
				if (pdfName != null)
				{
					cnx[PdfName.FT] = pdfName;
				}
			}
			if (!cnx.ContainsKey(PdfName.Ff))
			{
				PdfInteger pdfInteger = (from parent in DictionaryChain.EnumerateParents(cnx, false)
				select DictionaryChain.GetEntryResolved(parent, PdfName.Ff, true, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.Number
				})).OfType<PdfInteger>().FirstOrDefault();
				if (pdfInteger != null && pdfInteger.Value != 0)
				{
					cnx[PdfName.Ff] = pdfInteger;
				}
			}
			if (!cnx.ContainsKey(PdfName.DA))
			{
				PdfString pdfString = (from parent in DictionaryChain.EnumerateParents(cnx, false)
				select DictionaryChain.GetEntryResolved(parent, PdfName.DA, true, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.String
				})).OfType<PdfString>().FirstOrDefault();
				if (pdfString != null)
				{
					cnx[PdfName.DA] = pdfString;
				}
			}
			// Detaching comes last, after the inherited values were read through the still-present
			// parent chain.
			cnx.GetDocument().Form.Fields.RemoveFromParents(cnx);
		}
		/// <summary>
		/// Moves FT, Ff and DA off the field and onto parent, but writes each only when parent and
		/// its ancestors have none, so an existing value up the chain wins and the field's own is
		/// dropped.
		/// </summary>
		private protected virtual void MoveInheritedEntries(PdfDictionary parent)
		{
			PdfBasicObject pdfBasicObject;
			if (cnx.TryGetValue(PdfName.FT, out pdfBasicObject))
			{
				cnx.Remove(PdfName.FT);
				if (!DictionaryChain.EnumerateParents(parent, true).Any((PdfDictionary d) => d.ContainsKey(PdfName.FT)))
				{
					parent[PdfName.FT] = pdfBasicObject;
				}
			}
			PdfBasicObject pdfBasicObject2;
			if (cnx.TryGetValue(PdfName.Ff, out pdfBasicObject2))
			{
				cnx.Remove(PdfName.Ff);
				if (!DictionaryChain.EnumerateParents(parent, true).Any((PdfDictionary d) => d.ContainsKey(PdfName.Ff)))
				{
					parent[PdfName.Ff] = pdfBasicObject2;
				}
			}
			PdfBasicObject pdfBasicObject3;
			if (cnx.TryGetValue(PdfName.DA, out pdfBasicObject3))
			{
				cnx.Remove(PdfName.DA);
				if (!DictionaryChain.EnumerateParents(parent, true).Any((PdfDictionary d) => d.ContainsKey(PdfName.DA)))
				{
					// A container DA value is made indirect before being placed on the parent.
					parent[PdfName.DA] = ((pdfBasicObject3 is PdfBasicContainer) ? ((PdfBasicContainer)pdfBasicObject3).MakeIndirect(true) : pdfBasicObject3);
				}
			}
			// Attaching comes after the move so the field immediately inherits what was just
			// placed on parent.
			cnx.GetDocument().Form.Fields.AttachToParent(cnx, parent);
		}
		internal int TrySetName(string fullName)
		{
			PdfDictionary pdfDictionary = null;
			PdfFieldCollection fields = cnx.GetDocument().Form.Fields;
			// An empty name detaches the field to the root of the field tree with T set to
			// PdfString.dcg.
			if (string.IsNullOrEmpty(fullName))
			{
				EnsureFieldEntries();
				fields.AttachToParent(cnx, null);
				cnx[PdfName.T] = PdfString.dcg;
				return 0;
			}
			string[] array = fullName.Split(new char[]
			{
				'.'
			});
			// Names are compared segment by segment on '.'.
			foreach (PdfField pdfField in fields)
			{
				string name = pdfField.Name;
				if (!string.IsNullOrEmpty(name))
				{
					if (string.Equals(name, fullName))
					{
						if (pdfField == this)
						{
							return 0;
						}
						// Same full name and same type means the two fields are merged under one
						// shared parent node that carries the name.
						if (pdfField.FieldType != FieldType)
						{
							return 1;
						}
						PdfDictionary dictionary = pdfField.GetDictionary();
						pdfDictionary = (from parent in DictionaryChain.EnumerateParents(dictionary, false)
						select parent).FirstOrDefault();
						// The matching field has no parent: a new indirect node takes over its T
						// (or PdfString.dcg), is attached at the root, and the matching field is
						// detached and moved beneath it along with its FT, Ff and DA.
						if (pdfDictionary == null)
						{
							pdfDictionary = PdfDictionary.Create();
							pdfDictionary.MakeIndirect(true);
							PdfBasicObject value;
							if (dictionary.TryGetValue(PdfName.T, out value))
							{
								dictionary.Remove(PdfName.T);
								pdfDictionary[PdfName.T] = value;
							}
							else
							{
								pdfDictionary[PdfName.T] = PdfString.dcg;
							}
							fields.AttachToParent(pdfDictionary, null);
							fields.RemoveFromParents(dictionary);
							pdfField.MoveInheritedEntries(pdfDictionary);
						}
						else
						{
							// When the matching field has a parent and its own T, it is a named
							// terminal: it leaves the parent's Kids, a new node with its T is
							// attached under that parent, and it moves beneath that node. Without
							// its own T, its existing parent is the shared node.
							PdfBasicObject value2;
							if (dictionary.TryGetValue(PdfName.T, out value2))
							{
								dictionary.Remove(PdfName.T);
								PdfArray pdfArray = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Kids, true, new PdfBasicObjectType[]
								{
									PdfBasicObjectType.Array
								}) as PdfArray;
								if (pdfArray != null)
								{
									pdfArray.Remove(dictionary.Indirect);
								}
								PdfDictionary pdfDictionary2 = PdfDictionary.Create();
								pdfDictionary2.MakeIndirect(true);
								pdfDictionary2[PdfName.T] = value2;
								fields.AttachToParent(pdfDictionary2, pdfDictionary);
								pdfField.MoveInheritedEntries(pdfDictionary2);
								pdfDictionary = pdfDictionary2;
							}
						}
						// This field then copies its inherited entries, joins the shared node and
						// drops its own T, since the node now supplies the name.
						EnsureFieldEntries();
						MoveInheritedEntries(pdfDictionary);
						cnx.Remove(PdfName.T);
						return 0;
					}
					else
					{
						string[] array2 = name.Split(new char[]
						{
							'.'
						});
						// Only the shared leading segments are compared. Example: existing "a.b"
						// and new "a.b.c" both start with "a","b", returning 2; "a.x" against
						// "a.y" differ and pass.
						int num = Math.Min(array2.Length, array.Length);
						if (array2.Take(num).SequenceEqual(array.Take(num)))
						{
							return 2;
						}
					}
				}
			}
			// Follows the existing nodes from the root array down while their T matches the next
			// segment; i counts matched segments and pdfDictionary3 is the deepest match, or null.
			int i = 0;
			PdfDictionary pdfDictionary3 = null;
			PdfArray pdfArray3;
			for (PdfArray pdfArray2 = fields.GetFieldsArray(); pdfArray2 != null && i < array.Length; pdfArray2 = pdfArray3)
			{
				pdfArray3 = null;
				for (int j = 0; j < pdfArray2.Count; j++)
				{
					PdfDictionary pdfDictionary4 = (PdfDictionary)(object)ObjectEnumerations.GetIndirectItem(pdfArray2, j, new PdfBasicObjectType[]
					{
						PdfBasicObjectType.Dictionary
					});
					if (string.Equals(array[i], DictionaryChain.GetEntryOrDefault<PdfString>(pdfDictionary4, PdfName.T, PdfString.dcg).ToString()))
					{
						pdfArray3 = (PdfArray)(object)DictionaryChain.GetEntryResolved(pdfDictionary4, PdfName.Kids, true, new PdfBasicObjectType[]
						{
							PdfBasicObjectType.Array
						});
						pdfDictionary3 = pdfDictionary4;
						i++;
						break;
					}
				}
			}
			// Missing middle segments become new indirect nodes and the last segment becomes the
			// field's own T. Example: "a.b.c" with only node "a" present creates "b" under "a",
			// sets T "c" and attaches the field under "b".
			if (i != array.Length)
			{
				while (i < array.Length - 1)
				{
					PdfDictionary pdfDictionary5 = PdfDictionary.Create();
					pdfDictionary5.MakeIndirect(true);
					pdfDictionary5[PdfName.T] = PdfString.Create(array[i]);
					fields.AttachToParent(pdfDictionary5, pdfDictionary3);
					pdfDictionary3 = pdfDictionary5;
					i++;
				}
				cnx[PdfName.T] = PdfString.Create(array[i]);
			}
			else
			{
				// Every segment already exists as a node, so the field takes its name from that
				// node and keeps no T.
				cnx.Remove(PdfName.T);
			}
			EnsureFieldEntries();
			fields.AttachToParent(cnx, pdfDictionary3);
			return 0;
		}
		/// <summary>
		/// Copies widget entries H, MK and BS from the source's own dictionary and field entries
		/// DA, FT, T and Ff from the nearest dictionary in the source's chain; T gives only the
		/// nearest part, not the full dotted name.
		/// </summary>
		private protected override void CopyFrom(PdfAnnotation annotation)
		{
			base.CopyFrom(annotation);
			PdfDocument pdfDocument = this.GetDictionary().GetDocument();
			PdfDocument pdfDocument2 = pdfDocument;
			PdfName pdfName = DictionaryChain.GetEntryResolved(annotation.GetDictionary(), PdfName.H, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Name
			}) as PdfName;
			if (pdfName != null)
			{
				this.GetDictionary()[PdfName.H] = pdfName;
			}
			PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(annotation.GetDictionary(), PdfName.MK, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Dictionary
			}) as PdfDictionary;
			if (pdfDictionary != null)
			{
				// MK and BS are adopted into this document so the copy does not point into the
				// source's objects.
				this.GetDictionary()[PdfName.MK] = PdfObjectExtensions2.AdoptContainer(pdfDictionary, pdfDocument2).MakeIndirect(false);
			}
			PdfDictionary pdfDictionary2 = DictionaryChain.GetEntryResolved(annotation.GetDictionary(), PdfName.BS, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Dictionary
			}) as PdfDictionary;
			if (pdfDictionary2 != null)
			{
				this.GetDictionary()[PdfName.BS] = PdfObjectExtensions2.AdoptContainer(pdfDictionary2, pdfDocument2).MakeIndirect(false);
			}
			PdfString pdfString = (from parent in DictionaryChain.EnumerateParents(annotation.GetDictionary(), true)
			select DictionaryChain.GetEntryResolved(parent, PdfName.DA, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.String
			})).OfType<PdfString>().FirstOrDefault<PdfString>();
			if (pdfString != null)
			{
				PdfDocument pDocument = annotation.GetDictionary().GetDocument();
				// Only when the source belongs to another document: DA is parsed against the
				// source form resources from huc(false) to find its font resource name, and that
				// font is adopted into this document's form resources under the same name, subject
				// to the y check.
				if (pDocument != null && pDocument != pdfDocument2)
				{
					PdfResources pdfResources = pDocument.Form.huc(false);
					if (pdfResources != null)
					{
						ContentScope fq2 = new ContentScope();
						PdfContent.CreateFromString(pDocument, pdfString.ToString(), fq2, pdfResources);
						if (fq2.u.cld != null)
						{
							PdfResources pdfResources2 = pdfDocument2.Form.huc(true);
							PdfBasicFont fontFromStream = PdfBasicFont.FromDictionary((PdfDictionary)(object)ObjectEnumerations.GetResolvedItem(fq2.u.cld, 0, new PdfBasicObjectType[]
							{
								PdfBasicObjectType.Dictionary
							}));
							PdfName pdfName2 = (from entry in pdfResources.Fonts()
							where entry.Value == fontFromStream
							select entry).Select(entry => entry.Key).FirstOrDefault();
							if (pdfName2 != null && !pdfResources2.Fonts().y(pdfName2))
							{
								PdfBasicFont value = PdfBasicFont.FromDictionary((PdfDictionary)(object)PdfObjectExtensions2.AdoptContainer(fontFromStream.GetCollection(), pdfDocument2));
								pdfResources2.Fonts().C(pdfName2, value);
							}
						}
					}
				}
				// DA is copied even when no font could be carried over.
				this.GetDictionary()[PdfName.DA] = pdfString;
			}
			PdfName pdfName3 = (from parent in DictionaryChain.EnumerateParents(annotation.GetDictionary(), true)
			select DictionaryChain.GetEntryResolved(parent, PdfName.FT, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Name
			})).OfType<PdfName>().FirstOrDefault();
			if (pdfName3 != null)
			{
				this.GetDictionary()[PdfName.FT] = pdfName3;
			}
			PdfString pdfString2 = (from parent in DictionaryChain.EnumerateParents(annotation.GetDictionary(), true)
			select DictionaryChain.GetEntryResolved(parent, PdfName.T, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.String
			})).OfType<PdfString>().FirstOrDefault();
			if (pdfString2 != null)
			{
				this.GetDictionary()[PdfName.T] = pdfString2;
			}
			PdfString pdfString3 = DictionaryChain.GetEntryResolved(annotation.GetDictionary(), PdfName.TU, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.String
			}) as PdfString;
			if (pdfString3 != null)
			{
				this.GetDictionary()[PdfName.TU] = pdfString3;
			}
			PdfString pdfString4 = DictionaryChain.GetEntryResolved(annotation.GetDictionary(), PdfName.TM, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.String
			}) as PdfString;
			if (pdfString4 != null)
			{
				this.GetDictionary()[PdfName.TM] = pdfString4;
			}
			PdfInteger pdfInteger = (from parent in DictionaryChain.EnumerateParents(annotation.GetDictionary(), true)
			select DictionaryChain.GetEntryResolved(parent, PdfName.Ff, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Number
			})).OfType<PdfInteger>().FirstOrDefault();
			// An Ff of 0 is skipped, as in EnsureFieldEntries.
			if (pdfInteger != null && pdfInteger.Value != 0)
			{
				this.GetDictionary()[PdfName.Ff] = pdfInteger;
			}
		}
		/// <summary>
		/// Both FT and Ff are looked up through the parent chain, so a kid widget is classed by
		/// what it inherits.
		/// </summary>
		internal static PdfField FromDictionary(PdfDictionary dictionary)
		{
			PdfName pdfName = (from parent in DictionaryChain.EnumerateParents(dictionary, true)
			select (PdfName)(object)DictionaryChain.GetEntryResolved(parent, PdfName.FT, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Name
			}) into fieldType
			where fieldType != null
			select fieldType).FirstOrDefault<PdfName>();
			// A missing FT is treated as a text field.
			if (pdfName == null || pdfName.Equals(PdfName.Tx))
			{
				return PdfTextField.FromDictionary(dictionary);
			}
			if (pdfName.Equals(PdfName.Btn))
			{
				PdfInteger pdfInteger = (from parent in DictionaryChain.EnumerateParents(dictionary, true)
				select DictionaryChain.GetEntryResolved(parent, PdfName.Ff, true, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.Number
				}) into flags
				where flags != null
				select flags).FirstOrDefault<PdfBasicObject>() as PdfInteger;
				int num = (pdfInteger != null) ? pdfInteger.Value : 0;
				// Bit 65536 is checked before 32768, so a Btn field with both set becomes a
				// PdfButtonField; with neither it is a PdfCheckBoxField.
				if ((num & 65536) != 0)
				{
					return PdfButtonField.FromDictionary(dictionary);
				}
				if ((num & 32768) != 0)
				{
					return PdfRadioButtonField.FromDictionary(dictionary);
				}
				return PdfCheckBoxField.FromDictionary(dictionary);
			}
			else
			{
				if (pdfName.Equals(PdfName.Ch))
				{
					PdfInteger pdfInteger2 = (from parent in DictionaryChain.EnumerateParents(dictionary, true)
					select DictionaryChain.GetEntryResolved(parent, PdfName.Ff, true, new PdfBasicObjectType[]
					{
						PdfBasicObjectType.Number
					}) into flags
					where flags != null
					select flags).FirstOrDefault<PdfBasicObject>() as PdfInteger;
					// A Ch field with bit 131072 set becomes a dropdown, otherwise a list box.
					if ((((pdfInteger2 != null) ? pdfInteger2.Value : 0) & 131072) != 0)
					{
						return PdfDropdownField.FromDictionary(dictionary);
					}
					return PdfListBoxField.FromDictionary(dictionary);
				}
				else
				{
					if (pdfName.Equals(PdfName.Sig))
					{
						return PdfSignatureField.FromDictionary(dictionary);
					}
					// Any other FT name is rejected with an InvalidPdfDictionaryEntryException.
					throw InvalidPdfDictionaryEntryException.CreateInvalidValue(dictionary, PdfName.Subtype, pdfName, new PdfBasicObjectType[]
					{
						PdfBasicObjectType.Name
					});
				}
			}
		}
	}
}
