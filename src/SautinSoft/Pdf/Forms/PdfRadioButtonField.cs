/*
 * Models a radio-button widget field on top of the toggle-button base, keeping the PDF value (V)
 * and appearance state (AS) entries consistent across the field, its parent and its sibling kids.
 * A selection is stored as a name: this widget's first non-Off normal appearance state becomes V,
 * on the parent when siblings exist or on cnx otherwise. Each widget's AS is set to that name or
 * to Off. SetChecked, MoveInheritedEntries and EnsureFieldEntries move V between these
 * dictionaries, while ReadValue and WriteValue map between kid positions and the strings of an
 * inherited Opt array. BuildAppearance draws the checked and Off forms per trigger, and OnPrepare
 * runs it for Normal and then Down.
 */
namespace SautinSoft.Pdf.Forms
{
    using SautinSoft.Pdf.Annotations;
    using SautinSoft.Pdf.Content;
    using SautinSoft.Pdf.Objects;
    using System;
    using System.Linq;

    /// <summary>
    /// Represents PDF radio button (a widget annotation that selected as part of radio buttons set) form field.
    /// </summary>
    public sealed class PdfRadioButtonField : PdfToggleButtonField
    {
        /// <summary>
        /// Only the dictionary and a string from StringLookup.Z are passed on to the toggle-button
        /// base; the same looked-up string is compared with Appearance.Style in BuildAppearance.
        /// </summary>
        private PdfRadioButtonField(PdfDictionary dictionary) : base(dictionary, StringLookup.Z(-1718223285))
        {
        }

        /// <summary>
        /// Gets or sets choice value.
        /// </summary>
        public string Choice
        {
            get => GetExportValue();
            set => TrySetName(value);
        }

        /// <summary>
        /// Gets the type of the form field.
        /// </summary>
        public override PdfFieldType FieldType => PdfFieldType.RadioButton;

        /// <summary>
        /// For a set of radio fields that have the same export value, setting this flag causes all fields in the set to
        /// be selected/deselected in unison. Has no effect for a single field.
        /// </summary>
        public bool SelectedInUnison
        {
            // Bit 1 << 25 is the RadiosInUnison field flag of the PDF standard; SetChecked reads
            // it to decide which siblings share the new on-state.
            get => HasFlag(1 << 25);
            set => SetFlag(value, 1 << 25);
        }

        /// <summary>
        /// Runs only when the field reports Checked but cnx has no V of its own: the value
        /// base.ReadValue returns is copied into cnx. Unless the set selects in unison, the first
        /// dictionary from EnumerateParents(cnx, false) that holds V loses it, so the value is no
        /// longer kept on both levels.
        /// </summary>
        internal override void EnsureFieldEntries()
        {
            if (Checked && !cnx.ContainsKey(PdfName.V))
            {
                var name = base.ReadValue() as PdfName;
                if (name != null)
                {
                    cnx[PdfName.V] = name;
                }

                if (!SelectedInUnison)
                {
                    var dictionary = DictionaryChain.EnumerateParents(cnx, false)
                        .FirstOrDefault(d => d.ContainsKey(PdfName.V));
                    dictionary?.Remove(PdfName.V);
                }
            }
            base.EnsureFieldEntries();
        }

