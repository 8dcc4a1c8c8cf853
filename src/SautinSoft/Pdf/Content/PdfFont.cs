using System;

namespace SautinSoft.Pdf.Content
{
	/// <summary>
	/// Represents a font: a font face drawn at a size.
	/// </summary>
	public sealed class PdfFont
	{
		private readonly PdfFontFace face;

		private readonly double size;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFont"/> class.
		/// </summary>
		/// <param name="face">The font face.</param>
		/// <param name="size">The font size in points.</param>
		public PdfFont(PdfFontFace face, double size)
		{
			this.face = face ?? throw new ArgumentNullException(nameof(face));
			this.size = size;
		}

		/// <summary>
		/// Gets the font face.
		/// </summary>
		public PdfFontFace Face => this.face;

		/// <summary>
		/// Gets the font size in points.
		/// </summary>
		public double Size => this.size;

		/// <summary>
		/// Returns the face and the size.
		/// </summary>
		public override string ToString()
		{
			return this.face + " " + this.size.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
