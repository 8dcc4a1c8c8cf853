/*
 * Normalizes the inheritable V, DV and Q entries of a variable-text form field dictionary when the
 * field is placed in or moved within a field tree. It also copies those entries, plus DS and RV,
 * from another annotation. EnsureFieldEntries pulls values down from the parent chain into this
 * dictionary. MoveInheritedEntries pushes them up to a new parent and strips copies that are
 * redundant. CopyFrom adopts values read from the other annotation into this field's document;
 * EnsureFieldEntries and MoveInheritedEntries drop a Q of zero as the default rather than store
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
	public abstract class PdfVariableTextField : PdfField
	{
		/// <summary>
		/// The appearance helper is created once per field here, and Appearance casts it back, so
		/// appearance2 must keep holding a PdfVariableTextAppearance or the cast throws
		/// InvalidCastException.
		/// </summary>
		private protected PdfVariableTextField(PdfDictionary dictionary) : base(dictionary)
		{
			appearance2 = new PdfVariableTextAppearance(this);
		}

		public PdfVariableTextAppearance Appearance => (PdfVariableTextAppearance)appearance2;

		/// <summary>
		/// Alias for the base container, used as the field's own dictionary throughout this class.
		/// </summary>
		private protected PdfDictionary dictionary => container;

		internal override void EnsureFieldEntries()
		{
			// V is inheritable.
			if (!dictionary.ContainsKey(PdfName.V))
			{
				// Takes the first V found along the parent chain; a container value goes through
				// MakeIndirect before being stored on this dictionary, while simple values are
				// stored as they are.
				var value = DictionaryChain.EnumerateParents(dictionary, false).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.V, true, Array.Empty<PdfBasicObjectType>())).OfType<PdfBasicObject>().FirstOrDefault();
				if (value != null)
					dictionary[PdfName.V] = value is PdfBasicContainer container ? container.MakeIndirect(true) : value;
			}

			// DV is optional.
			if (!dictionary.ContainsKey(PdfName.DV))
			{
				var defaultValue = DictionaryChain.EnumerateParents(dictionary, false).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.DV, true, Array.Empty<PdfBasicObjectType>())).OfType<PdfBasicObject>().FirstOrDefault();
				if (defaultValue != null)
					dictionary[PdfName.DV] = defaultValue is PdfBasicContainer container ? container.MakeIndirect(true) : defaultValue;
			}

			// Q is inheritable.
			var alignment = DictionaryChain.EnumerateParents(dictionary, true).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Q, true, new[] { PdfBasicObjectType.Number }) as PdfInteger).OfType<PdfInteger>().FirstOrDefault();
			// Q of 0 is the default, so it is removed rather than written: a chain yielding Q=2
			// stores 2 here, while Q=0 or no Q at all leaves the entry absent.
			if (alignment != null && alignment.Value != 0)
				dictionary[PdfName.Q] = alignment;
			else
				dictionary.Remove(PdfName.Q);

			base.EnsureFieldEntries();
		}

		private protected override void MoveInheritedEntries(PdfDictionary parent)
		{
			base.MoveInheritedEntries(parent);

			// V is inheritable.
			// If the entry is present in this dictionary then all the remains are redundant.
			if (DictionaryChain.GetEntryResolved(dictionary, PdfName.V, true, Array.Empty<PdfBasicObjectType>()) is PdfBasicObject value)
			{
				// The value goes up only if neither the parent nor its ancestors already hold V;
				// either way this dictionary loses its copy, so an ancestor's existing V wins over
				// this one.
				if (!DictionaryChain.EnumerateParents(parent, true).Any(x => x.ContainsKey(PdfName.V)))
					parent[PdfName.V] = value is PdfBasicContainer container ? container.MakeIndirect(true) : value;

				dictionary.Remove(PdfName.V);
			}

			// DV is optional.
			if (DictionaryChain.GetEntryResolved(dictionary, PdfName.DV, true, Array.Empty<PdfBasicObjectType>()) is PdfBasicObject defaultValue)
			{
				if (!DictionaryChain.EnumerateParents(parent, true).Any(x => x.ContainsKey(PdfName.DV)))
					parent[PdfName.DV] = defaultValue is PdfBasicContainer container ? container.MakeIndirect(true) : defaultValue;

				dictionary.Remove(PdfName.DV);
			}

			// Q is inheritable and optional.
			if (DictionaryChain.GetEntryResolved(dictionary, PdfName.Q, true, new[] { PdfBasicObjectType.Number }) is PdfInteger a)
			{
				// Worked cases: own Q=1 with ancestor Q=1 drops the entry; own Q=2 with ancestor
				// Q=1 keeps it here; own Q=0 with no ancestor Q removes it without writing to the
				// parent.
				if (DictionaryChain.EnumerateParents(parent, true).Select(x => DictionaryChain.GetEntryResolved(x, PdfName.Q, true, new[] { PdfBasicObjectType.Number }) as PdfInteger).OfType<PdfInteger>().FirstOrDefault() is PdfInteger b)
				{
					// The parents hold the entry, so it is redundant only when the values are equal.
					if (a.Value == b.Value)
						dictionary.Remove(PdfName.Q);
				}
				else
				{
					// No parent holds the entry.
					dictionary.Remove(PdfName.Q);

					// Move it to the parent unless it is the default value.
					if (a.Value != 0)
						parent[PdfName.Q] = a;
				}
			}
		}

		private protected override void CopyFrom(PdfAnnotation a)
		{
			base.CopyFrom(a);

			// Container values read from a are passed through AdoptContainer with this field's
			// document before being stored; simple values are assigned directly.
			var doc = this.GetDictionary().GetDocument();

			// V is inheritable.
			if (DictionaryChain.EnumerateParents(a.GetDictionary(), true).Select(x => DictionaryChain.GetEntryResolved(x, PdfName.V, true, Array.Empty<PdfBasicObjectType>())).OfType<PdfBasicObject>().FirstOrDefault() is PdfBasicObject valueFromParent)
				this.GetDictionary()[PdfName.V] =
					valueFromParent is PdfBasicContainer valueContainer ? PdfObjectExtensions2.AdoptContainer(valueContainer, doc).MakeIndirect(false) : valueFromParent;

			// DV is optional.
			if (DictionaryChain.EnumerateParents(a.GetDictionary(), true).Select(x => DictionaryChain.GetEntryResolved(x, PdfName.DV, true, Array.Empty<PdfBasicObjectType>())).OfType<PdfBasicObject>().FirstOrDefault() is PdfBasicObject defaultValueFromParent)
				this.GetDictionary()[PdfName.DV] =
					defaultValueFromParent is PdfBasicContainer defaultValueContainer ? PdfObjectExtensions2.AdoptContainer(defaultValueContainer, doc).MakeIndirect(false) : defaultValueFromParent;

			// Q is inheritable.
			if (DictionaryChain.EnumerateParents(a.GetDictionary(), true).Select(x => DictionaryChain.GetEntryResolved(x, PdfName.Q, true, new[] { PdfBasicObjectType.Number })).OfType<PdfInteger>().FirstOrDefault() is PdfInteger alignmentInParent)
				this.GetDictionary()[PdfName.Q] = alignmentInParent;

			// DS is optional and inheritable.
			if (DictionaryChain.GetEntryResolved(a.GetDictionary(), PdfName.DS, true, new[] { PdfBasicObjectType.String }) is PdfString defaultStyle)
				this.GetDictionary()[PdfName.DS] = defaultStyle;

			// RV is optional and inheritable.
			var richText = DictionaryChain.GetEntryResolved(a.GetDictionary(), PdfName.RV, true, new[] { PdfBasicObjectType.String, PdfBasicObjectType.Stream });
			// RV may be a string, copied as is, or a stream, adopted and made indirect; any other
			// type leaves RV unset here.
			if (richText is PdfString richTextString)
				this.GetDictionary()[PdfName.RV] = richTextString;
			else if (richText is PdfStream richTextStream)
				this.GetDictionary()[PdfName.RV] = PdfObjectExtensions2.AdoptContainer(richTextStream, doc).MakeIndirect(true);
		}
	}
}
