namespace SautinSoft.Pdf.Content
{
	/// <summary>
	///     Defines an enumeration of the possible styles of the glyphs of a font program.
	/// </summary>
	public enum PdfFontStyle
	{
		/// <summary>
		///     Defines that the glyphs are drawn in normal style.
		/// </summary>
		Normal = 0,

		/// <summary>
		///     Defines that the glyphs are drawn in oblique style.
		/// </summary>
		Oblique = 1,

		/// <summary>
		///     Defines that the glyphs are drawn in italic style.
		/// </summary>
		Italic = 2
	}
}
