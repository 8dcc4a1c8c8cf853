using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SautinSoft.Pdf.Forms
{
	#region Class PdfChoiceField
	
	/// <summary>
	/// Represents a field whose value is chosen by the user from among several choices.
	/// </summary>
	public abstract class PdfChoiceField : PdfVariableTextField
	{
		#region Fields
		private readonly PdfChoiceFieldItemCollection items;

		private PdfDictionary Container => cnx;
		#endregion

		#region Constructors
		private protected PdfChoiceField(PdfDictionary container) : base(container)
		{
			items = new PdfChoiceFieldItemCollection(this);
		}
		#endregion

		#region Properties

        /// <summary>
		/// Gets and sets value indicating whether new value should be committed as soon as
		/// a selection is made with a pointing device. Useful for choice fields that contain
		/// a value-changed action used to perform an action depending
		/// on field value. If choice field is inheritor of <see cref="PdfListField"/>,
		/// property is ignored if more than one item is chosen.
		/// New values are always committed when the user selects an item by other means, for
		/// instance by clicking a <see cref="PdfComboField"/>'s dropdown arrow and selecting
		/// from the list with the appropriate keystroke. For backward-compatibility reasons,
		/// if more than one value-changed action is present,
		/// all actions are applied.
		/// </summary>
		public bool CommitSelectedValueImmediately
		{
			get { return HasFlag(0x04000000); }
			set { SetFlag(value, 0x04000000); }
		}

		/// <summary>
		/// Gets set of item that might be selected for choice field.
		/// </summary>
		public PdfChoiceFieldItemCollection Items => items;

		/// <summary>
		/// Gets or sets a zero-based index of item that is selected, or -1 if no item is selected.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">Value is not equal to -1 and index with
		/// specified value doesn't exist in the <see cref="Items"/> collection.</exception>
		public int SelectedIndex
		{
			get
			{
				// /I takes priority over /V. When an /I array is present, whether on this field or
				// inherited, only its first index is used. An index outside Items gives -1 without
				// falling back to /V.
				if (DictionaryChain.GetEntryResolved(Container, PdfName.I!, true, PdfBasicObjectType.Array) is PdfArray value)
				{
					var index = ObjectEnumerations.GetItemOrDefault(value, 0, PdfInteger.Create(-1)).Value;
					if (index >= 0 && index < Items.Count)
						return index;
				}
				else
				{
					// Without /I, the selection is found by matching /V against item Values. For a
					// multi-value /V, only the first entry is looked up.
					switch (ReadValue())
					{
						case string text:
							{
								var index = PdfObjectExtensions.FindFirstIndex(Items, item => string.Equals(item.Value, text));
								if (index != -1)
									return index;
								break;
							}
						case string[] selectedValues:
							if (selectedValues.Length > 0 && selectedValues[0] != null)
							{
								var index = PdfObjectExtensions.FindFirstIndex(Items, item => string.Equals(item.Value, selectedValues[0]));
								if (index != -1)
									return index;
							}
							break;
					}
				}
				return -1;
			}
			set
			{
				// -1 clears both /V and /I. A valid index is stored through its item's Value, so
				// if an earlier item has the same Value, that earlier index is what ends up in /I.
				if (value == -1)
					WriteValue((string?)null);
				else if (value >= 0 && value < Items.Count)
					WriteValue(Items[value].Value);
				else
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Gets or sets a selected item, or null if no item item is selected.
		/// </summary>
		public PdfChoiceFieldItem? SelectedItem
		{
			get => SelectedIndex switch { -1 => null, Int32 index => Items[index] };
			set
			{
				// A non-null item whose Value matches no entry in Items clears the selection,
				// because WriteValue treats an unknown value the same as null.
				if (value == null)
					WriteValue((string?)null);
				else
					WriteValue(value.Value.Value);
			}
		}

		#endregion

		#region Conversion of internal representation to user representation

		private protected override object? ReadDefaultValue()
		{
			switch (base.ReadDefaultValue())
			{
				case PdfArray array:
					// Return array of selected choices.
					return array.Select(value => (value.Deref() as PdfString)?.ToString()).ToArray();
				case PdfString text:
					// Return selected choice.
					return text.ToString();
			}
			return null;
		}

		private protected override void WriteDefaultValue(object? value)
		{
			switch (value)
			{
				// A default value that matches no item Value falls through to the default branch
				// and removes /DV.
				case String text when PdfObjectExtensions.FindFirstIndex(Items, item => string.Equals(item.Value, text)) != -1:

					// Mark choice as selected.
					(GetParentDictionary() ?? Container)[PdfName.DV!] = PdfString.Create(text);
					break;

				// Values missing from Items are dropped, and the rest are ordered by item
				// position, so the stored order follows /Opt rather than the caller. For example,
				// texts {"C","A"} over items A,B,C store [A C]. A single match is stored as a
				// plain string, not an array.
				case String[] texts when texts.Select(text => new { Text = text, Index = PdfObjectExtensions.FindFirstIndex(Items, item => string.Equals(item.Value, text)) }).Where(pair => pair.Index > -1).OrderBy(pair => pair.Index).ToArray() is var selectedItems && selectedItems.Length != 0:

					// Mark choices as selected.
					(GetParentDictionary() ?? Container)[PdfName.DV!] = selectedItems.Length == 1 ? PdfString.Create(selectedItems[0].Text) : PdfArray.Create(selectedItems.Select(item => PdfString.Create(item.Text)));
					break;

				default:
					// Mark choices as not selected.
					DictionaryChain.EnumerateParents(Container, true).FirstOrDefault(dictionary => dictionary.ContainsKey(PdfName.DV!))?.Remove(PdfName.DV!);
					break;
			}
		}

		private protected override object? ReadValue()
		{
			switch (base.ReadValue())
			{
				case PdfArray array:
					// Return array of selected choices.
					return array.Select(value => (value.Deref() as PdfString)?.ToString()).ToArray();
				case PdfString text:
					// Return selected choice.
					return text.ToString();
			}
			return null;
		}

		/// <summary>
		/// Value and indices are written on the parent dictionary when there is one, so all widgets
		/// of the field share them.
		/// </summary>
		private protected override void WriteValue(object? value)
		{
			PdfDictionary? propertyDict;
			switch (value)
			{
				// /V and /I are written together so that the index SelectedIndex reads back
				// matches the value.
				case String text when PdfObjectExtensions.FindFirstIndex(Items, item => string.Equals(item.Value, text)) is var index && index != -1:

					// Mark choice as selected.
					propertyDict = GetParentDictionary() ?? Container;
					propertyDict[PdfName.V!] = PdfString.Create(text);
					propertyDict[PdfName.I!] = PdfArray.Create(new[] { PdfInteger.Create(index) });
					break;

				case String[] texts when texts.Select(text => new { Text = text, Index = PdfObjectExtensions.FindFirstIndex(Items, item => string.Equals(item.Value, text)) }).Where(pair => pair.Index > -1).OrderBy(pair => pair.Index).ToArray() is var selectedItems && selectedItems.Length != 0:

					// Mark choices as selected.
					propertyDict = GetParentDictionary() ?? Container;
					// Same ordering rule as for the default value: {"C","A"} over items A,B,C
					// gives /V [A C] and /I [0 2].
					propertyDict[PdfName.V!] = selectedItems.Length == 1 ? PdfString.Create(selectedItems[0].Text) : PdfArray.Create(selectedItems.Select(item => PdfString.Create(item.Text)));
					propertyDict[PdfName.I!] = PdfArray.Create(selectedItems.Select(item => PdfInteger.Create(item.Index)));
					break;

				default:
					// Clearing targets the nearest dictionary that holds /V or /I. If none holds
					// either, nothing changed and no appearance is refreshed.
					propertyDict = DictionaryChain.EnumerateParents(Container, true).FirstOrDefault(dictionary => dictionary.ContainsKey(PdfName.V!) || dictionary.ContainsKey(PdfName.I!));
					if (propertyDict != null)
					{
						// Mark choices as not selected.
						propertyDict.Remove(PdfName.V!);
						propertyDict.Remove(PdfName.I!);
					}
					else
					{
						return;
					}
					break;
			}
			// The field's own appearance is refreshed when the value lives on this dictionary.
			// Otherwise every kid of the owning dictionary is redrawn, since they all show the
			// shared value.
			if (ReferenceEquals(propertyDict, Container))
			{
				// Refresh own representation.
				Appearance.Refresh();
			}
			else
			{
				// Refresh children representations.
				foreach (PdfField kid in PdfFieldCollection.EnumerateKids(propertyDict))
				{
					kid.Appearance.Refresh();
				}
			}
		}

		#endregion

		#region Methods

		private protected override void CopyFrom(PdfAnnotation annotation)
		{
			base.CopyFrom(annotation);
			var cloneLocation = ((PdfBasicContainer)this.GetDictionary()).GetDocument();

			// The /Opt entry
			{
				// Copying /Opt is optional.
				if (DictionaryChain.GetEntryResolved(annotation.GetDictionary(), PdfName.Opt!, true, PdfBasicObjectType.Array) is PdfArray parentOptions)
				{
					this.GetDictionary()[PdfName.Opt!] = PdfObjectExtensions2.AdoptContainer(parentOptions, cloneLocation).MakeIndirect(false);
				}
			}

			// The /TI entry
			{
				// Copying /TI is optional.
				if (DictionaryChain.GetEntryResolved(annotation.GetDictionary(), PdfName.TI!, true, PdfBasicObjectType.Number) is PdfInteger parentTopIndex)
				{
					this.GetDictionary()[PdfName.TI!] = parentTopIndex;
				}
			}

			// The /I entry
			{
				// Copying /I is optional.
				if (DictionaryChain.GetEntryResolved(annotation.GetDictionary(), PdfName.I!, true, PdfBasicObjectType.Array) is PdfArray parentIndices)
				{
					this.GetDictionary()[PdfName.I!] = PdfObjectExtensions2.AdoptContainer(parentIndices, cloneLocation).MakeIndirect(false);
				}
			}
		}

		#endregion
	}
    #endregion
}
