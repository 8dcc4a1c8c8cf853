/*
 * Presents a form action's Fields entry as a list of field names. All reflects whether that entry
 * is absent, and Excluded reflects bit 1 of the Flags entry. Reads resolve each array item, which
 * is a string or a field dictionary, into a name, while writes store plain strings. The array is
 * created on the first add or insert and removed on clear, so a missing entry and an empty array
 * differ: All is true only for the missing entry.
 */
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static SautinSoft.Pdf.Objects.PdfObjectExtensions;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents a collection of field names selected by a form action.
    /// </summary>
    public sealed class PdfFormActionSelectedFieldCollection : PdfCollection<string>
    {
        /// <summary>
        /// Every member reads and writes this action's dictionary directly, so changes made
        /// elsewhere to Fields or Flags show up at once.
        /// </summary>
        private readonly PdfAction action;

        internal PdfFormActionSelectedFieldCollection(PdfAction parentAction)
        {
            action = parentAction;
        }

        /// <summary>
        /// Yields null when Fields is absent; GetCount turns that into 0 and All into true.
        /// </summary>
        internal override PdfBasicCollection GetCollection() =>
            (PdfArray)DictionaryChain.GetEntryResolved(action.GetDictionary(), PdfName.Fields, true, PdfBasicObjectType.Array);
        /// <summary>
        /// Replaces any existing Fields entry with a new empty array; callers reach it only after
        /// GetCollection found no array.
        /// </summary>
        internal override PdfBasicCollection GetBasicCollection()
        {
            var result = PdfArray.Create();
            action.GetDictionary()[PdfName.Fields] = result;
            return result;
        }

        /// <summary> Gets count of elements.</summary>
        private protected override int GetCount() =>
            GetCollection() is null ? 0 :
            GetCollection().Count;
        /// <summary> Indicates whether collection is readonly.</summary>
        private protected override bool IsReadOnlyCore() => false;

        /// <summary> Gets or sets a value indicating whether every field in the document is included in the submission.</summary>
        /// <remarks> This key is applicable only when document is submitted to Forms Data Format (FDF).</remarks>
        public bool All
        {
            get => GetCollection() is null;
            set
            {
                // True drops the list entirely; false adds an empty array only when none exists,
                // so names already listed are kept.
                if (value)
                    action.GetDictionary().Remove(PdfName.Fields);
                else if (GetCollection() is null)
                    action.GetDictionary()[PdfName.Fields] = PdfArray.Create();
            }
        }

        /// <summary> Gets or sets a value indicating whether the listed fields are excluded from the action rather than included.</summary>
        public bool Excluded
        {
            // A missing Flags entry counts as 0; for example Flags 5 has bit 1 set, so Excluded is
            // true.
            get => (DictionaryChain.GetEntryOrDefault<PdfInteger>(action.GetDictionary(), PdfName.Flags, PdfInteger.Zero2).Value & 1) != 0;
            set
            {
                int val = DictionaryChain.GetEntryOrDefault<PdfInteger>(action.GetDictionary(), PdfName.Flags, PdfInteger.Zero2).Value;
                // Only bit 1 changes and other flag bits are kept, e.g. Flags 5 set to false
                // becomes 4.
                action.GetDictionary()[PdfName.Flags] = PdfInteger.Create(value ? val | 1 : val & ~1);
            }
        }

        private protected override IEnumerable<string> EnumerateItems()
        {
            var array = GetCollection() as PdfArray;
            if (array is null) yield break;
            // Enumeration throws if this collection's version or the array's length changes
            // between items.
            int startVersion = version;
            int count = array.Count;
            for (int i = 0; i < count; i++)
            {
                if (startVersion != version || count != array.Count)
                    throw ExceptionFactory.CollectionModified();
                // A dictionary item yields its field's Name, and any other item yields its string
                // form.
                var obj = ObjectEnumerations.GetResolvedItem(array, i, PdfBasicObjectType.String, PdfBasicObjectType.Dictionary);
                if (obj is PdfDictionary fieldDict)
                    yield return PdfField.FromDictionary(fieldDict).Name;
                else yield return obj.ToString();
            }
        }
        /// <summary>
        /// With no array any index is out of range; an item that does not resolve gives null.
        /// </summary>
        private protected override string GetItem(int index) =>
            ((PdfCollection)this).GetArray() is not PdfArray array ?
            throw new ArgumentOutOfRangeException() :
            ObjectEnumerations.GetResolvedItem(array, index, PdfBasicObjectType.String, PdfBasicObjectType.Dictionary) is var obj ?
            obj is PdfDictionary fieldDict ? PdfField.FromDictionary(fieldDict).Name :
            obj.ToString() : null;
        private protected override void AddItem(string item)
        {
            // An empty name is rejected with the same exception as null.
            if (string.IsNullOrEmpty(item)) throw new ArgumentNullException();
            if (GetCollection() is not PdfArray array)
                array = (PdfArray)GetBasicCollection();
            array.Add(PdfString.Create(item));
        }
        private protected override void InsertItem(int index, string item)
        {
            if (string.IsNullOrEmpty(item)) throw new ArgumentNullException();
            if (GetCollection() is not PdfArray array)
            {
                // Without an array the list is empty, so 0 is the only valid insert position.
                if (index != 0) throw new ArgumentOutOfRangeException();
                array = (PdfArray)GetBasicCollection();
            }
            array.Insert(index, PdfString.Create(item));
        }
        private protected override void RemoveItemAt(int index)
        {
            if (((PdfCollection)this).GetArray() is not PdfArray array) throw new ArgumentOutOfRangeException();
            array.RemoveAt(index);
        }
        /// <summary>
        /// Clearing removes the entry, so All reads true afterwards.
        /// </summary>
        private protected override void ClearItems() => action.GetDictionary().Remove(PdfName.Fields);

        /// <summary> Adds a field to the collection.</summary>
        public void Add(PdfField field)
        {
            // The field is stored by its name as a string, not as a reference to its dictionary.
            if (field is null) throw new ArgumentNullException();
            Add(field.Name);
        }
    }
}
