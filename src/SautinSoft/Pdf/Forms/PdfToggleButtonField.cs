/*
 * Handles checkbox and radio button fields whose per-widget export values live in an Opt array,
 * either on the widget itself or on the nearest parent field that has one, indexed by the widget's
 * position in its parent's Kids array. GetParentDictionary finds that position, and every other
 * method uses it to choose between the widget's own one-entry Opt and the parent's shared Opt.
 * EnsureFieldEntries moves a parent entry onto the widget, while MoveInheritedEntries moves it
 * back to the parent. CopyFrom brings V, DV and the export value over from another annotation into
 * this document. Subclasses supply the checked state.
 */
using System;
using System.Linq;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
    public abstract class PdfToggleButtonField : PdfField
    {
        /// <summary>
        /// Builds the appearance object before any member reads Appearance, which casts appearance2
        /// to PdfToggleButtonAppearance.
        /// </summary>
        private protected PdfToggleButtonField(PdfDictionary parentField, string name)
            : base(parentField)
        {
            this.appearance2 = new PdfToggleButtonAppearance(this, name);
        }


        public PdfToggleButtonAppearance Appearance => (PdfToggleButtonAppearance)this.appearance2;

        /// <summary>
        /// Every Opt read or write in this class goes through this dictionary, which returns cnx.
        /// </summary>
        private PdfDictionary widget => cnx;

        private protected abstract bool IsChecked();

        private protected abstract void SetChecked(bool value);

        /// <summary>
        /// Checkbox and radio button fields have two states - checked and unchecked. This property indicates whether appropriate checkbox field is currently checked.
        /// Similarly to checkbox fields, radio button fields should be typically checked or unchecked via "Checked" property. But there also exists an "Value" property which may be used for radio button fields.
        /// </summary>
        public bool Checked
        {
            get => this.IsChecked();
            set => this.SetChecked(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether a value for the field must be specified before processing the containing form.
        /// </summary>
        public bool Required
        {
            get => this.HasFlag(2);
            set => this.SetFlag(value, 2);
        }

        /// <summary>
        /// Casts whatever ReadValue returns to string, so the getter returns null when ReadValue
        /// returns null.
        /// </summary>
        public string Value
        {
            get => (string)this.ReadValue();
            set => this.WriteValue(value);
        }

        /// <summary>
        /// Returns the index of this widget's indirect reference in the parent's Kids array. It
        /// returns -1 when the parent has no Kids array, and null when there is no parent.
        /// </summary>
        private protected int? GetParentDictionary()
        {
            var formFieldDictionary = (PdfDictionary) base.GetParentDictionary();
            if (formFieldDictionary != null)
            {
                var kids = (PdfArray)DictionaryChain.GetEntryResolved(formFieldDictionary, PdfName.Kids, true, PdfBasicObjectType.Array);
                if (kids != null)
                {
                    return kids.IndexOf(this.widget.Indirect);
                }
                return -1;
            }
            return null;
        }

        /// <summary>
        /// Looks first for the widget's own Opt array and uses its first entry; a non-string first
        /// entry gives null without falling back to the parent.
        /// </summary>
        private protected string GetExportValue()
        {
            if (DictionaryChain.GetEntryResolved(this.widget, PdfName.Opt, true, PdfBasicObjectType.Array) is PdfArray widgetOpt)
            {
                if (ObjectEnumerations.GetResolvedItem(widgetOpt, 0, true, PdfBasicObjectType.String) is not PdfString valuePdfString)
                {
                    return null;
                }
                return valuePdfString.ToString();
            }

            // A lifted comparison, so a null index (no parent) fails the test just like -1.
            var stateIndex = this.GetParentDictionary();
            if (stateIndex > -1)
            {
                // The Opt array comes from the nearest ancestor that has one, not necessarily the
                // direct parent.
                var parentOpt = DictionaryChain.EnumerateParents(this.widget, false).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Opt, true, PdfBasicObjectType.Array)).OfType<PdfArray>().FirstOrDefault();
                if (parentOpt != null)
                {
                    if (ObjectEnumerations.GetResolvedItem(parentOpt, stateIndex.Value, true, PdfBasicObjectType.String) is PdfString valuePdfString)
                    {
                        return valuePdfString.ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stores an export value for this widget and throws ArgumentNullException for both null
        /// and empty strings.
        /// </summary>
        private protected void TrySetName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(nameof(value));
            }

            var stateIndex = this.GetParentDictionary();
            if (stateIndex > -1)
            {
                var parentOpt = DictionaryChain.EnumerateParents(this.widget, false).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Opt, true, PdfBasicObjectType.Array)).OfType<PdfArray>().FirstOrDefault();
                // A new Opt array is attached to the direct parent, even though the search above
                // walks further up.
                if (parentOpt == null)
                {
                    parentOpt = PdfArray.Create();
                    base.GetParentDictionary()[PdfName.Opt] = parentOpt;
                }

                // Drops any Opt of the widget's own so that only the parent's Opt entry supplies
                // the value.
                this.widget.Remove(PdfName.Opt);

                // Pads the array with unique placeholders so the index exists. For index 2 and an
                // empty array, the loop adds "ItemValue 1", "ItemValue 2" and "ItemValue 3". Each
                // pass restarts the counter and skips any name already present.
                while (stateIndex.Value >= parentOpt.Count)
                {
                    PdfString NaaaaameString = null;
                    int i = 0;
                    do
                    {
                        NaaaaameString = PdfString.Create(string.Format("ItemValue {0}", ++i));
                    }
                    while (parentOpt.Any(e => NaaaaameString.Equals(e)));

                    parentOpt.Add(NaaaaameString);
                }

                parentOpt[stateIndex.Value] = PdfString.Create(value);
            }
            else
            {
                // Used when the widget has no parent or is not listed in the parent's Kids array,
                // so a one-entry Opt goes on the widget itself.
                this.widget[PdfName.Opt] = PdfArray.Create(PdfString.Create(value));
            }
        }

        /// <summary>
        /// Only acts when the widget lacks Opt. It then copies its entry from the parent's Opt, if
        /// the index is in range, and removes that entry.
        /// </summary>
        internal override void EnsureFieldEntries()
        {
            if (!this.widget.ContainsKey(PdfName.Opt))
            {
                var stateIndex = this.GetParentDictionary();
                if (stateIndex > -1)
                {
                    var parentOpt = DictionaryChain.EnumerateParents(this.widget, false).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Opt, true, PdfBasicObjectType.Array)).OfType<PdfArray>().FirstOrDefault();
                    if (parentOpt != null && stateIndex < parentOpt.Count)
                    {
                        var opt = ObjectEnumerations.GetResolvedItem(parentOpt, stateIndex.Value, true, PdfBasicObjectType.String);
                        // RemoveAt shifts every later entry down by one, so the entries no longer
                        // line up with the higher Kids positions.
                        parentOpt.RemoveAt(stateIndex.Value);
                        if (opt is PdfString optString)
                        {
                            this.widget[PdfName.Opt] = PdfArray.Create(optString);
                        }
                    }
                }
            }

            base.EnsureFieldEntries();
        }

        /// <summary>
        /// Runs after the base move. When the widget is a kid of its parent, it takes the widget's
        /// own export value and places it in the parent's Opt.
        /// </summary>
        private protected override void MoveInheritedEntries(PdfDictionary parentField)
        {
            base.MoveInheritedEntries(parentField);

            // GetValueOrDefault(-1) makes a missing parent fail this test.
            if (this.GetParentDictionary().GetValueOrDefault(-1) > -1)
            {
                PdfString optString = null;
                var widgetOpt = DictionaryChain.GetEntryResolved(this.widget, PdfName.Opt, true, PdfBasicObjectType.Array) as PdfArray;
                if (widgetOpt != null)
                {
                    this.widget.Remove(PdfName.Opt);
                    optString = (PdfString) ObjectEnumerations.GetResolvedItem(widgetOpt, 0, true, PdfBasicObjectType.String);
                }

                // If no ancestor has Opt, a new array is created on parentField.
                var parentOpt = DictionaryChain.EnumerateParents(this.widget, false).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Opt, true, PdfBasicObjectType.Array)).OfType<PdfArray>().FirstOrDefault();
                if (parentOpt == null)
                {
                    parentOpt = PdfArray.Create();
                    parentField[PdfName.Opt] = parentOpt;
                }

                // With no value from the widget, a placeholder name not yet in the array is
                // generated, starting at "ItemValue 1".
                if (optString == null)
                {
                    int i = 0;
                    do
                    {
                        optString = PdfString.Create(string.Format("ItemValue {0}", ++i));
                    }
                    while (parentOpt.Any(e => optString.Equals(e)));
                }
                // The value is appended at the end of the array, not placed at the widget's Kids
                // index.
                parentOpt.Add(optString);
            }
        }

        /// <summary>
        /// pageAnnot must be a PdfToggleButtonField, or the cast further down throws
        /// InvalidCastException.
        /// </summary>
        private protected override void CopyFrom(PdfAnnotation pageAnnot)
        {
            base.CopyFrom(pageAnnot);

            var recipientDoc = ((PdfBasicContainer)this.widget).GetDocument();

            // Takes the first V found on the source annotation or its ancestors. Container values
            // are adopted into this document and made indirect, while simple values are assigned
            // as they are.
            var v = DictionaryChain.EnumerateParents(pageAnnot.GetDictionary(), true).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.V, true)).OfType<PdfBasicObject>().FirstOrDefault();
            if (v != null)
            {
                this.GetDictionary()[PdfName.V] = v is PdfBasicContainer vContainer ? PdfObjectExtensions2.AdoptContainer(vContainer, recipientDoc).MakeIndirect(false) : v;
            }

            var dv = DictionaryChain.EnumerateParents(pageAnnot.GetDictionary(), true).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.DV, true)).OfType<PdfBasicObject>().FirstOrDefault();
            if (dv != null)
            {
                this.GetDictionary()[PdfName.DV] = dv is PdfBasicContainer dvContainer ? PdfObjectExtensions2.AdoptContainer(dvContainer, recipientDoc).MakeIndirect(false) : dv;
            }

            // A source Opt array is adopted as a whole and ends the copy, so the parent lookup
            // below is skipped.
            if (DictionaryChain.GetEntryResolved(pageAnnot.GetDictionary(), PdfName.Opt, true, PdfBasicObjectType.Array) is PdfArray optArray)
            {
                this.widget[PdfName.Opt] = PdfObjectExtensions2.AdoptContainer(optArray, recipientDoc).MakeIndirect(false);
                return;
            }

            var stateIndex = ((PdfToggleButtonField)pageAnnot).GetParentDictionary();
            if (stateIndex > -1)
            {
                var parentOpt = DictionaryChain.EnumerateParents(pageAnnot.GetDictionary(), false).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Opt, true, PdfBasicObjectType.Array)).OfType<PdfArray>().FirstOrDefault();
                // Out-of-range indexes and non-string entries leave the widget without Opt.
                if (parentOpt != null && stateIndex < parentOpt.Count)
                {
                    if (ObjectEnumerations.GetResolvedItem(parentOpt, stateIndex.Value, true, PdfBasicObjectType.String) is PdfString valuePdfString)
                    {
                        this.widget[PdfName.Opt] = PdfArray.Create(valuePdfString);
                    }
                }
            }
        }
    }
}
