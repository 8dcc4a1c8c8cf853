using SautinSoft.Pdf.Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SautinSoft.Pdf.Forms
{
	#region Class PdfChoiceFieldItemCollection

	/// <summary>
	/// Represents set of items that might be selected for choice field.
	/// </summary>
	public sealed class PdfChoiceFieldItemCollection : PdfOptionalCollection<PdfChoiceFieldItem>
	{
		#region Fields
		private readonly PdfChoiceField field;
		#endregion

		#region Constructors
		/// <summary>
		/// /Opt is read through the dictionary chain, so an inherited list is visible. The second
		/// delegate creates an empty /Opt on this field's own dictionary when one is needed.
		/// </summary>
		internal PdfChoiceFieldItemCollection(PdfChoiceField field) : base(
			() => (PdfArray)DictionaryChain.GetEntryResolved(field.GetDictionary(), PdfName.Opt!, true, PdfBasicObjectType.Array),
			() =>
			{
				var options = PdfArray.Create();
				field.GetDictionary()[PdfName.Opt!] = options;
				return options;
			})
		{
			this.field = field;
		}
		#endregion

		#region Collection implementation

		/// <summary>
		/// Each entry is either a plain string or an [export, display] pair. A missing pair element
		/// falls back to PdfString.dcg.
		/// </summary>
		private protected override IEnumerable<PdfChoiceFieldItem> EnumerateItems()
		{
			if (GetCollection() is PdfArray items)
			{
				var version = dcj;
				var count = items.Count;

				for (var itemIndex = 0; itemIndex < count; ++itemIndex)
				{
					// Changing the array during enumeration, either a change in dcj or a different
					// count, throws.
					if (version != dcj || count != items.Count)
						throw new InvalidOperationException();

					var item = ObjectEnumerations.GetResolvedItem(items, itemIndex, PdfBasicObjectType.String, PdfBasicObjectType.Array);
					if (item is PdfArray pairOfValues)
						yield return new(ObjectEnumerations.GetItemOrDefault(pairOfValues, 1, PdfString.dcg).ToString(), ObjectEnumerations.GetItemOrDefault(pairOfValues, 0, PdfString.dcg).ToString());
					else
						yield return new(((PdfString)item).ToString());
				}
			}
		}

		private protected override PdfChoiceFieldItem GetItem(Int32 index)
		{
			// With no /Opt there are no items, so any index is out of range.
			if (this.GetArray() is not PdfArray items)
				throw new ArgumentOutOfRangeException(nameof(index));

			var item = ObjectEnumerations.GetResolvedItem(items, index, PdfBasicObjectType.String, PdfBasicObjectType.Array);
			if (item is PdfArray pairOfValues)
				return new(ObjectEnumerations.GetItemOrDefault(pairOfValues, 1, PdfString.dcg).ToString(), ObjectEnumerations.GetItemOrDefault(pairOfValues, 0, PdfString.dcg).ToString());
			else
				return new(((PdfString)item).ToString());
		}

		private protected override void AddItem(PdfChoiceFieldItem value)
		{
			var items = GetCollection() as PdfArray ?? (PdfArray)GetBasicCollection();

			// Thorw exception if export values is not unique.
			if (this.Any(item => string.Equals(item.ExportValue, value.ExportValue)))
				throw new InvalidOperationException();

			// An item with a non-empty Value is stored as an [export, value] pair. Otherwise only
			// the export value string is stored, and null is written as an empty string.
			items.Add(!String.IsNullOrEmpty(value.Value) ?
				PdfArray.Create(PdfString.Create(value.ExportValue ?? string.Empty), PdfString.Create(value.Value ?? string.Empty)) :
				PdfString.Create(value.ExportValue ?? String.Empty));
		}

		private protected override void InsertItem(Int32 index, PdfChoiceFieldItem value)
		{
			// Without /Opt the list is empty, so index 0 is the only valid position, and inserting
			// there creates the array.
			var items = GetCollection() as PdfArray ?? (index == 0 ? (PdfArray)GetBasicCollection() : throw new ArgumentOutOfRangeException(nameof(index)));

			// Thorw exception if export values is not unique.
			if (this.Any(item => string.Equals(item.ExportValue, value.ExportValue)))
				throw new InvalidOperationException();

			items.Insert(index, !String.IsNullOrEmpty(value.Value) ?
				PdfArray.Create(PdfString.Create(value.ExportValue ?? string.Empty), PdfString.Create(value.Value ?? string.Empty)) :
				PdfString.Create(value.ExportValue ?? String.Empty));
		}

		private protected override void RemoveItemAt(Int32 index)
		{
			if (this.GetArray() is not PdfArray items)
				throw new ArgumentOutOfRangeException(nameof(index));

			items.RemoveAt(index);

			// Removing the last item deletes /Opt, so no empty array is left behind.
			if (items.Count == 0)
				field.GetDictionary().Remove(PdfName.Opt!);
		}

		private protected override void ClearItems()
		{
			// No /Opt means there is nothing to clear.
			if (this.GetArray() is not PdfArray items)
				return;

			items.Clear();
			field.GetDictionary().Remove(PdfName.Opt!);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds an item to the end of the <see cref="PdfChoiceFieldItemCollection"/> with value equal to export value.
		/// </summary>
		/// <param name="value">Value displayed to the user in the viewer to be chosen.</param>
		/// <returns>Item that was added to collection.</returns>
		/// <exception cref="System.ArgumentNullException">Forms -> Items -> Value cannot be empty.</exception>
		public PdfChoiceFieldItem Add(string value)
		{
			// Null and empty strings are both rejected with ArgumentNullException.
			if (string.IsNullOrEmpty(value))
				throw new ArgumentNullException(nameof(value), "Forms -> Items -> Value cannot be empty.");

			var result = new PdfChoiceFieldItem(value);
			Add(result);
			return result;
		}

		/// <summary>
		/// Adds an item to the end of the <see cref="PdfChoiceFieldItemCollection"/>.
		/// </summary>
		/// <param name="value">Value displayed to the user in the viewer to be chosen.</param>
		/// <param name="exportValue">Value passed back to the form application when the field is saved in a file or when its value is exported by some other means.</param>
		/// <returns>Item that was added to collection.</returns>
		/// <exception cref="System.ArgumentNullException">Forms -> Items -> Value cannot be empty.</exception>
		public PdfChoiceFieldItem Add(string value, string exportValue)
		{
			if (string.IsNullOrEmpty(value))
				throw new ArgumentNullException(nameof(value), "Forms -> Items -> Value cannot be empty.");
			if (string.IsNullOrEmpty(exportValue))
				throw new ArgumentNullException(nameof(exportValue), "Forms -> Items -> Export Value cannot be empty.");

			var result = new PdfChoiceFieldItem(value, exportValue);
			Add(result);
			return result;
		}		

		#endregion
	}
	#endregion
}
