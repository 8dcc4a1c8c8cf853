/*
 * Wraps a PDF text field dictionary (Dict) and exposes its options as properties backed by flag
 * bits through HasFlag and SetFlag. The MaxLen entry and the V value are looked up through the
 * dictionary chain that DictionaryChain.EnumerateParents yields. MaxLen serves both the character
 * limit and the comb layout. Setters that change layout call appearance2.BeginInit, and WriteValue
 * refreshes the appearances of the dictionary that holds the value or of its kids. OnPrepare
 * rebuilds the normal appearance from the background, the border and either comb cells or clipped
 * text.
 */
namespace SautinSoft.Pdf.Forms
{
    using SautinSoft.Pdf.Annotations;
    using SautinSoft.Pdf.Content;
    using SautinSoft.Pdf.Objects;
    using SautinSoft.Pdf.Text;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Represents a text box that the user can type text into.
    /// </summary>
    public sealed class PdfTextField : PdfVariableTextField
    {
        /// <summary>
        /// Dict aliases the inherited cnx field dictionary; every entry this class reads or writes
        /// goes through it.
        /// </summary>
        private PdfDictionary Dict => cnx;

        #region Constructors

        /// <summary>
        /// Private, so instances are obtained through FromDictionary.
        /// </summary>
        private PdfTextField(PdfDictionary dict)
            : base(dict)
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets a flag indicating whether another data format such as rich text is supported.
        /// </summary>
        public bool AllowRichTextFormat
        {
            get
            {
                return this.HasFlag(0x2000000);
            }
            set
            {
                this.SetFlag(value, 0x2000000);
            }
        }

        /// <summary>
        /// Gets or sets a flag specifying whether to check the spelling of the text field.
        /// </summary>
        public bool CheckSpelling
        {
            get
            {
                // The flag is inverted: a set bit means spell checking is off, so the getter
                // negates it and the setter stores !value. Setting CheckSpelling to false sets
                // 0x400000.
                return !this.HasFlag(0x400000);
            }
            set
            {
                this.SetFlag(!value, 0x400000);
            }
        }

        /// <summary>
        /// Gets or sets the number of equally spaced separators that test entry will be divided into. Setting this value to non-null value requires the <see cref="Forms.PdfTextField.MultiLine" />, <see cref="Forms.PdfTextField.Password" />, <see cref="Forms.PdfTextField.UsedForFileSelection" /> properties to be false.
        /// </summary>
        /// <value><c>null</c> if field is not a comb text field; otherwise a number of equally spaced separators that text
        /// entry will be divided into.</value>
        public int? CombOfCharacters
        {
            get
            {
                // A comb count exists only while the comb flag is set; then the first integer
                // MaxLen found along the chain is returned. With the flag set but no integer
                // MaxLen, the result is null, so the field reads as not a comb.
                if (this.HasFlag(0x1000000))
                {
                    var r = DictionaryChain.EnumerateParents(this.Dict, true)
                        .Select(dict => DictionaryChain.GetEntryResolved(dict, PdfName.MaxLen, true, new[] { PdfBasicObjectType.Number }))
                        .OfType<PdfInteger>()
                        .FirstOrDefault();
                    if (r != null)
                    {
                        return r.Value;
                    }
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    // Clearing turns the flag off and removes MaxLen from the first dictionary in
                    // the chain that has it, which may be an ancestor rather than this field's own
                    // dictionary.
                    this.SetFlag(false, 0x1000000);
                    DictionaryChain.EnumerateParents(this.Dict, true).FirstOrDefault(dict => dict.ContainsKey(PdfName.MaxLen))?.Remove(PdfName.MaxLen);
                }
                else
                {
                    // The check runs before any flag or entry changes, so a rejected set leaves
                    // the dictionary untouched.
                    if (this.MultiLine || this.Password || this.UsedForFileSelection)
                    {
                        throw new InvalidOperationException(StringLookup.GetString(-1718225769));
                    }

                    // MaxLen is overwritten where one already exists in the chain; otherwise it
                    // goes to the instance's parent dictionary if there is one, else to this
                    // field's own dictionary.
                    this.SetFlag(true, 0x1000000);
                    (DictionaryChain.EnumerateParents(this.Dict, true).FirstOrDefault(dict => dict.ContainsKey(PdfName.MaxLen))
                    ?? base.GetParentDictionary() ?? this.Dict)[PdfName.MaxLen] = PdfInteger.Create(value.Value);
                }
                // Both branches end here, as the other layout-affecting setters do.
                this.appearance2.BeginInit();
            }
        }

