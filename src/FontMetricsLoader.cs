using System;
using System.Collections.Generic;
using System.IO;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Text;
using SkiaSharp;

/// <summary>
/// Metrics of one of the 14 standard PDF fonts. Names, weight, style and flags are the standard
/// font's own; glyph widths and outlines come from the installed face that the system font manager
/// matches to it (for Helvetica a metric-compatible sans face, and so on).
/// </summary>
internal sealed class FontMetricsLoader : FontInfo
{
	private readonly string postScriptName;
	private readonly string familyName;
	private readonly bool bold;
	private readonly bool italic;
	private readonly bool fixedPitch;
	private readonly bool serif;
	private readonly bool symbolic;

	private FontMetricsLoader(FontDescriptor3 substitute, string postScriptName, string familyName, bool bold, bool italic, bool fixedPitch, bool serif, bool symbolic)
		: base(substitute, null, null)
	{
		this.postScriptName = postScriptName;
		this.familyName = familyName;
		this.bold = bold;
		this.italic = italic;
		this.fixedPitch = fixedPitch;
		this.serif = serif;
		this.symbolic = symbolic;
	}

	/// <summary>
	/// Builds the metrics of a standard font from its PostScript name, such as "Helvetica-Bold".
	/// </summary>
	public static FontMetricsLoader Get(string postScriptName)
	{
		string family = postScriptName.Split('-')[0];
		bool bold = postScriptName.Contains("Bold");
		bool italic = postScriptName.Contains("Italic") || postScriptName.Contains("Oblique");
		string[] substitutes;
		bool fixedPitch = false, serif = false, symbolic = false;
		switch (family)
		{
			case "Courier":
				fixedPitch = true;
				substitutes = new[] { "Courier", "Liberation Mono", "Courier New", "Nimbus Mono PS", "DejaVu Sans Mono", "monospace" };
				break;
			case "Times":
				serif = true;
				substitutes = new[] { "Times", "Liberation Serif", "Times New Roman", "Nimbus Roman", "DejaVu Serif", "serif" };
				break;
			case "Symbol":
				symbolic = true;
				substitutes = new[] { "Symbol", "Standard Symbols PS", "OpenSymbol", "DejaVu Sans", "sans-serif" };
				break;
			case "ZapfDingbats":
				symbolic = true;
				substitutes = new[] { "ZapfDingbats", "D050000L", "Dingbats", "DejaVu Sans", "sans-serif" };
				break;
			default:
				substitutes = new[] { "Helvetica", "Liberation Sans", "Arial", "Nimbus Sans", "DejaVu Sans", "sans-serif" };
				break;
		}
		return new FontMetricsLoader(MatchSystemFont(substitutes, bold, italic), postScriptName, family, bold, italic, fixedPitch, serif, symbolic);
	}

	/// <summary>
	/// The first of the families that the system font manager resolves to a readable sfnt program.
	/// </summary>
	private static FontDescriptor3 MatchSystemFont(string[] families, bool bold, bool italic)
	{
		var style = new SKFontStyle(bold ? (int)SKFontStyleWeight.Bold : (int)SKFontStyleWeight.Normal, (int)SKFontStyleWidth.Normal, italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
		foreach (string family in families)
		{
			using (SKTypeface typeface = SKFontManager.Default.MatchFamily(family, style))
			{
				FontDescriptor3 font = FromTypeface(typeface);
				if (font != null)
					return font;
			}
		}
		return FromTypeface(SKTypeface.Default);
	}

	private static FontDescriptor3 FromTypeface(SKTypeface typeface)
	{
		if (typeface == null)
			return null;
		using (SKStreamAsset asset = typeface.OpenStream(out int index))
		{
			if (asset == null || index != 0 || !asset.HasLength)
				return null;
			byte[] bytes = new byte[asset.Length];
			if (asset.Read(bytes, bytes.Length) != bytes.Length)
				return null;
			return FontDescriptor3.Z(new MemoryStream(bytes, false), null, false);
		}
	}

	public override bool IsStandard() => true;
	public override string GetFullName() => this.postScriptName.Replace('-', ' ');
	public override string GetFamilyName() => this.familyName;
	public override string GetPostScriptName() => this.postScriptName;
	public override string GetUniqueName() => this.postScriptName;
	public override PdfFontWeight GetWeight() => this.bold ? PdfFontWeight.Bold : PdfFontWeight.Normal;
	public override PdfFontStyle GetStyle() => !this.italic ? PdfFontStyle.Normal : this.serif ? PdfFontStyle.Italic : PdfFontStyle.Oblique;
	public override PdfFontStretch GetStretch() => PdfFontStretch.Normal;
	public override bool IsFixedPitch() => this.fixedPitch;
	public override bool IsSerif() => this.serif;
	public override bool IsSymbolic() => this.symbolic;
	public override bool HasSymbolCMap() => this.symbolic;
	public override PdfFontEmbeddingRights GetEmbeddingRights() => PdfFontEmbeddingRights.Installable;

	/// <summary>
	/// Widths of the single-byte codes 32 to 255: through WinAnsi for text fonts, and for the
	/// symbolic fonts through the face's own code page.
	/// </summary>
	public IEnumerable<KeyValuePair<int, double>> GetWidths()
	{
		FontDescriptor3 source = this.Source();
		for (int code = 32; code < 256; code++)
		{
			int codePoint = this.symbolic ? code : PdfEncoding.WinAnsi.GetString(new[] { (byte)code })[0];
			int? glyph = source.Z(codePoint);
			double? width = glyph.HasValue ? source.GetAdvanceWidth(glyph.Value) : null;
			if (width.HasValue)
				yield return new KeyValuePair<int, double>(code, width.Value);
		}
	}
}
