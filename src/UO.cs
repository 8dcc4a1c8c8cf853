using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

/// <summary>
/// A simple TrueType font. Glyphs come from the font program through its character maps, and the
/// Widths array overrides the program's advances. New fonts are written in WinAnsi.
/// </summary>
internal sealed class UO : SimpleFont
{
	private UO(PdfDictionary dictionary, PdfFontSubset subset) : base(dictionary, subset)
	{
	}

	/// <summary>
	/// Glyphs are mapped before widths because LoadWidths only updates glyphTable entries that
	/// already exist.
	/// </summary>
	internal override void LoadFromDictionary()
	{
		base.LoadFromDictionary();
		this.MapGlyphsFromProgram();
		this.LoadWidths();
	}

	internal override PdfString CreateLiteralString(params char[] charArray)
	{
		return PdfString.Create(new string(charArray), PdfEncoding.WinAnsi, PdfStringForm.Literal);
	}

	public static UO FromDictionary(PdfDictionary dictionary)
	{
		return PdfObjectExtensions.GetOrCreate<UO>(dictionary, () =>
		{
			UO font = new UO(dictionary, null);
			font.LoadFromDictionary();
			return font;
		});
	}

	/// <summary>
	/// A new TrueType font for the single-byte text of a subset. FirstChar, LastChar and Widths
	/// start empty and are filled when the subset commits its changes.
	/// </summary>
	public static UO Z(PdfFontSubset subset)
	{
		PdfDictionary pdfDictionary = PdfDictionary.Create();
		pdfDictionary[PdfName.Type] = PdfName.Font;
		pdfDictionary[PdfName.Subtype] = PdfName.TrueType;
		pdfDictionary[PdfName.BaseFont] = PdfName.Create(subset.GetResource().GetFontName());
		pdfDictionary[PdfName.FirstChar] = PdfInteger.Create(0);
		pdfDictionary[PdfName.LastChar] = PdfInteger.Create(0);
		pdfDictionary[PdfName.Widths] = PdfArray.Create().MakeIndirect(true);
		pdfDictionary[PdfName.Encoding] = PdfName.WinAnsiEncoding;
		pdfDictionary[PdfName.FontDescriptor] = subset.GetResource().GetDictionary().MakeIndirect(true);
		UO font = new UO(pdfDictionary, subset);
		font.LoadFromDictionary();
		return font;
	}
}