        /// <summary>
        /// Gets the type of this field: Text.
        /// </summary>
        public override PdfFieldType FieldType
        {
            get
            {
                return PdfFieldType.Text;
            }
        }

        /// <summary>
        /// Gets or sets the limit of character entries, if specified. Specify null if the entries are unlimited. Setting this value does not affect existing entries.
        /// </summary>
        public int? LimitOfCharacters
        {
            get
            {
                // Unlike CombOfCharacters, this reads MaxLen whatever the comb flag says and
                // returns the first value found along the chain, or null when no dictionary has
                // one.
                var v = DictionaryChain.EnumerateParents(this.Dict, true)
                    .Select(dict => (PdfInteger)DictionaryChain.GetEntryResolved(dict, PdfName.MaxLen, true, new[] { PdfBasicObjectType.Number }))
                    .OfType<PdfNumber>()
                    .FirstOrDefault() as PdfInteger;

                if (v == null)
                {
                    return null;
                }
                return v.Value;
            }
            set
            {
                // Any set clears the comb flag, even one that writes a value. The two properties
                // share MaxLen: after CombOfCharacters = 10 and then LimitOfCharacters = 10,
                // MaxLen stays 10 but CombOfCharacters reads null.
                this.SetFlag(false, 0x1000000);

                // The dictionary that already holds MaxLen is reused, so a limit inherited from an
                // ancestor is changed or removed at that ancestor.
                var me = DictionaryChain.EnumerateParents(this.Dict, true).FirstOrDefault(dict => dict.ContainsKey(PdfName.MaxLen));
                if (value == null)
                {
                    me?.Remove(PdfName.MaxLen);
                }
                else
                {
                    if (me == null)
                    {
                        me = base.GetParentDictionary() ?? this.Dict;
                    }
                    me[PdfName.MaxLen] = PdfInteger.Create(value.Value);
                }
                this.appearance2.BeginInit();
            }
        }

        /// <summary>
        /// Gets or sets the flag showing that a text can be with more than one text line.
        /// </summary>
        public bool MultiLine
        {
            get
            {
                return this.HasFlag(0x1000);
            }
            set
            {
                // Returning early on an unchanged value skips the SetFlag call and the
                // appearance2.BeginInit call.
                if (value == this.MultiLine)
                {
                    return;
                }

                this.SetFlag(value, 0x1000);
                this.appearance2.BeginInit();
            }
        }

        /// <summary>
        /// Gets or sets the flag showing that the field holds a password that should not be displayed as typed.
        /// </summary>
        public bool Password
        {
            get
            {
                return this.HasFlag(0x2000);
            }
            set
            {
                if (value == this.Password)
                {
                    return;
                }

                this.SetFlag(value, 0x2000);
                this.appearance2.BeginInit();
            }
        }

