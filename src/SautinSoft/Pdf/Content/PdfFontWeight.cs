namespace SautinSoft.Pdf.Content
{
	/// <summary>
	///     Defines an enumeration of the possible thicknesses of the strokes when glyphs are drawn.
	/// </summary>
	public enum PdfFontWeight
	{
		/// <summary>
		///     Defines the thinness of the glyphs strokes.
		/// </summary>
		Thin = 100,

		/// <summary>
		///     Defines the extra lightness of the glyphs strokes.
		/// </summary>
		ExtraLight = 200,

		/// <summary>
		///     Defines the lightness of the glyphs strokes.
		/// </summary>
		Light = 300,

		/// <summary>
		///     Defines the normal type of the glyphs strokes.
		/// </summary>
		Normal = 400,

		/// <summary>
		///     Defines the medium type of the glyphs strokes. Somehow thicker that normal one.
		/// </summary>
		Medium = 500,

		/// <summary>
		///     Defines the semi-boldness of the glyphs strokes. Thicker that the medium type.
		/// </summary>
		SemiBold = 600,

		/// <summary>
		///     Defines the boldness of the glyphs strokes. Thicker that the semi-bold type.
		/// </summary>
		Bold = 700,

		/// <summary>
		///     Defines the extra boldness of the glyphs strokes.
		/// </summary>
		ExtraBold = 800,

		/// <summary>
		///     Defines the blackness of the glyphs strokes. The maximum thick type.
		/// </summary>
		Black = 900
	}
}