        private protected override void MoveInheritedEntries(PdfDictionary parent)
        {
            // The checked state is read before any renaming or moving, because
            // base.MoveInheritedEntries and the V/DV removals below change what IsChecked would
            // see.
            var allChoices = IsChecked();
            var currentFields = PdfFieldCollection.EnumerateKids(parent).ToArray();
            var traditionallyDisabled = false;

            // The on-state name is the first Normal appearance key that is not Off; null when the
            // widget has only an Off state.
            var choice = Appearance.Get(PdfAppearanceTrigger.Normal)
                .Where(x => x.Key != PdfAppearanceState.Off)
                .Select(x => x.Key.GetValue())
                .FirstOrDefault();
            // A new name is needed when there is no on-state or when another kid of the parent
            // already uses it, so the selection stays unambiguous. Numbering starts at the kid
            // count and rises until free: with three kids whose states include 3, the loop tries 3
            // and then settles on 4.
            if (string.IsNullOrEmpty(choice) ||
                currentFields.SelectMany(f => f.Appearance.Get(PdfAppearanceTrigger.Normal))
                .Any(x => string.Equals(x.Key.GetValue(), choice)))
            {
                traditionallyDisabled = true;

                var num = currentFields.Length;
                do
                {
                    choice = num.ToString();
                    ++num;
                }
                while (currentFields.SelectMany(f => f.Appearance.Get(PdfAppearanceTrigger.Normal))
                    .Any(x => string.Equals(x.Key.GetValue(), choice)));
            }

            if (traditionallyDisabled)
            {
                // Every non-Off key in the Normal, Down and Rollover dictionaries is re-keyed to
                // the new name while keeping its form, so all triggers agree on the state name;
                // Off keys are set back unchanged.
                var state = new PdfAppearanceState(choice);
                foreach (var form in Appearance.Get(PdfAppearanceTrigger.Normal))
                {
                    Appearance.Set(PdfAppearanceTrigger.Normal, PdfAppearanceState.Off.Equals(form.Key) ? PdfAppearanceState.Off : state, form.Value);
                }
                foreach (var form in Appearance.Get(PdfAppearanceTrigger.Down))
                {
                    Appearance.Set(PdfAppearanceTrigger.Down, PdfAppearanceState.Off.Equals(form.Key) ? PdfAppearanceState.Off : state, form.Value);
                }
                foreach (var form in Appearance.Get(PdfAppearanceTrigger.Rollover))
                {
                    Appearance.Set(PdfAppearanceTrigger.Rollover, PdfAppearanceState.Off.Equals(form.Key) ? PdfAppearanceState.Off : state, form.Value);
                }
            }

            base.MoveInheritedEntries(parent);
            // V and DV are dropped from cnx after the base call, so that afterwards the value
            // lives on the parent chain rather than on this widget.
            cnx.Remove(PdfName.V);
            cnx.Remove(PdfName.DV);

            if (allChoices)
            {
                // When checked, V goes on the nearest dictionary from EnumerateParents(parent,
                // true) that already holds V, or on parent if none does. That name then also
                // becomes this widget's AS, so IsChecked stays true after the move.
                parent = DictionaryChain.EnumerateParents(parent, true).FirstOrDefault(d => d.ContainsKey(PdfName.V)) ?? parent;
                parent[PdfName.V] = PdfName.Create(choice);
                cnx[PdfName.AS] = PdfName.Create(choice);
            }
            else
            {
                // When unchecked, an existing V anywhere up the chain is left alone, so another
                // sibling's selection survives; Off is written only if no V exists, and this
                // widget's AS always becomes Off.
                if (!DictionaryChain.EnumerateParents(parent, true).Any(d => d.ContainsKey(PdfName.V)))
                {
                    parent[PdfName.V] = PdfName.Off;
                }
                cnx[PdfName.AS] = PdfName.Off;
            }
        }

        private protected override bool IsChecked()
        {
            // Checked means the value from base.ReadValue is a name other than Off and equals the
            // AS found through the chain. For example, V of /Choice1 with AS of /Choice1 is
            // checked, while AS of /Off or a missing AS is not.
            var aValue = base.ReadValue() as PdfName;
            if (aValue != null && !PdfName.Off.Equals(aValue))
            {
                var opt = DictionaryChain.GetEntryResolved(cnx, PdfName.AS, true, new[] { PdfBasicObjectType.Name }) as PdfName;
                if (opt != null)
                {
                    return opt.Equals(aValue);
                }
            }
            return false;
        }

