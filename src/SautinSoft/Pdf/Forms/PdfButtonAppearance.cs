using System;
using System.Linq;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents the <see cref="PdfAnnotation"/> appearance of a push button field.
    /// </summary>
    /// <remarks>The labels, icons and icon placement are kept in the widget's appearance characteristics (MK) dictionary.</remarks>
    public sealed class PdfButtonAppearance : PdfFieldAppearance
    {
        internal PdfButtonAppearance(PdfAnnotation annotation)
            : base(annotation)
        {
            LoadDefaultAppearance();
        }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        public PdfColor? BackgroundColor
        {
            get => GetBackgroundColor();
            set => SetBackgroundColor(value);
        }

        /// <summary>
        /// Gets or sets the border color.
        /// </summary>
        public PdfColor? BorderColor
        {
            get => GetColor();
            set => SetColor(value);
        }

        /// <summary>
        /// Gets or sets the border dash pattern.
        /// </summary>
        public PdfLineDashPattern BorderDashPattern
        {
            get => GetDashPattern();
            set => SetDashPattern(value);
        }

        /// <summary>
        /// Gets or sets the border style.
        /// </summary>
        public PdfBorderStyle BorderStyle
        {
            get => GetBorderStyle();
            set => SetBorderStyle(value);
        }

        /// <summary>
        /// Gets or sets the border width.
        /// </summary>
        public double BorderWidth
        {
            get => GetBorderWidth();
            set => SetBorderWidth(value);
        }

        /// <summary>
        /// Gets or sets the font color.
        /// </summary>
        public PdfColor FontColor
        {
            get => cwv;
            set => SetDefaultAppearance(font, value);
        }

        /// <summary>
        /// Gets or sets the font face.
        /// </summary>
        public PdfFontFace FontFace
        {
            get => font.Face;
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                SetDefaultAppearance(new PdfFont(value, font.Size), FontColor);
            }
        }

        /// <summary>
        /// Gets or sets the font size. Zero means that the label is sized to fit the button.
        /// </summary>
        public double FontSize
        {
            get => font.Size;
            set
            {
                PdfNumber.ValidateFinite(value);
                if (value < 0)
                    throw ExceptionFactory.b(new object[] { "value", value, 0 });

                SetDefaultAppearance(new PdfFont(font.Face, value), FontColor);
            }
        }

        /// <summary>
        /// Gets or sets the placement of the label relative to the icon (the TP entry). A missing entry reads as <see cref="PdfTextPlacement.TextOnly"/>.
        /// </summary>
        public PdfTextPlacement LabelPlacement
        {
            get
            {
                var tp = GetAppearanceDictionary(false) is PdfDictionary mk ? DictionaryChain.GetEntryResolved(mk, PdfName.TP, true, new[] { PdfBasicObjectType.Number }) as PdfInteger : null;
                int value = tp?.Value ?? 0;
                // The TP numbers follow the order of the enumeration.
                return value >= 0 && value <= (int)PdfTextPlacement.TextOverIcon ? (PdfTextPlacement)value : PdfTextPlacement.TextOnly;
            }
            set
            {
                if (value < PdfTextPlacement.TextOnly || value > PdfTextPlacement.TextOverIcon)
                    throw new ArgumentOutOfRangeException(nameof(value));

                BeginInit();
                GetAppearanceDictionary(true)[PdfName.TP] = PdfInteger.Create((int)value);
            }
        }

        /// <summary>
        /// Returns the icon fit dictionary (IF), or null when it is absent and not to be created.
        /// </summary>
        private PdfDictionary GetIconFit(bool create)
        {
            var mk = GetAppearanceDictionary(create);
            if (mk == null)
                return null;

            var fit = DictionaryChain.GetEntryResolved(mk, PdfName.IF, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
            if (fit == null && create)
            {
                fit = PdfDictionary.Create();
                mk[PdfName.IF] = fit;
            }
            return fit;
        }

        /// <summary>
        /// Gets or sets when the icon is scaled to fit the area (the SW entry). A missing entry reads as <see cref="PdfScaleCondition.Always"/>.
        /// </summary>
        public PdfScaleCondition IconScaleCondition
        {
            get
            {
                var sw = GetIconFit(false) is PdfDictionary fit ? DictionaryChain.GetEntryResolved(fit, PdfName.SW, true, new[] { PdfBasicObjectType.Name }) as PdfName : null;
                if (PdfName.B.Equals(sw))
                    return PdfScaleCondition.ContentTooBig;
                if (PdfName.S.Equals(sw))
                    return PdfScaleCondition.ContentTooSmall;
                if (PdfName.N.Equals(sw))
                    return PdfScaleCondition.Never;
                return PdfScaleCondition.Always;
            }
            set
            {
                PdfName sw;
                switch (value)
                {
                    case PdfScaleCondition.Always: sw = PdfName.A; break;
                    case PdfScaleCondition.ContentTooBig: sw = PdfName.B; break;
                    case PdfScaleCondition.ContentTooSmall: sw = PdfName.S; break;
                    case PdfScaleCondition.Never: sw = PdfName.N; break;
                    default: throw new ArgumentOutOfRangeException(nameof(value));
                }

                BeginInit();
                GetIconFit(true)[PdfName.SW] = sw;
            }
        }

        /// <summary>
        /// Gets or sets whether the icon keeps its proportions when scaled (the S entry). A missing entry reads as true.
        /// </summary>
        public bool IconScaleProportional
        {
            get => !(GetIconFit(false) is PdfDictionary fit && PdfName.A.Equals(DictionaryChain.GetEntryResolved(fit, PdfName.S, true, new[] { PdfBasicObjectType.Name })));
            set
            {
                BeginInit();
                GetIconFit(true)[PdfName.S] = value ? PdfName.P : PdfName.A;
            }
        }

        /// <summary>
        /// Gets or sets whether the icon is fitted to the whole bounds, ignoring the border (the FB entry). A missing entry reads as false.
        /// </summary>
        public bool IconFitToBounds
        {
            get => GetIconFit(false) is PdfDictionary fit && DictionaryChain.GetEntryResolved(fit, PdfName.FB, true, new[] { PdfBasicObjectType.Boolean }) is PdfBoolean fb && fb.Value;
            set
            {
                BeginInit();
                GetIconFit(true)[PdfName.FB] = value ? PdfBoolean.True : PdfBoolean.False;
            }
        }

        /// <summary>
        /// Gets or sets where the icon is placed in the spare room, as fractions from the left and from the bottom (the A entry). A missing entry reads as (0.5, 0.5), centered.
        /// </summary>
        public PdfPoint IconAlignment
        {
            get
            {
                var a = GetIconFit(false) is PdfDictionary fit ? DictionaryChain.GetEntryResolved(fit, PdfName.A, true, new[] { PdfBasicObjectType.Array }) as PdfArray : null;
                if (a == null)
                    return new PdfPoint(0.5, 0.5);

                return new PdfPoint(ObjectEnumerations.GetItemOrDefault(a, 0, PdfNumber.Create(0.5)).Value, ObjectEnumerations.GetItemOrDefault(a, 1, PdfNumber.Create(0.5)).Value);
            }
            set
            {
                if (value.X < 0 || value.X > 1 || value.Y < 0 || value.Y > 1)
                    throw new ArgumentOutOfRangeException(nameof(value));

                BeginInit();
                GetIconFit(true)[PdfName.A] = PdfArray.Create(PdfNumber.Create(value.X), PdfNumber.Create(value.Y));
            }
        }

        private static PdfName GetLabelKey(PdfAppearanceTrigger trigger) =>
            trigger == PdfAppearanceTrigger.Rollover ? PdfName.RC : trigger == PdfAppearanceTrigger.Down ? PdfName.AC : PdfName.CA;

        private static PdfName GetIconKey(PdfAppearanceTrigger trigger) =>
            trigger == PdfAppearanceTrigger.Rollover ? PdfName.RI : trigger == PdfAppearanceTrigger.Down ? PdfName.IX : PdfName.I;

        /// <summary>
        /// Gets the label shown for the specified trigger, or null when there is none.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <returns>The label.</returns>
        public string GetLabel(PdfAppearanceTrigger trigger)
        {
            var mk = GetAppearanceDictionary(false);
            return mk != null ? (DictionaryChain.GetEntryResolved(mk, GetLabelKey(trigger), true, new[] { PdfBasicObjectType.String }) as PdfString)?.ToString() : null;
        }

        /// <summary>
        /// Sets the label shown for the specified trigger. Null or empty removes it.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <param name="value">The label.</param>
        public void SetLabel(PdfAppearanceTrigger trigger, string value)
        {
            BeginInit();
            if (string.IsNullOrEmpty(value))
                GetAppearanceDictionary(false)?.Remove(GetLabelKey(trigger));
            else
                GetAppearanceDictionary(true)[GetLabelKey(trigger)] = PdfString.Create(value);
        }

        /// <summary>
        /// Gets the icon shown for the specified trigger, or null when there is none.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <returns>The icon.</returns>
        public PdfForm GetIcon(PdfAppearanceTrigger trigger)
        {
            var mk = GetAppearanceDictionary(false);
            return mk != null && DictionaryChain.GetEntryResolved(mk, GetIconKey(trigger), true, new[] { PdfBasicObjectType.Stream }) is PdfStream icon ? PdfForm.FromStream(icon) : null;
        }

        /// <summary>
        /// Sets the icon shown for the specified trigger. Null removes it.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <param name="value">The icon.</param>
        public void SetIcon(PdfAppearanceTrigger trigger, PdfForm value)
        {
            BeginInit();
            if (value == null)
                GetAppearanceDictionary(false)?.Remove(GetIconKey(trigger));
            else
                GetAppearanceDictionary(true)[GetIconKey(trigger)] = value.GetDictionary().Stream.ToIndirect(true);
        }

        /// <summary>
        /// The font for the labels. An automatic size (zero) fits the normal label into the area
        /// inside the border, at most 12.
        /// </summary>
        internal PdfFont GetFontToFit()
        {
            if (font.Size > 0)
                return font;

            const double maxSize = 12;
            var label = GetLabel(PdfAppearanceTrigger.Normal);
            var bounds = ((PdfAppearance)this).Annotation().Bounds;
            var area = InsetQuad(PdfQuad.FromEdges(0, 0, bounds.Width, bounds.Height), out _);
            if (string.IsNullOrEmpty(label))
                return new PdfFont(font.Face, maxSize);

            using (var text = new PdfFormattedText())
            {
                text.Font = new PdfFont(font.Face, maxSize);
                text.Append(label);
                double scale = 1;
                if (text.Width > 0)
                    scale = Math.Min(scale, area.Width / text.Width);
                if (text.Height > 0)
                    scale = Math.Min(scale, area.Height / text.Height);
                return new PdfFont(font.Face, maxSize * Math.Max(0, scale));
            }
        }
    }
}
