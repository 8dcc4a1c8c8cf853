/*
 * Builds Type1 simple fonts from existing PDF font dictionaries or from a new font subset, and
 * fixes each character code's text and width. A static table maps lowercase BaseFont names to
 * standard faces, which are wrapped in StandardFontFace so that built-in metrics stand in for an
 * embedded program. Loading always runs the base dictionary load first, then MapGlyphsFromProgram,
 * then LoadWidths. ApplyDifferences rewrites glyphTable entries from an encoding Differences
 * array.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

internal class Type1Font : SimpleFont
{
	/// <summary>
	/// Keys are lowercase, matching the lowercased BaseFont lookup in FromDictionary.
	/// </summary>
	private static readonly Dictionary<string, PdfFontFace> standardFonts;

	static Type1Font()
	{
		Type1Font.standardFonts = new Dictionary<string, PdfFontFace>();
		Type1Font.standardFonts[StringLookup.Get(-1718234985)] = PdfFontFace.Courier;
		Type1Font.standardFonts[StringLookup.Get(-1718234971)] = PdfFontFace.CourierBold;
		Type1Font.standardFonts[StringLookup.Get(-1718234956)] = PdfFontFace.CourierBoldOblique;
		Type1Font.standardFonts[StringLookup.Get(-1718235319)] = PdfFontFace.CourierOblique;
		Type1Font.standardFonts[StringLookup.Get(-1718235294)] = PdfFontFace.Helvetica;
		Type1Font.standardFonts[StringLookup.Get(-1718235284)] = PdfFontFace.HelveticaBold;
		Type1Font.standardFonts[StringLookup.Get(-1718235391)] = PdfFontFace.HelveticaBoldOblique;
		Type1Font.standardFonts[StringLookup.Get(-1718235365)] = PdfFontFace.HelveticaOblique;
		Type1Font.standardFonts[StringLookup.Get(-1718235343)] = PdfFontFace.Symbol;
		Type1Font.standardFonts[StringLookup.Get(-1718235199)] = PdfFontFace.Times;
		Type1Font.standardFonts[StringLookup.Get(-1718235180)] = PdfFontFace.TimesBold;
		Type1Font.standardFonts[StringLookup.Get(-1718235156)] = PdfFontFace.TimesBoldItalic;
		Type1Font.standardFonts[StringLookup.Get(-1718273131)] = PdfFontFace.TimesItalic;
		Type1Font.standardFonts[StringLookup.Get(-1718235256)] = PdfFontFace.ZapfDingbats;
	}

	private Type1Font(PdfDictionary dictionary, PdfFontSubset subset) : base(dictionary, subset)
	{
	}

	/// <summary>
	/// Glyph names resolve to characters through CharCodeMap first, then through a name-to-code
	/// map. That map comes from the embedded FontFile3 program, or from the font metrics if there
	/// is no such stream or reading it throws.
	/// </summary>
	private protected override void ApplyDifferences(PdfArray array)
	{
		IDictionary<string, int> idictionary = null;
		PdfStream pdfStream = null;
		if (this.FontDescriptor != null)
		{
			pdfStream = DictionaryChain.GetEntryResolved(this.FontDescriptor.GetDictionary(), PdfName.FontFile3, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Stream
			}) as PdfStream;
		}
		if (pdfStream != null)
		{
			try
			{
				using (Stream source = pdfStream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
				{
					idictionary = new ReadOnlyDictionary<string, int>(new FontFileReader(source).GetGlyphCodes());
				}
			}
			catch
			{
				idictionary = this.GetFontMetrics().GetGlyphMap();
			}
		}
		else
		{
			idictionary = this.GetFontMetrics().GetGlyphMap();
		}
		// Current code: an integer in the array sets it, and each name is applied to it and then
		// advances it, so [32 /space /a] gives code 32 space and code 33 a.
		int num = 0;
		for (int i = 0; i < array.Count; i++)
		{
			PdfBasicObject basicObject = ObjectEnumerations.GetResolvedItem(array, i, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Number,
				PdfBasicObjectType.Name
			});
			PdfInteger pdfInteger = basicObject as PdfInteger;
			if (pdfInteger != null)
			{
				num = pdfInteger.Value;
			}
			else
			{
				string text = ((PdfName)basicObject).ToText();
				ValueTuple<int?, char[], int, double> valueTuple;
				// Only codes already in glyphTable change, yet the code still advances for a
				// skipped name, so later names stay aligned.
				if (this.glyphTable.TryGetValue(num, out valueTuple))
				{
					int num2;
					// A return of 0 means CharCodeMap does not know the name. Only the text slot
					// changes; the tuple's other items are kept.
					if ((num2 = CharCodeMap.GetCode(text)) != 0)
					{
						this.glyphTable[num] = new ValueTuple<int?, char[], int, double>(valueTuple.Item1, new char[]
						{
							(char)num2
						}, valueTuple.Item3, valueTuple.Item4);
					}
					else if (idictionary != null && idictionary.TryGetValue(text, out num2))
					{
						this.glyphTable[num] = new ValueTuple<int?, char[], int, double>(valueTuple.Item1, new char[]
						{
							(char)num2
						}, valueTuple.Item3, valueTuple.Item4);
					}
				}
				num++;
			}
		}
	}

	internal override void LoadFromDictionary()
	{
		base.LoadFromDictionary();
		this.MapGlyphsFromProgram();
		this.LoadWidths();
	}

	internal override PdfString CreateLiteralString(params char[] charArray)
	{
		// Symbolic fonts write raw bytes; others are encoded as WinAnsi.
		return PdfString.Create(new string(charArray), this.GetFontMetrics().IsSymbolic() ? PdfEncoding.Byte : PdfEncoding.WinAnsi, PdfStringForm.Literal);
	}

	public static Type1Font FromDictionary(PdfDictionary fontDictionary)
	{
		// GetOrCreate keeps one font object per dictionary, so the factory, and its loading, runs
		// only when none is stored yet.
		Type1Font result = fontDictionary.GetOrCreate<Type1Font>(() => {
			PdfFontFace fontFace;
			// A BaseFont that matches the standard table, case-insensitively, gets a
			// StandardFontFace with built-in metrics; any other name, or a missing one (read as
			// PdfName.Default), gets a plain Type1Font.
			Type1Font font = Type1Font.standardFonts.TryGetValue(DictionaryChain.GetEntryOrDefault<PdfName>(fontDictionary, PdfName.BaseFont, PdfName.Default).ToText().ToLowerInvariant(), out fontFace) ? new StandardFontFace(fontDictionary, fontFace.GetFontInfo()) : new Type1Font(fontDictionary, null);
			font.LoadFromDictionary();
			return font;
		});
		return result;
	}

	public static Type1Font CreateNew(PdfFontSubset subset)
	{
		PdfDictionary pdfDictionary = PdfDictionary.Create();
		pdfDictionary.CreateIfMissing();
		pdfDictionary[PdfName.Type] = PdfName.Font;
		pdfDictionary[PdfName.Subtype] = PdfName.Type1;
		pdfDictionary[PdfName.BaseFont] = PdfName.Create(subset.GetResource().GetFontName());
		// The dictionary starts with a code range of 0 to 0 and an empty indirect Widths array.
		pdfDictionary[PdfName.FirstChar] = PdfInteger.Create(0);
		pdfDictionary[PdfName.LastChar] = PdfInteger.Create(0);
		pdfDictionary[PdfName.Widths] = PdfArray.Create().MakeIndirect(true);
		// An Encoding entry is written only when the font resource has no built-in encoding.
		if (!subset.GetResource().HasBuiltInEncoding())
		{
			pdfDictionary[PdfName.Encoding] = PdfName.WinAnsiEncoding;
		}
		pdfDictionary[PdfName.FontDescriptor] = subset.GetResource().GetDictionary().MakeIndirect(true);
		Type1Font type1Font = new Type1Font(pdfDictionary, subset);
		type1Font.LoadFromDictionary();
		return type1Font;
	}

	/// <summary>
	/// The three font-info accessors below all return the one FontInfo passed in, so metrics, face
	/// and source come from the same standard face.
	/// </summary>
	private sealed class StandardFontFace : Type1Font
	{
		private readonly FontInfo fontInfo;

		public StandardFontFace(PdfDictionary dictionary, FontInfo fontInfo) : base(dictionary, null)
		{
			this.fontInfo = fontInfo;
		}

		internal override FontInfo GetFontFace()
		{
			return this.fontInfo;
		}

		internal override FontInfo GetFontMetrics()
		{
			return this.fontInfo;
		}

		private protected override FontInfo GetFontSource()
		{
			return this.fontInfo;
		}

		private protected override void LoadWidths()
		{
			// The cast throws InvalidCastException unless fontInfo is a FontMetricsLoader. Widths
			// are stored only for codes already present in glyphTable, and base.LoadWidths runs
			// after them.
			foreach (KeyValuePair<int, double> pair in ((FontMetricsLoader)this.fontInfo).GetWidths())
			{
				ValueTuple<int?, char[], int, double> valueTuple;
				if (this.glyphTable.TryGetValue(pair.Key, out valueTuple))
				{
					this.glyphTable[pair.Key] = new ValueTuple<int?, char[], int, double>(valueTuple.Item1, valueTuple.Item2, valueTuple.Item3, pair.Value);
				}
			}
			base.LoadWidths();
		}
	}
}
