using System.Collections.Generic;
using System.Linq;

namespace SautinSoft.Pdf.Content
{
	/// <summary>
	/// Represents a family of font faces that share a common name and differ in style, weight and stretch.
	/// </summary>
	public sealed class PdfFontFamily
	{
		private readonly string name;

		private readonly PdfFontFace[] faces;

		internal PdfFontFamily(string name, PdfFontFace[] faces)
		{
			this.name = name;
			this.faces = faces;
			foreach (PdfFontFace face in faces)
				face.SetFamily(this);
		}

		internal PdfFontFamily(string name, FontInfo[] fonts)
			: this(name, fonts.Select(font => new PdfFontFace(font)).ToArray())
		{
		}

		/// <summary>
		/// Gets the name of the font family.
		/// </summary>
		public string Name => this.name;

		internal IEnumerable<PdfFontFace> EnumerateFonts()
		{
			return this.faces;
		}

		/// <summary>
		/// Finds the face with exactly the given style, weight and stretch.
		/// </summary>
		internal bool Z(PdfFontStyle style, PdfFontWeight weight, PdfFontStretch stretch, out PdfFontFace face)
		{
			face = this.faces.FirstOrDefault(f => f.Style == style && f.Weight == weight && f.Stretch == stretch);
			return face != null;
		}

		/// <summary>
		/// Returns the name of the font family.
		/// </summary>
		public override string ToString()
		{
			return this.name;
		}
	}
}
