using System;
using System.Collections.Generic;
using System.Text;

namespace SautinSoft.Pdf.Content
{
	/// <summary>
	/// Text with font, colour and layout settings that can be measured, broken into lines and drawn
	/// with <see cref="PdfContentGroup.DrawText(PdfFormattedText, PdfPoint)"/>.
	/// </summary>
	/// <remarks>
	/// Each appended piece of text keeps the font, colour and opacity that were set when it was
	/// appended. A line feed starts a new line; when <see cref="MaxTextWidth"/> is positive, lines
	/// also wrap at spaces (or inside a word that does not fit).
	/// </remarks>
	public sealed class PdfFormattedText : IDisposable
	{
		/// <summary>Appended characters with the style each was appended with.</summary>
		private readonly List<(char Char, Style Style)> chars = new List<(char, Style)>();

		private PdfFont font;
		private PdfColor color = PdfColors.Black;
		private double opacity = 1.0;
		private double lineHeight;
		private double maxTextWidth;
		private PdfTextAlignment textAlignment;
		private PdfTextFormattingMode textFormattingMode;
		private List<PdfFormattedTextLine> lines;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFormattedText"/> class.
		/// </summary>
		public PdfFormattedText()
		{
		}

		/// <summary>
		/// Gets or sets the font of the text appended next. The default is Helvetica at 12 points.
		/// </summary>
		public PdfFont Font
		{
			get => this.font ??= new PdfFont(PdfFontFace.M, 12);
			set => this.font = value ?? throw new ArgumentNullException(nameof(value));
		}

		/// <summary>
		/// Gets or sets the font face of the text appended next, keeping the font size.
		/// </summary>
		public PdfFontFace FontFace
		{
			get => this.Font.Face;
			set => this.Font = new PdfFont(value, this.Font.Size);
		}

		/// <summary>
		/// Gets or sets the font size of the text appended next, keeping the font face.
		/// </summary>
		public double FontSize
		{
			get => this.Font.Size;
			set => this.Font = new PdfFont(this.Font.Face, value);
		}

		/// <summary>
		/// Gets or sets the colour of the text appended next. The default is black.
		/// </summary>
		public PdfColor Color
		{
			get => this.color;
			set => this.color = value;
		}

