/*
 * Exposes a PDF choice field as a list box with a selection that can be read and changed, and
 * draws its own appearance. The field value read by ReadValue is the only record of the selection,
 * and both nested collections derive their contents from it on every call. A value may be a single
 * string, a string array, or, when it is neither, the /I index array found on the field or its
 * nearest parent that has one. Changes to the selection always write a string array of item
 * display values through WriteValue. OnPrepare turns the items, TopIndex and the current selection
 * into a clipped form that becomes the widget's appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
    public sealed class PdfListBoxField : PdfChoiceField
    {
        /// <summary>
        /// Both views hold no selection data of their own, only a reference to this field, so they
        /// always reflect the current stored value.
        /// </summary>
        private readonly SelectedIndicesCollection selectedIndexCollection;
        private readonly SelectedItemsCollection selectedItemCollection;

        private PdfListBoxField(PdfDictionary dictionary) : base(dictionary) { selectedIndexCollection = new SelectedIndicesCollection(this); selectedItemCollection = new SelectedItemsCollection(this); }

        public override PdfFieldType FieldType { get { return PdfFieldType.ListBox; } }

        /// <summary>
        /// The flag mask 1 &lt;&lt; 21 is 2097152, which is the multiple-selection bit of the field
        /// flags word.
        /// </summary>
        public bool MultipleSelection { get { return HasFlag(1 << 21); } set { SetFlag(value, 1 << 21); } }

        public ICollection<int> SelectedIndices { get { return this.selectedIndexCollection; } }

        public ICollection<PdfChoiceFieldItem> SelectedItems { get { return this.selectedItemCollection; } }

        public int TopIndex
        {
            get
            {
                // TI is looked up along the parent chain, so an inherited value counts; a missing
                // or non-integer entry reads as 0.
                PdfInteger topIndex = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.TI, true, new PdfBasicObjectType[] { PdfBasicObjectType.Number }) as PdfInteger;
                if (topIndex == null) return 0;
                return topIndex.Value;
            }
            set
            {
                // The allowed range is 0 to Items.Count - 1, so with no items every value is
                // rejected.
                if (value < 0 || value >= this.Items.Count) throw new ArgumentOutOfRangeException("value");
                this.GetDictionary()[PdfName.TI] = PdfInteger.Create(value);
            }
        }
        public object Value { get { return this.ReadValue(); } set { this.WriteValue(value); } }

        internal override PdfAnnotation CloneFor(PdfDocument document)
        {
            // The clone is a fresh widget dictionary bound to the target document, and CopyFrom
            // then copies this field's state into it.
            this.appearance2.EndInit();
            PdfListBoxField field = PdfListBoxField.GetParentDictionary();
            field.GetDictionary().Indirect.SetDocument(document);
            field.CopyFrom(this);
            return field;
        }
        internal override void OnPrepare()
        {
            // The form has the widget's size, so the bounding quad starts at the origin and spans
            // Bounds.Width by Bounds.Height.
            PdfForm form = new PdfForm(this.GetCollection().GetDocument(), new PdfSize(this.Bounds.Width, this.Bounds.Height));
            PdfContent content = form.Content;
            content.BeginEdit();
            // Get bounding quad of the whole form.
            PdfQuad boundingBox = PdfQuad.FromRectangle(form.BoundingBox);
            // Append background.
            PdfExtensions.FillRectangle(content, boundingBox, this.Appearance.BackgroundColor);

            PdfContentGroup clippedValue;
            PdfFormattedTextLine valueLine;
            double borderWidth = this.Appearance.BorderWidth;
            // The border is drawn before any text and outside the clip group, so item lines can't
            // paint over it.
            PdfExtensions.DrawRectangleBorder(
                content, boundingBox, this.Appearance.BorderStyle, this.Appearance.BorderDashPattern,
                this.Appearance.BorderColor, borderWidth, false, this.Appearance.BackgroundColor
                );
            if (this.Items.Count > 0)
            {
                // Get a padded clip quad and a padding size to add it back to text lines origin.
                double padding;
                PdfQuad clipBox = this.Appearance.InsetQuad(boundingBox, out padding);
                // A border and padding wider than the widget give a box with no area; then nothing
                // is drawn but background and border.
                if (clipBox.Width > 0 && clipBox.Height > 0)
                {
                    clippedValue = content.Elements.AddGroup();
                    PdfPathContent clipPath = clippedValue.Elements.AddPath();
                    // Add path as a clipping.
                    clipPath.Format.Clip.IsApplied = true;
                    clipPath.AddRectangle(clipBox.Left, clipBox.Bottom, clipBox.Width, clipBox.Height);
                    // Both are copied to arrays once, so the loop checks selection with Contains
                    // over a fixed snapshot instead of reading the field value again for every
                    // line.
                    int[] selection = this.SelectedIndices.ToArray();
                    PdfChoiceFieldItem[] allItems = this.Items.ToArray();
                    PdfFormattedText text = new PdfFormattedText();
                    try
                    {
                        text.TextFormattingMode = PdfTextFormattingMode.Default;
                        text.Font = this.Appearance.GetActualFont();
                        text.Color = this.Appearance.FontColor;
                        double valueTop = clipBox.Top;
                        PdfColor highlightColor = PdfColor.FromRgb(0.600006, 0.756866, 0.854904);
                        // Lines start at TopIndex and are placed downward from the clip top. With
                        // a top of 100, a bottom of 10 and 12-unit lines, origins fall at 88, 76,
                        // down to 4, so eight lines are drawn and the last one is cut off by the
                        // clip.
                        for (int i = this.TopIndex; i < allItems.Length; i++)
                        {
                            if (valueTop <= clipBox.Bottom) break;
                            text.Append(allItems[i].Value);
                            valueLine = text.FormatLine();
                            valueTop -= valueLine.Height;
                            if (selection.Contains(i))
                            {
                                // The highlight is filled before the text of the same line, so the
                                // text stays visible on top of it.
                                PdfExtensions.FillRectangle(
                                    clippedValue,
                                    PdfQuad.FromEdges(clipBox.Left, valueTop, clipBox.Width, valueLine.Height),
                                    highlightColor);
                            }
                            clippedValue.DrawText(valueLine, new PdfPoint(clipBox.Left + padding, valueTop));
                            // The same formatter is reused for each item, so it must be cleared or
                            // the next line would hold the text of the earlier items.
                            text.Clear();
                        }
                    }
                    finally
                    {
                        (text as IDisposable).Dispose();
                    }
                }
            }
            content.EndEdit();
            // Any per-state normal appearances are removed first, so the single form set next is
            // the only normal appearance.
            this.Appearance.Set(PdfAppearanceTrigger.Normal, (ICollection<KeyValuePair<PdfAppearanceState, PdfForm>>)null);
            this.Appearance.Set(form);
        }
        internal static new PdfListBoxField FromDictionary(PdfDictionary dictionary)
        {
            // GetOrCreate receives a factory that builds a new wrapper around the dictionary when
            // it needs one.
            return PdfObjectExtensions.GetOrCreate<PdfListBoxField>(dictionary, () => new PdfListBoxField(dictionary));
        }
        internal static new PdfListBoxField GetParentDictionary()
        {
            // The new dictionary is indirect and is marked as a widget of a choice field. It gets
            // an empty MK dictionary and an NM name made from a new GUID, so each created field
            // has a different name.
            PdfDictionary obj = PdfDictionary.Create();
            obj.MakeIndirect(true);
            obj[PdfName.Subtype] = PdfName.Widget;
            obj[PdfName.FT] = PdfName.Ch;
            obj[PdfName.NM] = PdfString.Create(Guid.NewGuid().ToString());
            obj[PdfName.MK] = PdfDictionary.Create();
            return FromDictionary(obj);
        }

        private sealed class SelectedItemsCollection : ICollection<PdfChoiceFieldItem>
        {
            private readonly PdfListBoxField owner;

            public SelectedItemsCollection(PdfListBoxField owner) { this.owner = owner; }
            /// <summary>
            /// Count enumerates and resolves the whole value each time, so it costs as much as a
            /// full read.
            /// </summary>
            public int Count { get { return this.Values.Count(); } }
            bool ICollection<PdfChoiceFieldItem>.IsReadOnly { get { return false; } }
            public void Add(PdfChoiceFieldItem item)
            {
                // Add locates the item by IndexOf and delegates to SelectedIndices, so it has the
                // same rewrite behavior as adding an index.
                int index = this.owner.Items.IndexOf(item);
                if (index == -1) throw new ArgumentException("item");
                this.owner.SelectedIndices.Add(index);
            }
            public void Clear() { this.owner.WriteValue(null); }
            public bool Contains(PdfChoiceFieldItem item) { return this.Values.Any(i => i.Equals(item)); }
            public void CopyTo(PdfChoiceFieldItem[] array, int index)
            {
                // No bounds check is made; items are written one after another from index, so the
                // array must have room for Count entries.
                foreach (var item in this.Values) array[index++] = item;
            }
            private IEnumerable<PdfChoiceFieldItem> Values
            {
                get
                {
                    var allValue = this.owner.ReadValue();
                    // A single string yields at most the first item whose display value matches
                    // it. An unmatched string yields nothing.
                    if (allValue is string)
                    {
                        int index = PdfObjectExtensions.FindFirstIndex(this.owner.Items, i => string.Equals(i.Value, allValue as string));
                        if (index > -1) yield return this.owner.Items[index];
                        yield break;
                    }
                    string[] values = allValue as string[];
                    if (values != null)
                    {
                        // Names that match no item are dropped, and the indices are sorted. Two
                        // items with the same display value both resolve to the first of them.
                        foreach (int i in values.Select(i => GetValue(i)).Where(i => i > -1).OrderBy(i => i))
                        {
                            yield return this.owner.Items[i];
                        }
                        yield break;
                    }
                    // Only the first /I array found walking up from this field is used. Its
                    // entries are kept in array order, out-of-range ones are skipped, and
                    // duplicates are not removed.
                    PdfArray indices = DictionaryChain.EnumerateParents(this.owner.GetDictionary(), true)
                        .Select(d => DictionaryChain.GetEntryResolved(d, PdfName.I, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }))
                        .OfType<PdfArray>().FirstOrDefault();
                    if (indices != null)
                    {
                        int itemsCount = this.owner.Items.Count;
                        foreach (var index in indices.OfType<PdfInteger>().Select(i => i.Value).Where(i => i >= 0 && i < itemsCount))
                        {
                            yield return this.owner.Items[index];
                        }
                    }
                }
            }
            public IEnumerator<PdfChoiceFieldItem> GetEnumerator() { return this.Values.GetEnumerator(); }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.Values.GetEnumerator(); }
            public bool Remove(PdfChoiceFieldItem item)
            {
                // Removal matches by export value, not by reference or display value, and removes
                // the first matching index from the selection.
                int itemIndex = PdfObjectExtensions.FindFirstIndex(this.owner.Items, i => string.Equals(i.ExportValue, item.ExportValue));
                return itemIndex > -1 && this.owner.SelectedIndices.Remove(itemIndex);
            }
            private int GetValue(string item) { return PdfObjectExtensions.FindFirstIndex(this.owner.Items, i => string.Equals(i.Value, item)); }
        }
        private sealed class SelectedIndicesCollection : ICollection<int>
        {
            private readonly PdfListBoxField owner;

            public SelectedIndicesCollection(PdfListBoxField owner) { this.owner = owner; }
            public int Count { get { return this.Values.Count(); } }
            bool ICollection<int>.IsReadOnly { get { return false; } }
            public void Add(int item)
            {
                int itemsCount = this.owner.Items.Count;
                if (item < 0 || item >= itemsCount) throw new ArgumentOutOfRangeException();
                // The existing indices plus the new one are deduplicated and written as display
                // values. With {1, 3} selected, Add(2) writes the values of items 1, 3 and 2,
                // which read back sorted as 1, 2, 3.
                this.owner.WriteValue(Values.Where(i => i >= 0 && i < itemsCount).Concat(new int[] { item }).Distinct().Select(i => this.owner.Items[i].Value).ToArray());
            }
            /// <summary>
            /// Writing null empties the value, so the next read falls back to any /I array up the
            /// parent chain.
            /// </summary>
            public void Clear() { this.owner.WriteValue(null); }
            public bool Contains(int item) { return this.Values.Any(i => i == item); }
            public void CopyTo(int[] array, int index)
            {
                if (array == null) throw new ArgumentNullException("array");
                foreach (var item in this.Values) array[index++] = item;
            }
            private IEnumerable<int> Values
            {
                get
                {
                    object value = this.owner.ReadValue();
                    // The string array case is checked before the single string case, and both
                    // convert display values to indices through GetValue.
                    if (value is string[])
                    {
                        foreach (int i in ((string[])value).Select(i => GetValue(i)).Where(i => i > -1).OrderBy(i => i))
                        {
                            yield return i;
                        }
                    }
                    else if (value is string) 
                    {
                        int index = PdfObjectExtensions.FindFirstIndex(this.owner.Items, i => string.Equals(i.Value, value as string));
                        if (index > -1) yield return index;
                    }
                    else
                    {
                        // The /I fallback returns raw positions in stored order, unlike the sorted
                        // result of the string-array case.
                        PdfArray indices = DictionaryChain.EnumerateParents(this.owner.GetDictionary(), true)
                            .Select(d => DictionaryChain.GetEntryResolved(d, PdfName.I, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }))
                            .OfType<PdfArray>().FirstOrDefault();
                        if (indices != null)
                        {
                            int itemsCount = this.owner.Items.Count;
                            foreach (var index in indices.OfType<PdfInteger>().Select(i => i.Value).Where(i => i >= 0 && i < itemsCount))
                            {
                                yield return index;
                            }
                        }
                    }
                }
            }
            public IEnumerator<int> GetEnumerator() { return this.Values.GetEnumerator(); }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.Values.GetEnumerator(); }
            public bool Remove(int item)
            {
                // The other selected indices are written back as display values. Removing the last
                // one writes an empty array, not null.
                if (this.Contains(item))
                {
                    int itemsCount = this.owner.Items.Count;
                    this.owner.WriteValue(Values.Where(i => i >= 0 && i < itemsCount && i != item).Distinct().Select(i => this.owner.Items[i].Value).ToArray());
                    return true;
                }
                return false;
            }

            private int GetValue(string item) { return PdfObjectExtensions.FindFirstIndex(this.owner.Items, i => string.Equals(i.Value, item)); }
        }
    }
}
