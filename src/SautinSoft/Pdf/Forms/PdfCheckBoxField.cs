/*
 * Wraps a PDF check box form field around its dictionary (cnx). It reads and writes the field's V
 * (value) and AS (appearance state) entries and builds its own appearance forms. SetChecked is the
 * central write path. When the field has a parent dictionary with sibling kids, it stores the
 * value on the parent and sets each kid's AS; otherwise it writes V and AS on this dictionary
 * alone. EnsureFieldEntries and MoveInheritedEntries copy V and DV into this dictionary from its
 * parent chain, or move them out to another chain. OnPrepare redraws the Normal and Down
 * appearances through Refresh, which needs GetCollection() to reach a document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Instances come from FromDictionary, which passes the private constructor as the factory to
    /// PdfObjectExtensions.GetOrCreate, or from GetParentDictionary, which builds a new widget
    /// dictionary first.
    /// </summary>
    public sealed class PdfCheckBoxField : PdfToggleButtonField
    {
        private PdfCheckBoxField(PdfDictionary _dict) : base(_dict, StringLookup.Z(-1718238857))
        {
        }

        /// <summary>
        /// Gets or sets the export value of the check box.
        /// </summary>
        public string ExportValue
        {
            set
            {
                // Setting and getting take different paths: TrySetName on set and GetExportValue
                // on get.
                this.TrySetName(value);
            }
            get
            {
                return GetExportValue();
            }
        }

        /// <summary>
        /// Gets the type of the form field.
        /// </summary>
        /// <value>
        /// The type of the form field.
        /// </value>
        public override PdfFieldType FieldType
        {
            get
            {
                return PdfFieldType.CheckBox;
            }
        }

        /// <summary>
        /// Copies V into this dictionary only when it has none of its own. The value is the first
        /// entry that resolves to a PdfBasicObject, in the order EnumerateParents yields the chain;
        /// null results are dropped by OfType. Container values are made indirect with
        /// MakeIndirect(true) before they are stored.
        /// </summary>
        internal override void EnsureFieldEntries()
        {
            if (!cnx.ContainsKey(PdfName.V))
            {
                var value = DictionaryChain.EnumerateParents(cnx, false).Select(item =>
                {
                    var result = DictionaryChain.GetEntryResolved(item, PdfName.V, true);

                    return result;

                }).OfType<PdfBasicObject>().FirstOrDefault();

                if (value != null)
                    cnx[PdfName.V] = value is PdfBasicContainer bt ? bt.MakeIndirect(true) : value;
            }

            // DV is looked up separately in the same way, so an existing V does not stop the DV
            // search.
            if (!cnx.ContainsKey(PdfName.DV))
            {
                var value = DictionaryChain.EnumerateParents(cnx, false).Select(item =>
                {
                    var result = DictionaryChain.GetEntryResolved(item, PdfName.DV, true);

                    return result;

                }).OfType<PdfBasicObject>().FirstOrDefault();

                if (value != null)
                    cnx[PdfName.DV] = value is PdfBasicContainer bt ? bt.MakeIndirect(true) : value;
            }

            // The base step runs only after V and DV have been filled in here.
            base.EnsureFieldEntries();
        }

        /// <summary>
        /// Hands this field's resolved V and DV to _d after the base move. Each is copied only if
        /// neither _d nor its parents already hold that key. For example, if a parent of _d has V
        /// /Yes, this field's V /Off is dropped rather than copied.
        /// </summary>
        private protected override void MoveInheritedEntries(PdfDictionary _d)
        {
            base.MoveInheritedEntries(_d);

            var v = DictionaryChain.GetEntryResolved(cnx, PdfName.V, true);

            if (v != null)
            {
                if (!DictionaryChain.EnumerateParents(_d, true).Any((d) => d.ContainsKey(PdfName.V)))
                    _d[PdfName.V] = v is PdfBasicContainer bt ? bt.MakeIndirect(true) : v;

                // V is removed from this dictionary whether or not it was copied, so an existing
                // value in the target chain wins.
                cnx.Remove(PdfName.V);
            }

            var dv = DictionaryChain.GetEntryResolved(cnx, PdfName.DV, true);

            if (dv != null)
            {
                if (!DictionaryChain.EnumerateParents(_d, true).Any((d) => d.ContainsKey(PdfName.DV)))
                    _d[PdfName.DV] = dv is PdfBasicContainer bt ? bt.MakeIndirect(true) : dv;

                cnx.Remove(PdfName.DV);
            }
        }

        /// <summary>
        /// Uses the base value, not the text from this class's ReadValue. Any name other than Off
        /// counts as checked, so /Yes or /Choice1 gives true. /Off, a missing value or a non-name
        /// value gives false.
        /// </summary>
        private protected override bool IsChecked()
        {
            var value = base.ReadValue();

            return (value is PdfName nm && !PdfName.Off.Equals(nm));
        }

        private protected override void SetChecked(bool value)
        {
            // pfd is the parent dictionary, or null for a standalone field; the branches below
            // depend on which it is.
            var pfd = ((PdfField)this).GetParentDictionary();

            if (value)
            {
                PdfName n;
                bool hasValue = false;

                if (pfd != null)
                {
                    // Each kid other than this one (see _Test) loses its own V. Its AS is set to
                    // its first non-Off normal appearance state, or to Yes when it has none.
                    // hasValue records that at least one sibling was found.
                    foreach (var f in PdfFieldCollection.EnumerateKids(pfd).Where(_Test))
                    {
                        f.GetDictionary().Remove(PdfName.V);

                        var name = f.Appearance.Get(PdfAppearanceTrigger.Normal).Where(p => p.Key != PdfAppearanceState.Off).Select(p => p.Key.GetValue()).FirstOrDefault();

                        f.GetDictionary()[PdfName.AS] = string.IsNullOrEmpty(name) ? PdfName.Yes : PdfName.Create(name);

                        hasValue = true;
                    }
                }

                // This widget's on state: normal states {Off, Choice1} give /Choice1, and only Off
                // or no states give /Yes.
                var _name = Appearance.Get(PdfAppearanceTrigger.Normal).Where(p => p.Key != PdfAppearanceState.Off).Select(p => p.Key.GetValue()).FirstOrDefault();

                n = string.IsNullOrEmpty(_name) ? PdfName.Yes : PdfName.Create(_name);

                // With siblings, the value lives on the parent and this dictionary's V is removed.
                // Without siblings, any parent V is removed, V goes on this dictionary, and pfd
                // becomes cnx so the final refresh redraws only this widget.
                if (hasValue)
                {
                    cnx.Remove(PdfName.V);

                    pfd[PdfName.V] = n;
                }
                else
                {
                    pfd?.Remove(PdfName.V);

                    cnx[PdfName.V] = n;

                    pfd = cnx;
                }

                // In the checked path, this widget's AS is always n.
                cnx[PdfName.AS] = n;
            }
            else if (pfd != null)
            {
                // Unchecking with a parent clears the parent's V, then clears V and sets AS to Off
                // on every kid, this one included.
                pfd.Remove(PdfName.V);

                foreach (var f in PdfFieldCollection.EnumerateKids(pfd))
                {
                    f.GetDictionary().Remove(PdfName.V);
                    f.GetDictionary()[PdfName.AS] = PdfName.Off;
                }
            }
            else
            {
                // A standalone field clears its own V and shows Off.
                cnx.Remove(PdfName.V);

                cnx[PdfName.AS] = PdfName.Off;

                pfd = cnx;
            }

            // Redraws this widget alone, or every kid of the parent when the value was written
            // there.
            if (pfd == cnx)
                Appearance.Refresh();
            else
            {
                foreach (var f in PdfFieldCollection.EnumerateKids(pfd))
                {
                    f.Appearance.Refresh();
                }
            }
        }

        /// <summary>
        /// After the base copy, takes the first Name-typed V found in the source dictionary or its
        /// parents. If none is found, V here is left untouched.
        /// </summary>
        private protected override void CopyFrom(PdfAnnotation source)
        {
            base.CopyFrom(source);

            var v = DictionaryChain.EnumerateParents(source.GetDictionary(), true).Select(d => DictionaryChain.GetEntryResolved(d, PdfName.V, true, PdfBasicObjectType.Name)).OfType<PdfName>().FirstOrDefault();

            if (v != null)
            {
                cnx[PdfName.V] = v;
            }
        }

        /// <summary>
        /// Turns a name value into its text; any other value gives null.
        /// </summary>
        private protected override object ReadValue()
        {
            return base.ReadValue() is PdfName n ? n.ToText() : null;
        }

        private protected override void WriteValue(object value)
        {
            // The text of Yes or of this box's export value checks the box. Any other value,
            // including null, unchecks it.
            SetChecked(value != null && (object.Equals(value, PdfName.Yes.ToText()) || object.Equals(value, ExportValue)));
        }

        /// <summary>
        /// Builds a new widget through GetParentDictionary, binds its indirect object to doc, and
        /// then copies this field into it.
        /// </summary>
        internal override PdfAnnotation CloneFor(PdfDocument doc)
        {
            this.appearance2.EndInit();

            var result = PdfCheckBoxField.GetParentDictionary();

            result.GetDictionary().Indirect.SetDocument(doc);

            result.CopyFrom(this);

            return result;
        }

        /// <summary>
        /// Draws two forms of the widget's size for the given trigger. n is the on state, with
        /// background, border and Style text; i is the off state, with background and border only.
        /// For Down with a non-beveled border, the fill takes the background's components with the
        /// third one scaled by 0.75; beveled borders keep the background colour.
        /// </summary>
        void Refresh(PdfAppearanceTrigger trigger)
        {
            var n = new PdfForm(GetCollection().GetDocument(), new PdfSize(this.Bounds.Width, this.Bounds.Height));
            var nv = n.Content;

            nv.BeginEdit();

            var bbox = PdfQuad.FromRectangle(n.BoundingBox);

            {
                if (trigger == PdfAppearanceTrigger.Down)
                {
                    if (Appearance.BorderStyle != PdfBorderStyle.Beveled)
                    {
                        if (Appearance.BackgroundColor is PdfColor col && col.Z(out var r, out var g, out var b))
                            PdfExtensions.FillRectangle(nv, bbox, PdfColor.Z(r, g, b * 0.75));
                    }
                    else
                        PdfExtensions.FillRectangle(nv, bbox, Appearance.BackgroundColor);

                    PdfExtensions.DrawRectangleBorder(nv, bbox, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, true, Appearance.BackgroundColor);
                }
                else
                {
                    PdfExtensions.FillRectangle(nv, bbox, Appearance.BackgroundColor);
                    PdfExtensions.DrawRectangleBorder(nv, bbox, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, false, Appearance.BackgroundColor);
                }

                // Style text is drawn only when it is set and the inset area has a positive width
                // and height.
                if (!string.IsNullOrEmpty(Appearance.Style))
                {
                    var vr = Appearance.InsetQuad(bbox, out var _);

                    if (vr.Width > 0 && vr.Height > 0)
                    {
                        using (var ft = new PdfFormattedText())
                        {
                            ft.TextFormattingMode = PdfTextFormattingMode.Default;

                            var g = nv.Elements.AddGroup(null);

                            ft.Color = Appearance.FontColor;

                            // A FontSize of 0 means auto size: the text is formatted at size 10
                            // and then scaled by the group transform. With vr 20x20, w 15 and l10
                            // 10, _zoom is min(14/15, 14/10) = 0.933. The scaled width is 14, so
                            // _x = Left + 3; the scaled height is 9.33, so _y = Bottom + 5.33.
                            if (Appearance.FontSize == 0)
                            {
                                ft.Font = new PdfFont(Appearance.GetFont().Face, 10);

                                ft.Append(Appearance.Style);

                                var _line = ft.FormatLine(0, 0);
                                var w = _line.Width;
                                var l10 = Appearance.GetFont().Face.Z().Z().X() * 10;

                                if (w > 0 && l10 > 0)
                                {
                                    // The text is drawn near the group origin; the transform set
                                    // below scales it and moves it into place.
                                    g.DrawText(_line, new PdfPoint(0, -_line.Height + _line.hso()));

                                    // Width of the scaled text is at most 70% of the field width.
                                    var _size_w = vr.Width * 0.7;

                                    // Height of the scaled text is at most 70% of the field height.
                                    var _size_h = vr.Height * 0.7;

                                    // The text must fit in the bounding rect.
                                    var _zoom = Math.Min(_size_w / w, _size_h / l10);

                                    var _x = vr.Left + Math.Max(0, (vr.Width - w * _zoom) / 2);
                                    var _y = vr.Bottom + Math.Max(0, (vr.Height - l10 * _zoom) / 2);

                                    // For a beveled Down state, the translation is multiplied by
                                    // 1.1 in x and 0.9 in y, which moves it right and down when
                                    // both are positive.
                                    g.Transform = (trigger == PdfAppearanceTrigger.Down && Appearance.BorderStyle == PdfBorderStyle.Beveled) ? new PdfMatrix(_zoom, 0, 0, _zoom, _x * 1.1, _y * 0.9) : new PdfMatrix(_zoom, 0, 0, _zoom, _x, _y);
                                }
                            }
                            else
                            {
                                // With a fixed size, the text is not scaled. The clip rectangle
                                // cuts off any overflow, and Math.Max(0, …) starts oversized text
                                // at the inset edge instead of past it.
                                ft.Font = Appearance.GetFont();

                                ft.Append(Appearance.Style);

                                // The text must fit in the bounding rect.
                                var cl = g.Elements.AddPath(null);

                                cl.Format.Clip.IsApplied = true;

                                cl.AddRectangle(vr.Left, vr.Bottom, vr.Width, vr.Height);

                                var _line = ft.FormatLine(0, 0);
                                var w = _line.Width;
                                var lm = Appearance.GetFont().Face.Z().Z().X() * ft.Font.Size;

                                if (w > 0 && lm > 0)
                                {
                                    var _x = vr.Left + Math.Max(0, (vr.Width - w) / 2);
                                    var _y = vr.Bottom + Math.Max(0, (vr.Height - lm) / 2);

                                    if (trigger == PdfAppearanceTrigger.Down && Appearance.BorderStyle == PdfBorderStyle.Beveled)
                                    {
                                        _x *= 1.1;
                                        _y *= 0.9;
                                    }

                                    g.DrawText(_line, new PdfPoint(_x, -_line.Height + _line.hso() + _y));
                                }
                            }
                        }
                    }
                }

                // Closes the on-state content before the off-state form is built with the same
                // background and border logic.
                nv.EndEdit(false);

                var i = new PdfForm(GetCollection().GetDocument(), new PdfSize(this.Bounds.Width, this.Bounds.Height));
                var iv = i.Content;

                iv.BeginEdit();

                bbox = PdfQuad.FromRectangle(i.BoundingBox);

                {
                    if (trigger == PdfAppearanceTrigger.Down)
                    {
                        if (Appearance.BorderStyle != PdfBorderStyle.Beveled)
                        {
                            if (Appearance.BackgroundColor is PdfColor col && col.Z(out var r, out var g, out var b))
                                PdfExtensions.FillRectangle(iv, bbox, PdfColor.Z(r, g, b * 0.75));
                        }
                        else
                            PdfExtensions.FillRectangle(iv, bbox, Appearance.BackgroundColor);

                        PdfExtensions.DrawRectangleBorder(iv, bbox, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, true, Appearance.BackgroundColor);
                    }
                    else
                    {
                        PdfExtensions.FillRectangle(iv, bbox, Appearance.BackgroundColor);
                        PdfExtensions.DrawRectangleBorder(iv, bbox, Appearance.BorderStyle, Appearance.BorderDashPattern, Appearance.BorderColor, Appearance.BorderWidth, false, Appearance.BackgroundColor);
                    }

                    iv.EndEdit(false);

                    // Passing null clears the trigger's existing states. The on form is then
                    // stored under Yes, whatever the export value is.
                    Appearance.Set(trigger, (ICollection<KeyValuePair<PdfAppearanceState, PdfForm>>)null);

                    Appearance.Set(trigger, PdfAppearanceState.Yes, n);
                    Appearance.Set(trigger, PdfAppearanceState.Off, i);
                }
            }
        }

        /// <summary>
        /// Normal is drawn before Down, and each call builds new forms.
        /// </summary>
        internal override void OnPrepare()
        {
            this.Refresh(PdfAppearanceTrigger.Normal);
            this.Refresh(PdfAppearanceTrigger.Down);
        }

        internal static PdfCheckBoxField FromDictionary(PdfDictionary _dict)
        {
            return PdfObjectExtensions.GetOrCreate<PdfCheckBoxField>(_dict, () => new PdfCheckBoxField(_dict));
        }

        /// <summary>
        /// Creates a new indirect widget dictionary with Subtype Widget, FT Btn, a fresh GUID
        /// string as NM, and an empty MK, then wraps it through FromDictionary.
        /// </summary>
        internal static PdfCheckBoxField GetParentDictionary()
        {
            var _dict = PdfDictionary.Create();

            _dict.MakeIndirect(true);

            _dict[PdfName.Subtype] = PdfName.Widget;
            _dict[PdfName.FT] = PdfName.Btn;
            _dict[PdfName.NM] = PdfString.Create(System.Guid.NewGuid().ToString());

            _dict[PdfName.MK] = PdfDictionary.Create();

            return FromDictionary(_dict);
        }

        /// <summary>
        /// Excludes this field by reference when its siblings are enumerated.
        /// </summary>
        bool _Test(PdfField f)
        {
            return !(f == this);
        }
    }
}