        /// <summary>
        /// Gets or sets a flag specifying whether the field must have a value.
        /// </summary>
        public bool Required
        {
            get
            {
                return this.HasFlag(2);
            }
            set
            {
                this.SetFlag(value, 2);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the field scrolls to accommodate more text than fits within its bounds.
        /// </summary>
        public bool ScrollLongText
        {
            get
            {
                // Inverted like CheckSpelling: the stored bit marks that scrolling is off.
                return !this.HasFlag(0x800000);
            }
            set
            {
                this.SetFlag(!value, 0x800000);
            }
        }

        /// <summary>
        /// Gets or sets a flag showing that a text is used for selecting a file.
        /// </summary>
        public bool UsedForFileSelection
        {
            get
            {
                return this.HasFlag(0x100000);
            }
            set
            {
                this.SetFlag(value, 0x100000);
            }
        }

        /// <summary>
        /// Gets or sets the string of text that is currently entered.
        /// </summary>
        public string Value
        {
            get
            {
                // ReadValue yields a string or null, so any other object also reads as null.
                return this.ReadValue() as string;
            }
            set
            {
                this.WriteValue(value);
            }
        }
        /// <summary>
        /// When this dictionary lacks MaxLen, the first value found among its ancestors only (the
        /// false argument) is copied down, and only if it is a PdfInteger. The base entries are
        /// ensured afterwards.
        /// </summary>
        internal override void EnsureFieldEntries()
        {
            if (!this.Dict.ContainsKey(PdfName.MaxLen))
            {
                var r = DictionaryChain.EnumerateParents(this.Dict, false)
                    .Select(sp => DictionaryChain.GetEntryResolved(sp, PdfName.MaxLen, true, new[] { PdfBasicObjectType.Number }))
                    .Where(o => o != null)
                     .FirstOrDefault();
                var v = r as PdfInteger;
                if (v != null)
                {
                    this.Dict[PdfName.MaxLen] = v;
                }
            }
            base.EnsureFieldEntries();
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// After the base move, this field's own integer MaxLen is pushed up to the parent unless
        /// some dictionary in the parent's chain already has one. The local entry is removed in
        /// both cases, so an existing ancestor value wins.
        /// </summary>
        private protected override void MoveInheritedEntries(PdfDictionary parent)
        {
            base.MoveInheritedEntries(parent);

            var v = DictionaryChain.GetEntryResolved(this.Dict, PdfName.MaxLen, true, new[] { PdfBasicObjectType.Number }) as PdfInteger;
            if (v != null)
            {
                if (!DictionaryChain.EnumerateParents(parent, true).Any(dict => dict.ContainsKey(PdfName.MaxLen)))
                {
                    parent[PdfName.MaxLen] = v;
                }

                this.Dict.Remove(PdfName.MaxLen);
            }
        }

        private protected override void CopyFrom(PdfAnnotation siblingAnnot)
        {
            base.CopyFrom(siblingAnnot);
            // The sibling's MaxLen is resolved through its own chain and written directly onto
            // this annotation's dictionary, replacing any value here.
            var v = DictionaryChain.EnumerateParents(PdfObjectExtensions.GetDictionary(siblingAnnot), true)
                       .Select(dict => DictionaryChain.GetEntryResolved(dict, PdfName.MaxLen, true, new[] { PdfBasicObjectType.Number }))
                       .OfType<PdfInteger>().FirstOrDefault();
            if (v != null)
            {
                PdfObjectExtensions.GetDictionary(this)[PdfName.MaxLen] = v;
            }
        }

        /// <summary>
        /// appearance2.EndInit runs first. A fresh indirect widget dictionary is then bound to the
        /// target document before this field's state is copied onto it.
        /// </summary>
        internal override PdfAnnotation CloneFor(PdfDocument document)
        {
            this.appearance2.EndInit();
            var r = PdfTextField.GetParentDictionary();
            PdfObjectExtensions.GetDictionary(r).Indirect.SetDocument(document);
            r.CopyFrom(this);
            return r;
        }

        internal override void OnPrepare()
        {
            // The appearance form is sized to the field bounds, so all drawing below works in the
            // form's own bounding box rather than page coordinates.
            var ap = new PdfForm(this.GetCollection().GetDocument(), new PdfSize(this.Bounds.Width, this.Bounds.Height));
            var appBuilder = ap.Content;
            appBuilder.BeginEdit();

            var boundingBox = PdfQuad.FromRectangle(ap.BoundingBox);

            // Background and border are drawn before any text so the text is painted over them.
            PdfExtensions.FillRectangle(appBuilder, boundingBox, this.Appearance.BackgroundColor);

            PdfExtensions.DrawRectangleBorder(appBuilder, boundingBox, this.Appearance.BorderStyle, this.Appearance.BorderDashPattern, this.Appearance.BorderColor, this.Appearance.BorderWidth, false, this.Appearance.BackgroundColor);

            if (!string.IsNullOrEmpty(this.Value))
            {
                // A positive comb count selects cell layout; a null or zero count falls through to
                // ordinary text. Example: a box 100 wide with 5 combs gives cells 20 wide.
                var cb = this.CombOfCharacters ?? 0;

                if (cb > 0)
                {
                    var charCount = cb;
                    var width = boundingBox.Width / charCount;
                    var borderWidth = this.Appearance.BorderWidth;
                    if (this.Appearance.BorderStyle == PdfBorderStyle.Solid && borderWidth > 0)
                    {
                        if (this.Appearance.BorderColor.HasValue)
                        {
                            var left = boundingBox.Left + width;
                            // There are charCount - 1 divider lines, drawn between cells and not
                            // at the outer edges: with 5 cells the lines sit at Left+20, +40, +60
                            // and +80. They are drawn only for a solid border with positive width
                            // and a set color.
                            for (var i = 1; i < charCount; ++i)
                            {
                                var path = appBuilder.Elements.AddPath();
                                path.BeginSubpath(left, boundingBox.Bottom).LineTo(left, boundingBox.Top);

                                path.Format.Stroke.Color = this.Appearance.BorderColor.Value;
                                path.Format.Stroke.Width = borderWidth;
                                path.Format.Stroke.IsApplied = true;
                                left += width;
                            }
                        }
                    }

                    // The glyphs are wrapped in a marked-content sequence whose tag comes from
                    // StringLookup; AddMarkEnd closes it after the loop.
                    appBuilder.Elements.AddMarkStart(new Content.Marked.PdfContentMarkTag(StringLookup.GetString(-1718231310)));

                    // A rectangle covering the whole box is added inside a new group and marked as
                    // a clip.
                    var p = appBuilder.Elements.AddGroup().Elements.AddPath();
                    p.AddRectangle(boundingBox.Left, boundingBox.Bottom, boundingBox.Width, boundingBox.Height);
                    p.Format.Clip.IsApplied = true;
                    using (PdfFormattedText ft = new PdfFormattedText())
                    {
                        ft.TextFormattingMode = Content.PdfTextFormattingMode.Default;
                        ft.Font = this.Appearance.GetFont();
                        ft.Color = this.Appearance.FontColor;
                        ft.LineHeight = this.Appearance.LineHeight;

                        var chars = this.Value.ToCharArray();
                        // Only the first charCount characters are drawn; any extra characters of
                        // Value are ignored.
                        var length = Math.Min(chars.Length, charCount);
                        var left = boundingBox.Left;
                        for (var i = 0; i < length; ++i)
                        {
                            ft.Clear().Append(chars[i].ToString());
                            // Each character is centered in its cell both ways. Example: a 20-wide
                            // cell with a glyph 8 wide puts x at left + 6.
                            appBuilder.DrawText(ft, new PdfPoint(left + (width - ft.Width) / 2,
                                boundingBox.Bottom + (boundingBox.Height - ft.Height) / 2));

                            left += width;
                        }
                    }

                    appBuilder.Elements.AddMarkEnd();
                }
                else
                {
                    var borderWidth = 0.0;
                    // InsetQuad returns the inner bounds and reports a border width through the
                    // out parameter. That width is removed again on every side, clamped at zero.
                    // Example: inner bounds 100 by 20 with border 1 give Left+1, Bottom+1, width
                    // 98 and height 18 as the values passed to FromEdges.
                    var innerBounds = this.Appearance.InsetQuad(boundingBox, out borderWidth);
                    var actualInnerBounds = PdfQuad.FromEdges(innerBounds.Left + borderWidth,
                        innerBounds.Bottom + borderWidth,
                        Math.Max(0, innerBounds.Width - borderWidth * 2),
                        Math.Max(0, innerBounds.Height - borderWidth * 2));

                    // When the inset leaves no area, no text is drawn and the appearance keeps
                    // only its background and border.
                    if (actualInnerBounds.Width > 0 && actualInnerBounds.Height > 0)
                    {
                        // MultiLine is passed through, so the field's multi-line flag reaches the
                        // text drawing routine.
                        PdfExtensions.DrawClippedText(appBuilder, actualInnerBounds, this.Value, this.Appearance.GetFont(),
                            this.Appearance.FontColor, this.Appearance.TextAlignment,
                            this.Appearance.LineHeight, this.MultiLine);
                    }
                }
            }

            appBuilder.EndEdit();

            // Existing normal-appearance states are cleared before the new form is set as the
            // appearance.
            this.Appearance.Set(PdfAppearanceTrigger.Normal, null as ICollection<KeyValuePair<PdfAppearanceState, PdfForm>>);
            this.Appearance.Set(ap);
        }

        private protected override object ReadValue()
        {
            // A string V is returned through ToString. A stream V is decoded in full and its bytes
            // are turned into text by PdfString.DecodeBytes. Any other V, or none, gives null.
            var v = base.ReadValue();
            var vs = v as PdfString;
            if (vs != null)
            {
                return vs.ToString();
            }

            var vg = v as PdfStream;
            if (vg != null)
            {
                using (var s = vg.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
                {
                    var buffer = new byte[s.Length];
                    s.Read(buffer, 0, buffer.Length);
                    return PdfString.DecodeBytes(buffer);
                }
            }

            return null;
        }

        private protected override void WriteValue(object valueObject)
        {
            var value = valueObject as String;
            // The first dictionary in the chain whose V resolves to a string or a stream is paired
            // with that V; all writes go to that dictionary so widgets sharing an inherited value
            // stay consistent.
            var vd = DictionaryChain.EnumerateParents(this.Dict, true)
                        .Select(d =>
                        {
                            var o = DictionaryChain.GetEntryResolved(d, PdfName.V, true, new[] { PdfBasicObjectType.String, PdfBasicObjectType.Stream });
                            return o != null ? new Pair<PdfDictionary, PdfBasicObject>(d, o) : null;
                        })
                        .Where(v => v != null)
                        .FirstOrDefault();
            PdfDictionary dict;
            if (vd != null)
            {
                if (value != null)
                {
                    // A string V is replaced by a new PdfString. A stream V keeps its stream
                    // object, and its decoded data is written as UTF-16BE bytes.
                    if (vd.Second() is PdfString)
                    {
                        vd.First()[PdfName.V] = PdfString.Create(value);
                    }

                    var vdv = vd.Second() as PdfStream;
                    if (vdv != null)
                    {
                        using (var s = vdv.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                        {
                            var bytes = PdfEncoding.UTF16BE.GetBytes(value);
                            s.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                else
                {
                    // A null value removes V only from the dictionary where it was found.
                    vd.First().Remove(PdfName.V);
                }

                dict = vd.First();
            }
            else if (value != null)
            {
                // With no V anywhere, the new string goes to the instance's parent dictionary if
                // there is one, else to this field's own dictionary.
                dict = base.GetParentDictionary() ?? this.Dict;

                var pdfString = PdfString.Create(value);
                dict[PdfName.V] = pdfString;
            }
            else
            {
                // A null value with no existing V changes nothing, so no appearance is refreshed.
                return;
            }

            // When the value lives in this field's own dictionary, only its appearance is
            // refreshed. Otherwise every kid field of the holding dictionary is refreshed, so each
            // widget sharing the value is redrawn.
            if (dict == this.Dict)
            {
                this.Appearance.Refresh();
            }
            else
            {
                foreach (PdfField field in PdfFieldCollection.EnumerateKids(dict))
                {
                    field.Appearance.Refresh();
                }
            }
        }

        internal static PdfTextField FromDictionary(PdfDictionary dict)
        {
            // GetOrCreate receives a factory that wraps the dictionary in a new PdfTextField.
            return PdfObjectExtensions.GetOrCreate<PdfTextField>(dict, () => new PdfTextField(dict));
        }

        /// <summary>
        /// Builds a new indirect dictionary set up as a text widget: Subtype Widget, FT Tx, an NM
        /// string from a new GUID so each one differs, and an empty MK dictionary. It returns that
        /// dictionary wrapped as a field; CloneFor uses it as the clone target.
        /// </summary>
        internal static PdfTextField GetParentDictionary()
        {
            var r = PdfDictionary.Create();
            ((PdfBasicContainer)r).MakeIndirect(true);
            r[PdfName.Subtype] = PdfName.Widget;
            r[PdfName.FT] = PdfName.Tx;
            r[PdfName.NM] = PdfString.Create(Guid.NewGuid().ToString());
            r[PdfName.MK] = PdfDictionary.Create();
            return PdfTextField.FromDictionary(r);
        }

        #endregion Methods

    }
}
