using System.Collections.Generic;

/// <summary>
/// A document's pool of font subsets: one subset per source font and subsetting mode, shared by
/// everything drawn with that font in the document.
/// </summary>
internal sealed class ZO
{
	private readonly Dictionary<(FontInfo, bool, bool), PdfFontSubset> subsets = new Dictionary<(FontInfo, bool, bool), PdfFontSubset>();

	/// <summary>The subset for the font, created on first use.</summary>
	internal PdfFontSubset Z(FontInfo font, bool forceUpdatingFontPalette, bool cleanFont)
	{
		PdfFontSubset subset;
		if (!this.subsets.TryGetValue((font, forceUpdatingFontPalette, cleanFont), out subset))
		{
			subset = new PdfFontSubset(font, forceUpdatingFontPalette, cleanFont);
			this.subsets.Add((font, forceUpdatingFontPalette, cleanFont), subset);
		}
		return subset;
	}
}
