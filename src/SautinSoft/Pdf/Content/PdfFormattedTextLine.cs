using System;
using System.Collections.Generic;
using System.Text;
using SautinSoft.Pdf.Content.Text;

namespace SautinSoft.Pdf.Content
{
	/// <summary>
	/// One line of a <see cref="PdfFormattedText"/>: its pieces of text with their styles, measured
	/// with the glyph widths and vertical metrics of their fonts.
	/// </summary>
	public sealed class PdfFormattedTextLine
	{
		private readonly List<(string Text, PdfFormattedText.Style Style)> segments;
		private readonly double width;
		private readonly double height;
		private readonly double baseline;

		internal PdfFormattedTextLine(List<(string Text, PdfFormattedText.Style Style)> segments, PdfFont emptyLineFont, double lineHeight)
		{
			this.segments = segments;
			double ascent = 0.0, descent = 0.0, spacing = 0.0;
			foreach (var segment in segments)
			{
				this.width += Measure(segment.Text, segment.Style.Font);
				AddMetrics(segment.Style.Font, ref ascent, ref descent, ref spacing);
			}
			if (segments.Count == 0)
				AddMetrics(emptyLineFont, ref ascent, ref descent, ref spacing);
			this.height = lineHeight > 0.0 ? lineHeight : spacing;
			// Extra line height is shared equally above and below the glyphs.
			this.baseline = ascent + (this.height - ascent - descent) / 2.0;
		}

		/// <summary>
		/// Gets the width of the line.
		/// </summary>
		public double Width => this.width;

		/// <summary>
		/// Gets the height of the line.
		/// </summary>
		public double Height => this.height;

		/// <summary>
		/// Distance from the top of the line to its baseline.
		/// </summary>
		internal double hso()
		{
			return this.baseline;
		}

		/// <summary>
		/// Returns the text of the line.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			foreach (var segment in this.segments)
				builder.Append(segment.Text);
			return builder.ToString();
		}

		private static void AddMetrics(PdfFont font, ref double ascent, ref double descent, ref double spacing)
		{
			FontDescriptor3 source = font.Face.Z().Source();
			ascent = Math.Max(ascent, source.GetAscent() * font.Size);
			descent = Math.Max(descent, -source.GetDescent() * font.Size);
			spacing = Math.Max(spacing, source.X() * font.Size);
		}

		/// <summary>
		/// The advance of a character: the width of its glyph, or of the missing glyph.
		/// </summary>
		internal static double Measure(char c, PdfFont font)
		{
			FontInfo info = font.Face.Z();
			return GlyphAdvance(info, GlyphOf(info, c)) * font.Size;
		}

		private static double Measure(string text, PdfFont font)
		{
			double result = 0.0;
			foreach (char c in text)
				result += Measure(c, font);
			return result;
		}

		private static int GlyphOf(FontInfo info, int codePoint)
		{
			return info.Source().Z(codePoint) ?? 0;
		}

		private static double GlyphAdvance(FontInfo info, int glyph)
		{
			return info.Source().GetAdvanceWidth(glyph) ?? info.GetScale();
		}

		/// <summary>
		/// Adds one text element per run of characters that share a style and a font resource. The
		/// origin is the bottom-left corner of the line.
		/// </summary>
		internal void DrawTo(PdfContentGroup group, PdfPoint origin)
		{
			double x = origin.X;
			double y = origin.Y + this.height - this.baseline;
			PdfDocument document = group.GetDocument();
			foreach (var segment in this.segments)
			{
				PdfFont font = segment.Style.Font;
				FontInfo info = font.Face.Z();
				// Standard fonts are left to the reader; other faces embed their program.
				PdfFontSubset subset = document.GetObjectPool().Z(info, !info.IsStandard(), true);
				string text = segment.Text;
				PdfBasicFont runFont = null;
				var codes = new StringBuilder();
				double runStart = x;
				for (int i = 0; i < text.Length; i++)
				{
					int codePoint = text[i];
					int count = 1;
					if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
					{
						codePoint = char.ConvertToUtf32(text[i], text[i + 1]);
						count = 2;
					}
					int glyph = GlyphOf(info, codePoint);
					double advance = GlyphAdvance(info, glyph) * font.Size;
					PdfBasicFont glyphFont = subset.GetFont(new[] { codePoint }, new[] { new s1(glyph, advance, 0.0, 0.0) });
					if (runFont != null && !ReferenceEquals(runFont, glyphFont))
					{
						AddRun(group, runFont, codes, segment.Style, runStart, y);
						runStart = x;
					}
					runFont = glyphFont;
					// Composite fonts are written with CIDs equal to glyph ids.
					if (glyphFont is FontCidWidths)
						codes.Append((char)glyph);
					else
						codes.Append(text, i, count);
					x += advance;
					i += count - 1;
				}
				if (runFont != null)
					AddRun(group, runFont, codes, segment.Style, runStart, y);
			}
		}

		private static void AddRun(PdfContentGroup group, PdfBasicFont font, StringBuilder codes, PdfFormattedText.Style style, double x, double y)
		{
			PdfTextContent text = group.Elements.AddText(PdfEncodedContentString.Create(font.EncodeText(codes.ToString().ToCharArray())), font, style.Font.Size);
			text.Format.Fill.Color = style.Color;
			if (style.Opacity != 1.0)
				text.Format.Fill.Opacity = style.Opacity;
			text.TextTransform = PdfMatrix.CreateTranslation(x, y);
			codes.Clear();
		}
	}
}