		/// <summary>
		/// Gets or sets the opacity (0 to 1) of the text appended next. The default is 1.
		/// </summary>
		public double Opacity
		{
			get => this.opacity;
			set
			{
				if (value < 0.0 || value > 1.0)
					throw new ArgumentOutOfRangeException(nameof(value));
				this.opacity = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of each line. Zero (the default) uses the line spacing of the fonts.
		/// </summary>
		public double LineHeight
		{
			get => this.lineHeight;
			set
			{
				this.lineHeight = Math.Max(0.0, value);
				this.lines = null;
			}
		}

		/// <summary>
		/// Gets or sets the width at which lines wrap. Zero (the default) wraps only at line feeds.
		/// </summary>
		public double MaxTextWidth
		{
			get => this.maxTextWidth;
			set
			{
				this.maxTextWidth = Math.Max(0.0, value);
				this.lines = null;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of the lines.
		/// </summary>
		public PdfTextAlignment TextAlignment
		{
			get => this.textAlignment;
			set => this.textAlignment = value;
		}

		/// <summary>
		/// Gets or sets the text formatting mode.
		/// </summary>
		public PdfTextFormattingMode TextFormattingMode
		{
			get => this.textFormattingMode;
			set => this.textFormattingMode = value;
		}

		/// <summary>
		/// Gets the number of characters appended.
		/// </summary>
		public int Length => this.chars.Count;

		/// <summary>
		/// Gets the width of the widest line.
		/// </summary>
		public double Width
		{
			get
			{
				double width = 0.0;
				foreach (PdfFormattedTextLine line in this.GetLines())
					width = Math.Max(width, line.Width);
				return width;
			}
		}

		/// <summary>
		/// Gets the height of all lines together.
		/// </summary>
		public double Height
		{
			get
			{
				double height = 0.0;
				foreach (PdfFormattedTextLine line in this.GetLines())
					height += line.Height;
				return height;
			}
		}

		/// <summary>
		/// Appends text in the current font, colour and opacity.
		/// </summary>
		public PdfFormattedText Append(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				var style = new Style(this.Font, this.color, this.opacity);
				foreach (char c in text)
				{
					if (c != '\r')
						this.chars.Add((c == '\t' ? ' ' : c, style));
				}
				this.lines = null;
			}
			return this;
		}

		/// <summary>
		/// Appends text followed by a line break.
		/// </summary>
		public PdfFormattedText AppendLine(string text)
		{
			return this.Append(text).Append("\n");
		}

		/// <summary>
		/// Appends a line break.
		/// </summary>
		public PdfFormattedText AppendLine()
		{
			return this.Append("\n");
		}

		/// <summary>
		/// Removes all appended text; the font and layout settings stay.
		/// </summary>
		public PdfFormattedText Clear()
		{
			this.chars.Clear();
			this.lines = null;
			return this;
		}

		/// <summary>
		/// Formats one line from the text that starts at the given character index.
		/// </summary>
		/// <param name="startIndex">Index of the first character of the line.</param>
		/// <param name="maxWidth">Width at which the line breaks; zero breaks only at a line feed.</param>
		internal PdfFormattedTextLine FormatLine(int startIndex = 0, double maxWidth = 0.0)
		{
			return this.BuildLine(startIndex, maxWidth, out _);
		}

		/// <summary>
		/// Returns the appended text.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder(this.chars.Count);
			foreach (var item in this.chars)
				builder.Append(item.Char);
			return builder.ToString();
		}

		/// <summary>
		/// Releases the formatted lines and the appended text.
		/// </summary>
		public void Dispose()
		{
			this.Clear();
		}

		/// <summary>
		/// Draws every line, with the bottom-left corner of the text block at the origin.
		/// </summary>
		internal void DrawTo(PdfContentGroup group, PdfPoint origin)
		{
			List<PdfFormattedTextLine> all = this.GetLines();
			double blockWidth = this.maxTextWidth > 0.0 ? this.maxTextWidth : this.Width;
			double top = origin.Y + this.Height;
			foreach (PdfFormattedTextLine line in all)
			{
				top -= line.Height;
				double x = origin.X;
				if (this.textAlignment == PdfTextAlignment.Center)
					x += (blockWidth - line.Width) / 2.0;
				else if (this.textAlignment == PdfTextAlignment.Right)
					x += blockWidth - line.Width;
				line.DrawTo(group, new PdfPoint(x, top));
			}
		}

		private List<PdfFormattedTextLine> GetLines()
		{
			if (this.lines == null)
			{
				var result = new List<PdfFormattedTextLine>();
				int index = 0;
				while (index < this.chars.Count)
					result.Add(this.BuildLine(index, this.maxTextWidth, out index));
				// Text that ends with a line feed ends with an empty line.
				if (this.chars.Count != 0 && this.chars[this.chars.Count - 1].Char == '\n')
					result.Add(this.BuildLine(this.chars.Count, 0.0, out _));
				this.lines = result;
			}
			return this.lines;
		}

		/// <summary>
		/// Takes characters from startIndex up to a line feed or, when maxWidth is positive, up to
		/// the last space that keeps the line within maxWidth. A word longer than the line is broken
		/// where it overflows. Spaces at a wrap are not drawn.
		/// </summary>
		private PdfFormattedTextLine BuildLine(int startIndex, double maxWidth, out int nextIndex)
		{
			int end = startIndex;
			double width = 0.0;
			int lastSpace = -1;
			while (end < this.chars.Count && this.chars[end].Char != '\n')
			{
				var item = this.chars[end];
				double advance = PdfFormattedTextLine.Measure(item.Char, item.Style.Font);
				if (maxWidth > 0.0 && width + advance > maxWidth && item.Char != ' ' && end > startIndex)
				{
					if (lastSpace > startIndex)
					{
						end = lastSpace;
						nextIndex = lastSpace + 1;
						while (nextIndex < this.chars.Count && this.chars[nextIndex].Char == ' ')
							nextIndex++;
						return this.CreateLine(startIndex, end);
					}
					nextIndex = end;
					return this.CreateLine(startIndex, end);
				}
				if (item.Char == ' ')
					lastSpace = end;
				width += advance;
				end++;
			}
			nextIndex = end < this.chars.Count ? end + 1 : end;
			return this.CreateLine(startIndex, end);
		}

		private PdfFormattedTextLine CreateLine(int start, int end)
		{
			var segments = new List<(string Text, Style Style)>();
			var builder = new StringBuilder();
			Style current = null;
			for (int i = start; i < end; i++)
			{
				var item = this.chars[i];
				if (current != null && !current.SameAs(item.Style))
				{
					segments.Add((builder.ToString(), current));
					builder.Clear();
				}
				current = item.Style;
				builder.Append(item.Char);
			}
			if (current != null)
				segments.Add((builder.ToString(), current));
			// An empty line keeps the height of the font in use at its position.
			PdfFont lineFont = current?.Font
				?? (start < this.chars.Count ? this.chars[start].Style.Font : this.chars.Count != 0 ? this.chars[this.chars.Count - 1].Style.Font : this.Font);
			return new PdfFormattedTextLine(segments, lineFont, this.lineHeight);
		}

		/// <summary>
		/// The font, colour and opacity that a piece of text was appended with.
		/// </summary>
		internal sealed class Style
		{
			public Style(PdfFont font, PdfColor color, double opacity)
			{
				this.Font = font;
				this.Color = color;
				this.Opacity = opacity;
			}

			public PdfFont Font { get; }

			public PdfColor Color { get; }

			public double Opacity { get; }

			public bool SameAs(Style other)
			{
				return ReferenceEquals(this.Font, other.Font) && this.Color.Equals(other.Color) && this.Opacity == other.Opacity;
			}
		}
	}
}