        private protected override void SetChecked(bool isChecked)
        {
            PdfDictionary dictionary;
            if (isChecked)
            {
                // The on-state name falls back to a fixed string from StringLookup.Z when the
                // widget has no non-Off normal appearance yet.
                var choice = Appearance.Get(PdfAppearanceTrigger.Normal)
                    .Where(x => x.Key != PdfAppearanceState.Off)
                    .Select(x => x.Key.GetValue())
                    .FirstOrDefault() ?? StringLookup.Z(-1718223278);
                var choiceName = PdfName.Create(choice);

                var processed = false;
                dictionary = ((PdfField)this).GetParentDictionary();
                if (dictionary != null)
                {
                    var unison = SelectedInUnison;
                    // Every sibling except this widget loses its own V. With the unison flag, a
                    // sibling whose on-state matches this choice is switched on too; every other
                    // sibling, and every sibling without unison, is switched to Off.
                    foreach (var field in PdfFieldCollection.EnumerateKids(dictionary).Where(IsOtherField))
                    {
                        field.GetDictionary().Remove(PdfName.V);
                        if (unison)
                        {
                            if (string.Equals(choice, field.Appearance.Get(PdfAppearanceTrigger.Normal)
                                .Where(x => x.Key != PdfAppearanceState.Off)
                                .Select(x => x.Key.GetValue())
                                .FirstOrDefault()))
                            {
                                field.GetDictionary()[PdfName.AS] = choiceName;
                            }
                            else
                            {
                                field.GetDictionary()[PdfName.AS] = PdfName.Off;
                            }
                        }
                        else
                        {
                            field.GetDictionary()[PdfName.AS] = PdfName.Off;
                        }
                        processed = true;
                    }
                }

                // V sits on the parent only when at least one sibling was processed. A lone
                // widget, with or without a parent, keeps V in cnx, and any V on the parent is
                // removed so the two cannot disagree. dictionary then records where the
                // appearances must be refreshed.
                if (processed)
                {
                    cnx.Remove(PdfName.V);
                    dictionary[PdfName.V] = choiceName;
                }
                else
                {
                    dictionary?.Remove(PdfName.V);
                    cnx[PdfName.V] = choiceName;
                    dictionary = cnx;
                }
                cnx[PdfName.AS] = choiceName;
            }
            else if (Checked)
            {
                // Bit 1 << 14 is the NoToggleToOff flag: with it set, a checked radio button
                // cannot be cleared this way and nothing is changed.
                if (HasFlag(1 << 14))
                {
                    return;
                }

                // Clearing resets the whole group: the parent's V and every kid's V are removed
                // and each AS becomes Off, including this widget.
                dictionary = ((PdfField)this).GetParentDictionary();
                if (dictionary != null)
                {
                    dictionary.Remove(PdfName.V);
                    foreach (var field in PdfFieldCollection.EnumerateKids(dictionary))
                    {
                        field.GetDictionary().Remove(PdfName.V);
                        field.GetDictionary()[PdfName.AS] = PdfName.Off;
                    }
                }
                else
                {
                    cnx.Remove(PdfName.V);
                    cnx[PdfName.AS] = PdfName.Off;
                    dictionary = cnx;
                }
            }
            else
            {
                // Unchecking a field that is already unchecked returns here, so no appearance is
                // refreshed.
                return;
            }

            // Only the dictionaries touched above are redrawn: this widget alone when cnx held the
            // value, otherwise every kid of the parent, since their AS entries changed.
            if (ReferenceEquals(dictionary, cnx))
            {
                Appearance.Refresh();
            }
            else
            {
                foreach (var field in PdfFieldCollection.EnumerateKids(dictionary))
                {
                    field.Appearance.Refresh();
                }
            }
        }

        private protected override void CopyFrom(PdfAnnotation annotation)
        {
            // After the base copy the copy keeps no V or AS entry of its own.
            base.CopyFrom(annotation);
            this.GetDictionary().Remove(PdfName.V);
            this.GetDictionary().Remove(PdfName.AS);
        }

        private protected override object ReadValue()
        {
            // Maps the selected name back to an Opt string by position. The Opt array is the first
            // array found up the chain from cnx, and the kid whose AS equals V supplies the index.
            // For example, if V is /2 and the third kid's AS is /2, the result is Opt[2].
            var aValue = base.ReadValue() as PdfName;
            if (aValue != null && !PdfName.Off.Equals(aValue))
            {
                var opt = DictionaryChain.EnumerateParents(cnx, true).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Opt, true, new[] { PdfBasicObjectType.Array }))
                    .OfType<PdfArray>()
                    .FirstOrDefault();
                if (opt != null && opt.Count > 0)
                {
                    int i;
                    var dictionary = ((PdfField)this).GetParentDictionary();
                    if (dictionary != null)
                    {
                        i = 0;
                        foreach (var field in PdfFieldCollection.EnumerateKids(dictionary))
                        {
                            var name = DictionaryChain.GetEntryResolved(field.GetDictionary(), PdfName.AS, true, new[] { PdfBasicObjectType.Name }) as PdfName;
                            if (name != null && name.Equals(aValue))
                            {
                                return ObjectEnumerations.GetItemOrDefault<PdfString>(opt, i, PdfString.dcg).ToString();
                            }
                            // Counting stops once the index reaches the Opt length, so kids beyond
                            // the array never map to an entry and the method falls through to
                            // null.
                            if (++i >= opt.Count)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without a parent the widget can only correspond to Opt[0], and only when
                        // its own resolved AS equals V.
                        var name = DictionaryChain.GetEntryResolved(cnx, PdfName.AS, true, new[] { PdfBasicObjectType.Name }) as PdfName;
                        if (name != null && name.Equals(aValue))
                        {
                            return ObjectEnumerations.GetItemOrDefault<PdfString>(opt, 0, PdfString.dcg).ToString();
                        }
                    }
                }
            }
            // null covers a non-name or Off value, no usable Opt array, and a selected name that
            // no kid within the Opt range carries.
            return null;
        }

