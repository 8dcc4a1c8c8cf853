/*
 * Exposes a toggle-button annotation's look: border, background, font and the style string it
 * draws. Most properties pass straight through to base-class getters and setters. Font size and
 * font color both go through SetDefaultAppearance, so changing one rewrites the default appearance
 * while keeping the other. The style setter accepts a value only if every character can be drawn
 * with the current font face.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents the <see cref="PdfAnnotation"/> appearance of a toggle button type <see cref="PdfFieldType.Button"/>.
    /// </summary>
    public sealed class PdfToggleButtonAppearance : PdfFieldAppearance
    {
        string style;

        internal PdfToggleButtonAppearance(PdfAnnotation annotation, string style)
            : base(annotation)
        {
            // The default appearance is loaded before the style is stored.
            LoadDefaultAppearance();

            this.style = style;
        }

        public PdfColor? BackgroundColor
        {
            get => GetBackgroundColor();
            set => SetBackgroundColor(value);
        }

        public PdfColor? BorderColor
        {
            get => GetColor();
            set => SetColor(value);
        }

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

        public double BorderWidth
        {
            get => GetBorderWidth();
            set => SetBorderWidth(value);
        }

        public PdfColor FontColor
        {
            get => cwv;
            set => SetDefaultAppearance(font, value);
        }

        public double FontSize
        {
            get => font.Size;
            set
            {
                // Non-finite values are rejected first. Zero passes, and any negative size throws.
                PdfNumber.ValidateFinite(value);
                if (value < 0)
                {
                    throw ExceptionFactory.b(new object[] { "value", value, 0 });
                }
                // Keeps the face and current color and changes only the size, so 12 to 10 builds a
                // new PdfFont with the same face at size 10.
                SetDefaultAppearance(new PdfFont(font.Face, value), FontColor);
            }
        }

        public string Style
        {
            get => style;
            set
            {
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException(StringLookup.Z(-1718226161));
                // An encoding is chosen for two particular font faces. For any other face it stays
                // null, and the characters are checked as written.
                PdfEncoding pdfEncoding = ((object)font.Face.Z() == (object)PdfFontFace.p.Z()) ?
               PdfEncoding.y() :
               ((object)font.Face.Z() == (object)PdfFontFace.O.Z()) ?
               PdfEncoding.b() : null;
                char[] original;
                if (pdfEncoding != null)
                {
                    // Characters up to 255 pass unchanged. Higher ones become the first byte their
                    // encoding yields, so the check below looks up single-byte codes.
                    original = value.Select(v =>
                    v <= 255 ? v :
                    (char)pdfEncoding.GetBytes(new string(v, 1))[0]).
                    ToArray();
                }
                else
                {
                    original = value.ToCharArray();
                }
                // If any character has no entry for the font face, this throws before BeginInit,
                // and the old style is kept.
                if (original.Any(o => font.Face.Z().Z().Z((int)o) == null))
                    throw new ArgumentException(StringLookup.Z(-1718226156));
                BeginInit();
                style = value;
            }
        }
    }
}
