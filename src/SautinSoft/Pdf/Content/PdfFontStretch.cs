namespace SautinSoft.Pdf.Content
{
	/// <summary>
	///     Defines an enumeration of the possible widths of the glyphs of a font program.
	/// </summary>
	public enum PdfFontStretch
	{
		/// <summary>
		///     Defines the ultra condensed width of the glyphs.
		/// </summary>
		UltraCondensed = 1,

		/// <summary>
		///     Defines the extra condensed width of the glyphs.
		/// </summary>
		ExtraCondensed = 2,

		/// <summary>
		///     Defines the condensed width of the glyphs.
		/// </summary>
		Condensed = 3,

		/// <summary>
		///     Defines the semi-condensed width of the glyphs.
		/// </summary>
		SemiCondensed = 4,

		/// <summary>
		///     Defines the normal width of the glyphs.
		/// </summary>
		Normal = 5,

		/// <summary>
		///     Defines the semi-expanded width of the glyphs.
		/// </summary>
		SemiExpanded = 6,

		/// <summary>
		///     Defines the expanded width of the glyphs.
		/// </summary>
		Expanded = 7,

		/// <summary>
		///     Defines the extra expanded width of the glyphs.
		/// </summary>
		ExtraExpanded = 8,

		/// <summary>
		///     Defines the ultra expanded width of the glyphs.
		/// </summary>
		UltraExpanded = 9
	}
}
