using System;
using System.Linq;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents the <see cref="PdfAnnotation"/> appearance of the fields that hold variable text: text, drop-down and list box fields.
    /// </summary>
    public sealed class PdfVariableTextAppearance : PdfFieldAppearance
    {
        private double lineHeight;

        internal PdfVariableTextAppearance(PdfAnnotation annotation)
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
            // Keeps the current font and rewrites the default appearance.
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

                // Size and colour are kept.
                SetDefaultAppearance(new PdfFont(value, font.Size), FontColor);
            }
        }

        /// <summary>
        /// Gets or sets the font size. Zero means that the size is chosen automatically.
        /// </summary>
        public double FontSize
        {
            get => font.Size;
            set
            {
                // Size must be finite and not negative, and 0 is accepted. Face and colour are
                // kept.
                PdfNumber.ValidateFinite(value);
                if (value < 0)
                    throw ExceptionFactory.b(new object[] { "value", value, 0 });

                SetDefaultAppearance(new PdfFont(font.Face, value), FontColor);
            }
        }

        /// <summary>
        /// Gets or sets the distance between the baselines of two lines of a multiline text. Zero means the line height of the font.
        /// </summary>
        public double LineHeight
        {
            get => lineHeight;
            set
            {
                PdfNumber.ValidateFinite(value);
                if (value < 0)
                    throw ExceptionFactory.b(new object[] { "value", value, 0 });

                BeginInit();
                lineHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the alignment of the text. The alignment is the field's Q entry, which kids inherit from their parents.
        /// </summary>
        public PdfTextAlignment TextAlignment
        {
            get
            {
                // A missing Q reads as left.
                var q = DictionaryChain.EnumerateParents(GetAnnotationDictionary(), true)
                    .Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Q, true, new[] { PdfBasicObjectType.Number }) as PdfInteger)
                    .FirstOrDefault(v => v != null);
                switch (q?.Value ?? 0)
                {
                    case 1: return PdfTextAlignment.Center;
                    case 2: return PdfTextAlignment.Right;
                    default: return PdfTextAlignment.Left;
                }
            }
            set
            {
                int q;
                switch (value)
                {
                    case PdfTextAlignment.Left: q = 0; break;
                    case PdfTextAlignment.Center: q = 1; break;
                    case PdfTextAlignment.Right: q = 2; break;
                    default: throw new ArgumentOutOfRangeException(nameof(value));
                }

                BeginInit();
                GetAnnotationDictionary()[PdfName.Q] = PdfInteger.Create(q);
            }
        }

        /// <summary>
        /// The font used to draw the value: an automatic size (zero) fits one line into the area
        /// inside the border and its padding, at most 12.
        /// </summary>
        internal new PdfFont GetFont()
        {
            if (font.Size > 0)
                return font;

            const double maxSize = 12;
            var bounds = ((PdfAppearance)this).Annotation().Bounds;
            var area = InsetQuad(PdfQuad.FromEdges(0, 0, bounds.Width, bounds.Height), out var borderWidth);
            using (var text = new PdfFormattedText())
            {
                text.Font = new PdfFont(font.Face, maxSize);
                text.Append("X");
                double scale = text.Height > 0 ? Math.Min(1, Math.Max(0, area.Height - borderWidth * 2) / text.Height) : 1;
                return new PdfFont(font.Face, maxSize * scale);
            }
        }

        /// <summary>
        /// The font used to draw list entries: an automatic size (zero) becomes 12.
        /// </summary>
        internal PdfFont GetActualFont()
        {
            return font.Size > 0 ? font : new PdfFont(font.Face, 12);
        }
    }
}