        private protected override void WriteValue(object newValue)
        {
            // Anything other than a string is ignored, and so is a string when no Opt array is
            // found up the chain.
            if (!(newValue is string value))
            {
                return;
            }

            var opt = DictionaryChain.EnumerateParents(cnx, true).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Opt, true, new[] { PdfBasicObjectType.Array }))
                .OfType<PdfArray>()
                .FirstOrDefault();
            if (opt != null)
            {
                // The first Opt entry equal to the string gives index i, and the kid at that same
                // position under the parent is checked. If that kid is missing or is not a radio
                // button, the loop stops and nothing changes.
                for (var i = 0; i < opt.Count; ++i)
                {
                    var current = ObjectEnumerations.GetItemOrDefault<PdfString>(opt, i, PdfString.dcg).ToString();
                    if (string.Equals(current, value))
                    {
                        var dictionary = ((PdfField)this).GetParentDictionary();
                        if (dictionary != null)
                        {
                            if (!(PdfFieldCollection.EnumerateKids(dictionary).Skip(i).FirstOrDefault() is PdfRadioButtonField field))
                                break;
                            field.SetChecked(true);
                            return;
                        }
                        else
                        {
                            // A widget without a parent stands for Opt[0] only; a match at any
                            // other index changes nothing.
                            if (i != 0)
                                break;
                            SetChecked(true);
                            return;
                        }
                    }
                }
            }
        }

        internal override PdfAnnotation CloneFor(PdfDocument document)
        {
            // appearance2.EndInit runs before the copy. A fresh widget is then built by the static
            // GetParentDictionary, tied to the target document, and filled from this field through
            // CopyFrom, which also strips V and AS.
            appearance2.EndInit();
            var widget = PdfRadioButtonField.GetParentDictionary();
            widget.GetDictionary().Indirect.SetDocument(document);
            widget.CopyFrom((PdfAnnotation)this);
            return widget;
        }

        private void BuildAppearance(PdfAppearanceTrigger trigger)
        {
            PdfContent content;
            PdfQuad quad;
            PdfFormattedText formattedText;
            PdfColor? backgroundColor;
            double radius, centerX, centerY, size, area, baseline, left, bottom, scale;
            PdfContentGroup context;
            PdfFormattedTextLine line;
            PdfFormattedTextLine line2;

            // Two forms the size of Bounds are built for the given trigger: one for the on-state,
            // which includes the check mark, and one for Off, which has only background and
            // border.
            var normalCheckedForm = new PdfForm(GetCollection().GetDocument(), new PdfSize(Bounds.Width, Bounds.Height));
            content = normalCheckedForm.Content;
            content.BeginEdit();
            quad = PdfQuad.FromRectangle(normalCheckedForm.BoundingBox);
            var checkedAreaQuad = Appearance.InsetQuad(quad, out var bigCheckSize);
            // The check mark is drawn only when the inset from InsetQuad leaves a positive width
            // and height; otherwise the on-state form keeps just its background and border.
            if (checkedAreaQuad.Width > 0 && checkedAreaQuad.Height > 0)
            {
                // For the circle style the background and border are circles of radius min(width,
                // height) / 2 centered in the box. For example, a 20 by 14 form gives radius 7 and
                // center (10, 7).
                if (string.Equals(Appearance.Style, StringLookup.Z(-1718223285)))
                {
                    // Diameter = 2 * Radius
                    radius = Math.Min(quad.Width, quad.Height) / 2;

                    centerX = quad.Left + quad.Width / 2;
                    centerY = quad.Bottom + quad.Height / 2;

                    if (trigger == PdfAppearanceTrigger.Down)
                    {
                        // For Down without a beveled border, the fill is used only if a background
                        // color is set and its Z call succeeds. The color comes from the returned
                        // components with the third scaled by 0.75. With no background color
                        // nothing is filled.
                        if (Appearance.BorderStyle != PdfBorderStyle.Beveled)
                        {
                            backgroundColor = Appearance.BackgroundColor;
                            if (backgroundColor.HasValue && backgroundColor.Value.Z(out var red, out var green, out var blue))
                            {
                                PdfColor darkgray = PdfColor.Z(red, green, blue * 0.75);
                                PdfExtensions.FillCircle(content, centerX, centerY, radius, darkgray);
                            }
                        }
                        else
                        {
                            PdfExtensions.FillCircle(content, centerX, centerY, radius, Appearance.BackgroundColor);
                        }

                        PdfExtensions.DrawCircleBorder(content, centerX, centerY, radius,
                            Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, true, Appearance.BackgroundColor);
                    }
                    else
                    {
                        PdfExtensions.FillCircle(content, centerX, centerY, radius, Appearance.BackgroundColor);
                        PdfExtensions.DrawCircleBorder(content, centerX, centerY, radius,
                            Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, false, Appearance.BackgroundColor);
                    }

                    // The dot's radius is half of what remains after subtracting bigCheckSize:
                    // radius 7 and bigCheckSize 1 give a dot of radius 3.
                    PdfExtensions.FillCircle(content, centerX, centerY, ((radius - (double)bigCheckSize) * 0.5), PdfColors.Black);
                }
                else
                {
                    if (trigger == PdfAppearanceTrigger.Down)
                    {
                        if (Appearance.BorderStyle != PdfBorderStyle.Beveled)
                        {
                            backgroundColor = Appearance.BackgroundColor;
                            if (backgroundColor.HasValue && backgroundColor.Value.Z(out var red, out var green, out var blue))
                            {
                                PdfColor darkgray = PdfColor.Z(red, green, blue * 0.75);
                                PdfExtensions.FillRectangle(content, quad, darkgray);
                            }
                        }
                        else
                        {
                            PdfExtensions.FillRectangle(content, quad, Appearance.BackgroundColor);
                        }

                        PdfExtensions.DrawRectangleBorder(content, quad, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, true, Appearance.BackgroundColor);
                    }
                    else
                    {
                        PdfExtensions.FillRectangle(content, quad, Appearance.BackgroundColor);
                        PdfExtensions.DrawRectangleBorder(content, quad, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, false, Appearance.BackgroundColor);
                    }

                    // For this style a cross is stroked in black with width 1. The check area is
                    // first reduced to a centered square: a 16 by 10 area becomes 10 by 10,
                    // shifted 3 to the right.
                    if (string.Equals(Appearance.Style, StringLookup.Z(-1718223271)))
                    {
                        size = Math.Min(checkedAreaQuad.Width, checkedAreaQuad.Height);
                        checkedAreaQuad = PdfQuad.FromEdges(checkedAreaQuad.Left + (checkedAreaQuad.Width - size) / 2, checkedAreaQuad.Bottom + (checkedAreaQuad.Height - size) / 2, size, size);
                        PdfPathContent path3 = content.Elements.AddPath();
                        path3.BeginSubpath(checkedAreaQuad.Left, checkedAreaQuad.Bottom);
                        path3.LineTo(checkedAreaQuad.Right, checkedAreaQuad.Top);
                        path3.BeginSubpath(checkedAreaQuad.Left, checkedAreaQuad.Top);
                        path3.LineTo(checkedAreaQuad.Right, checkedAreaQuad.Bottom);
                        path3.Format.Stroke.Width = 1.0;
                        path3.Format.Stroke.Color = PdfColors.Black;
                        path3.Format.Stroke.IsApplied = true;
                    }
                    else if (!string.IsNullOrEmpty(Appearance.Style))
                    {
                        using (formattedText = new PdfFormattedText() { TextFormattingMode = PdfTextFormattingMode.Default })
                        {
                            context = content.Elements.AddGroup();
                            formattedText.Color = Appearance.FontColor;
                            // A font size of zero means auto size. The text is measured at 10
                            // points and drawn at the origin, and the group transform then scales
                            // it by newSize and moves it to the centered position.
                            if (Appearance.FontSize == 0.0)
                            {
                                formattedText.Font = new PdfFont(Appearance.GetFont().Face, 10);
                                formattedText.Append(Appearance.Style);
                                line = formattedText.FormatLine();
                                area = line.Width;
                                baseline = Appearance.GetFont().Face.Z().Z().X() * 10;
                                if (area > 0.0 && baseline > 0.0)
                                {
                                    context.DrawText(line, new PdfPoint(0, -line.Height + line.hso()));
                                    // The scale fits 70 percent of the check area in both
                                    // directions: a 20 by 20 area with text width 8 and height 10
                                    // gives min(1.75, 1.4) = 1.4.
                                    var newSize = Math.Min(checkedAreaQuad.Width * 0.7 / area, checkedAreaQuad.Height * 0.7 / baseline);
                                    left = checkedAreaQuad.Left + Math.Max(0, (checkedAreaQuad.Width - area * newSize) / 2);
                                    bottom = checkedAreaQuad.Bottom + Math.Max(0, (checkedAreaQuad.Height - baseline * newSize) / 2);
                                    // A pressed beveled widget shifts the glyph, multiplying the
                                    // offsets by 1.1 horizontally and 0.9 vertically.
                                    context.Transform = trigger == PdfAppearanceTrigger.Down && Appearance.BorderStyle == PdfBorderStyle.Beveled
                                        ? new PdfMatrix(newSize, 0, 0, newSize, left * 1.1, bottom * 0.9)
                                        : new PdfMatrix(newSize, 0, 0, newSize, left, bottom);
                                }
                            }
                            else
                            {
                                formattedText.Font = Appearance.GetFont();
                                formattedText.Append(Appearance.Style);

                                // With a fixed font size the text is clipped to the check area and
                                // centered without scaling; an oversized glyph gets a zero offset
                                // and is cut off by the clip.
                                PdfPathContent clipPath = context.Elements.AddPath();
                                clipPath.Format.Clip.IsApplied = true;
                                clipPath.AddRectangle(checkedAreaQuad.Left, checkedAreaQuad.Bottom, checkedAreaQuad.Width, checkedAreaQuad.Height);
                                line2 = formattedText.FormatLine();
                                scale = line2.Width;
                                size = Appearance.GetFont().Face.Z().Z().X() * formattedText.Font.Size;
                                if (scale > 0.0 && size > 0.0)
                                {
                                    left = checkedAreaQuad.Left + Math.Max(0, (checkedAreaQuad.Width - scale) / 2);
                                    bottom = checkedAreaQuad.Bottom + Math.Max(0, (checkedAreaQuad.Height - size) / 2);
                                    if (trigger == PdfAppearanceTrigger.Down && Appearance.BorderStyle == PdfBorderStyle.Beveled)
                                    {
                                        left *= 1.1;
                                        bottom *= 0.9;
                                    }
                                    context.DrawText(line2, new PdfPoint(left, -line2.Height + line2.hso() + bottom));
                                }
                            }
                        }
                    }
                }
            }

            content.EndEdit(false);
            var normalUncheckedForm = new PdfForm(GetCollection().GetDocument(), new PdfSize(Bounds.Width, Bounds.Height));
            content = normalUncheckedForm.Content;
            content.BeginEdit();
            quad = PdfQuad.FromRectangle(normalUncheckedForm.BoundingBox);
            // The Off form repeats the background and border drawing of the on-state form, with
            // the same circle or rectangle choice and the same pressed shading, but draws no mark.
            if (string.Equals(Appearance.Style, StringLookup.Z(-1718223285)))
            {
                // Diameter = 2 * Radius
                radius = Math.Min(quad.Width, quad.Height) / 2;

                centerX = quad.Left + quad.Width / 2;
                centerY = quad.Bottom + quad.Height / 2;

                if (trigger == PdfAppearanceTrigger.Down)
                {
                    if (Appearance.BorderStyle != PdfBorderStyle.Beveled)
                    {
                        backgroundColor = Appearance.BackgroundColor;
                        if (backgroundColor.HasValue && backgroundColor.Value.Z(out var red, out var green, out var blue))
                        {
                            PdfColor darkgray = PdfColor.Z(red, green, blue * 0.75);
                            PdfExtensions.FillCircle(content, centerX, centerY, radius, darkgray);
                        }
                    }
                    else
                    {
                        PdfExtensions.FillCircle(content, centerX, centerY, radius, Appearance.BackgroundColor);
                    }

                    PdfExtensions.DrawCircleBorder(content, centerX, centerY, radius,
                        Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, true, Appearance.BackgroundColor);
                }
                else
                {
                    PdfExtensions.FillCircle(content, centerX, centerY, radius, Appearance.BackgroundColor);
                    PdfExtensions.DrawCircleBorder(content, centerX, centerY, radius,
                        Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, false, Appearance.BackgroundColor);
                }
            }
            else
            {
                if (trigger == PdfAppearanceTrigger.Down)
                {
                    if (Appearance.BorderStyle != PdfBorderStyle.Beveled)
                    {
                        backgroundColor = Appearance.BackgroundColor;
                        if (backgroundColor.HasValue && backgroundColor.Value.Z(out var red, out var green, out var blue))
                        {
                            PdfColor darkgray = PdfColor.Z(red, green, blue * 0.75);
                            PdfExtensions.FillRectangle(content, quad, darkgray);
                        }
                    }
                    else
                    {
                        PdfExtensions.FillRectangle(content, quad, Appearance.BackgroundColor);
                    }

                    PdfExtensions.DrawRectangleBorder(content, quad, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, true, Appearance.BackgroundColor);
                }
                else
                {
                    PdfExtensions.FillRectangle(content, quad, Appearance.BackgroundColor);
                    PdfExtensions.DrawRectangleBorder(content, quad, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, false, Appearance.BackgroundColor);
                }
            }

            content.EndEdit(false);
            // The on-state key is read from the Normal appearances before this trigger is
            // replaced. Because OnPrepare builds Normal first, the Down forms reuse the name the
            // Normal pass just stored.
            var checkedState = new PdfAppearanceState(Appearance.Get(PdfAppearanceTrigger.Normal).Where(x => x.Key != PdfAppearanceState.Off).Select(x => x.Key.GetValue()).FirstOrDefault() ?? StringLookup.Z(-1718223278));
            // A null collection is passed for this trigger first; the on-state form and the Off
            // form are then set under it.
            Appearance.Set(trigger, ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<PdfAppearanceState, PdfForm>>)null));
            Appearance.Set(trigger, checkedState, normalCheckedForm);
            Appearance.Set(trigger, PdfAppearanceState.Off, normalUncheckedForm);
        }

        internal override void OnPrepare()
        {
            // Normal must be built before Down, since the Down pass takes its on-state name from
            // the Normal entries.
            BuildAppearance(PdfAppearanceTrigger.Normal);
            BuildAppearance(PdfAppearanceTrigger.Down);
        }

        internal static new PdfRadioButtonField FromDictionary(PdfDictionary dictionary)
        {
            // The constructor runs only through the factory passed to
            // PdfObjectExtensions.GetOrCreate for this dictionary.
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfRadioButtonField(dictionary));
        }

        internal static new PdfRadioButtonField GetParentDictionary()
        {
            // Builds a new indirect widget dictionary for a button field. Its Ff has the Radio
            // flag (1 << 15) and the NoToggleToOff flag (1 << 14). A GUID string fills NM, and MK
            // starts empty.
            var dictionary = PdfDictionary.Create();
            dictionary.MakeIndirect(true);
            dictionary[PdfName.Subtype] = PdfName.Widget;
            dictionary[PdfName.FT] = PdfName.Btn;
            dictionary[PdfName.Ff] = PdfInteger.Create((1 << 15) | (1 << 14));
            dictionary[PdfName.NM] = PdfString.Create(Guid.NewGuid().ToString());
            dictionary[PdfName.MK] = PdfDictionary.Create();
            return FromDictionary(dictionary);
        }

        /// <summary>
        /// Uses reference identity so that SetChecked skips only this widget and treats every other
        /// kid as a sibling.
        /// </summary>
        private bool IsOtherField(PdfField field) => !ReferenceEquals(field, this);
    }
}
