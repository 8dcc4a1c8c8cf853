namespace SautinSoft.Pdf.Forms
{
    using System;
    using SautinSoft.Pdf.Annotations;
    using SautinSoft.Pdf.Content;
    using SautinSoft.Pdf.Objects;

    /// <summary>
    /// Represents a dropdown field in PDF document.
    /// </summary>    
    public sealed class PdfDropdownField : PdfChoiceField
    {
        private PdfDropdownField(PdfDictionary oa) : 
            base(oa)
        {
        }

        /// <summary>
        /// If set, the field shall have an editable text box in addition to its drop-down list. 
        /// Initial text shall be provided by the field’s value. If clear, 
        /// the field shall not display an editable text box and shall allow only a selection from the list.       
        /// </summary>
        public bool AllowCustomText
        {
            // Bit 19 (262144) is the edit flag of a choice field.
            get => HasFlag(262144);
            set => SetFlag(value, 262144);
        }

        /// <summary>
        /// Gets or sets a value indicating whether text entered in the field shall be spell-checked.
        /// </summary>
        public bool CheckSpelling
        {
            // Bit 23 (4194304) stores "do not spell-check", so both getter and setter negate the
            // value.
            get => !HasFlag(4194304);
            set => SetFlag(!value, 4194304);
        }

        /// <summary>
        /// Indicates the actual type of the field.
        /// </summary>
        public override PdfFieldType FieldType => PdfFieldType.Dropdown;

        /// <summary>
        /// Gets or sets a value indicating whether the field is required.
        /// </summary>
        public bool Required
        {
            // Bit 2 is the required flag shared by all field types.
            get => HasFlag(2);
            set => SetFlag(value, 2);
        }

        /// <summary>
        /// The value of the field expressed as a single text string.
        /// </summary>
        public string Value
        {
            get => (string)ReadValue();
            set => WriteValue(value);
        }

        internal override PdfAnnotation CloneFor(PdfDocument rb)
        {
            appearance2.EndInit();
            var bdd = PdfDropdownField.GetParentDictionary();
            // The new dictionary is bound to the target document before this field's entries are
            // copied into it.
            bdd.GetDictionary().Indirect.SetDocument(rb);
            bdd.CopyFrom(this);
            return bdd;
        }

        internal override void OnPrepare()
        {
            var oa = GetCollection().GetDocument();
            PdfContent content;
            var form = new PdfForm(oa, new PdfSize(Bounds.Width, Bounds.Height));
            content = form.Content;
            form.Content.BeginEdit();
            var wwq = PdfQuad.FromRectangle(form.BoundingBox);
            PdfExtensions.FillRectangle(content, wwq, Appearance.BackgroundColor);
            PdfExtensions.DrawRectangleBorder(content, wwq, Appearance.BorderStyle,
                Appearance.BorderDashPattern, Appearance.BorderColor,
                Appearance.BorderWidth, false, Appearance.BackgroundColor);
            var ulb = SelectedIndex;
            // An index of -1 means nothing is selected, so only the background and border are
            // drawn.
            if (ulb != -1)
            {
                double ayhf;
                var eze = Appearance.InsetQuad(wwq, out ayhf);
                // Text is skipped when the content area has no positive width or height.
                if (eze.Width > 0 && eze.Height > 0)
                {
                    PdfExtensions.DrawClippedText(content, eze, Items[ulb].Value, Appearance.GetFont(),
                       Appearance.FontColor, PdfTextAlignment.Left, 0, false);
                }
            }
            form.Content.EndEdit(false);
            Appearance.Set(PdfAppearanceTrigger.Normal, null);
            Appearance.Set(form);
        }

        internal static PdfDropdownField FromDictionary(PdfDictionary jh)
        {
            return jh.GetOrCreate(() => new PdfDropdownField(jh));
        }

        internal static PdfDropdownField GetParentDictionary()
        {
            var oa = PdfDictionary.Create();
            oa.MakeIndirect(true);
            oa[PdfName.Subtype] = PdfName.Widget;
            oa[PdfName.FT] = PdfName.Ch;
            // Bit 18 (131072) is the combo flag that makes a choice field a drop-down rather than
            // a list box; without it this would be a list box.
            oa[PdfName.Ff] = PdfInteger.Create(131072);
            // A fresh GUID gives each new widget its own annotation name.
            oa[PdfName.NM] = PdfString.Create(Guid.NewGuid().ToString());
            oa[PdfName.MK] = PdfDictionary.Create();
            return FromDictionary(oa);
        }
    }
}
