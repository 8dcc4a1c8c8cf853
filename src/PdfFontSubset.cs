/*
 * Records which characters and glyphs are drawn with one font source and hands out a lazily
 * created single-byte font and composite font that share that record. CommitFontChanges then
 * rewrites both fonts' PDF dictionaries from the record. The GetFont family fills m_chars and
 * m_cids and sets m_isChanged. A commit sets the descriptor's font program and name, rebuilds the
 * Widths or W arrays and the ToUnicode streams, reloads each font and clears the flag, so a commit
 * with nothing new returns at once.
 */
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal sealed class PdfFontSubset
{
	/// <summary>
	/// Maps a glyph index to its text. Single-byte glyphs get an empty array, which keeps them out
	/// of the composite ToUnicode map while they still count for subsetting and W.
	/// </summary>
	private readonly Dictionary<Int32, Char[]> m_cids;
	/// <summary>
	/// Holds the characters drawn with the simple font, and these set FirstChar, LastChar and
	/// Widths.
	/// </summary>
	private readonly HashSet<Char> m_chars;
	private SimpleFont m_latinFont;
	private FontCidWidths m_font0;
	private Boolean m_isChanged;
	/// <summary>
	/// When true, the program is cut down to the m_cids glyphs and the font name gets a random
	/// prefix.
	/// </summary>
	private Boolean m_cleanFont;
	private Boolean m_forceUpdatingFontPalette;
	private readonly FontInfo m_pdfFontPalette;
	private readonly FontDescriptor2 m_fontDescriptor;

	public PdfFontSubset(FontInfo fonts, Boolean forceUpdatingFontPalette, Boolean cleanFont)
	{
		this.m_chars = new HashSet<Char>();
		this.m_cids = new Dictionary<Int32, Char[]>();
		this.m_forceUpdatingFontPalette = forceUpdatingFontPalette;
		this.m_cleanFont = cleanFont;
		// Without cleaning, every code from 32 to 255 is preloaded, so the simple font's Widths
		// span that whole range.
		if (!cleanFont)
		{
			for (Int32 c = 32; c < 256; ++c) this.m_chars.Add((Char)c);
		}
		this.m_pdfFontPalette = fonts;
		this.m_fontDescriptor = fonts.GetFontDescriptor().CloneWithoutFontFile();
	}

	public FontInfo GetSource()
	{
		return this.m_pdfFontPalette;
	}

	public FontDescriptor2 GetResource()
	{
		return this.m_fontDescriptor;
	}

	public PdfBasicFont GetFont(Int32[] codePoints, s1[] glyphIndices)
	{
		// A single code point drawn by a single glyph and lying in 32..255 uses the single-byte
		// font, so [65] goes there. [0x4E2D], or two code points behind one ligature glyph, go to
		// the composite font.
		if (codePoints.Length != 1 || glyphIndices.Length != 1 || codePoints[0] < 32 || codePoints[0] >= 256)
			return this.GetCompositeFont(codePoints, glyphIndices);
		else
			return this.GetSingleByteFont(codePoints, glyphIndices);
	}

	public SimpleFont GetSingleByteFont(Int32[] codePoints, s1[] glyphIndices)
	{
		if (this.m_chars.Add((Char)codePoints[0])) this.m_isChanged = true;
		if (!this.m_cids.ContainsKey(glyphIndices[0].Z()))
		{
			this.m_cids.Add(glyphIndices[0].Z(), Array.Empty<Char>());
			this.m_isChanged = true;
		}
		// The first call picks the font kind by IsStandard and caches it, so later calls and
		// GetSimpleFont return that same object.
		return (this.m_latinFont = this.m_latinFont ?? (this.GetSource().IsStandard() ? (SimpleFont)Type1Font.CreateNew(this) : UO.Z(this)));
	}

	public SimpleFont jbn()
	{
		return this.GetSimpleFont();
	}

	public SimpleFont GetSimpleFont()
	{
		return this.m_latinFont = this.m_latinFont ?? (this.GetSource().IsStandard() ? (SimpleFont)Type1Font.CreateNew(this) : UO.Z(this));
	}

	public FontCidWidths GetCompositeFont(Int32[] codePoints, s1[] glyphIndices)
	{
		foreach (s1 ti in glyphIndices)
		{
			if (!this.m_cids.ContainsKey(ti.Z()))
			{
				// Every glyph in the call gets the characters built from the whole codePoints
				// array, so a ligature glyph carries its full text. Only the first mapping for a
				// glyph is kept.
				this.m_cids.Add(ti.Z(), ByteParser.Z(codePoints).ToArray());
				this.m_isChanged = true;
			}
		}
		return (this.m_font0 = this.m_font0 ?? FontCidWidths.CreateFromSource(this));
	}

	public FontCidWidths GetOrCreateCompositeFont()
	{
		return (this.m_font0 = this.m_font0 ?? FontCidWidths.CreateFromSource(this));
	}

	public void ResetGlyphSet()
	{
		// Does nothing unless cleaning is on. It then refills 32..255 and turns cleaning off, so
		// the next commit embeds the full program under its plain name. m_cids is kept.
		if (!this.m_cleanFont)
			return;
		this.m_chars.Clear();
		for (Int32 c = 32; c < 256; ++c) this.m_chars.Add((Char)c);
		this.m_isChanged = true;
		this.m_cleanFont = false;
	}

	/// <summary>
	/// Writes one single-code range per glyph, sorted by key. Glyph 0x41 with text "A" gives
	/// "&lt;0041&gt; &lt;0041&gt; &lt;0041&gt;". Entries with no text are left out and not counted.
	/// A simple font's codes are one byte: its map declares the code space &lt;00&gt; &lt;FF&gt;
	/// and writes "&lt;41&gt; &lt;41&gt; &lt;0041&gt;".
	/// </summary>
	private static void Update(PdfStream stream, IDictionary<Int32, Char[]> cids, Boolean singleByte = false)
	{
		using (Stream s0 = stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
		using (StreamWriter sw = new StreamWriter(s0, Encoding.ASCII))
		{
			sw.Write("#C\n");
			sw.Write("/CIDInit /ProcSet findresource begin\n");
			if (singleByte)
				sw.Write("1 begincodespacerange\n<00> <FF>\nendcodespacerange\n");
			KeyValuePair<Int32, Char[]>[] mappings = cids.Where(kvp => kvp.Value.Length > 0).OrderBy(kvp => kvp.Key).ToArray();
			sw.Write("{0} beginbfrange\n", mappings.Length);
			foreach (var map in mappings)
				sw.Write(singleByte ? "<{0:X2}> <{0:X2}> <{1}>\n" : "<{0:X4}> <{0:X4}> <{1}>\n", map.Key, String.Join(String.Empty, map.Value.Select(ch => $@"{ (Int32)ch:X4}")));
			sw.Write("endbfrange\n");
			sw.Write("end");
		}
	}

	public void CommitFontChanges()
	{
		if (!this.m_isChanged)
			return;
		// The program is replaced only when forced or once a composite font has been handed out.
		Boolean updatePaletteFont = this.m_forceUpdatingFontPalette || this.m_font0 != null;
		if (this.GetSource().IsSymbolic())
		{
			if (!this.GetSource().IsStandard() && updatePaletteFont)
				this.GetResource().SetFontProgram(this.GetSource().Source());
		}
		else
		{
			if (updatePaletteFont)
				this.GetResource().SetFontProgram(
					this.m_cleanFont ? this.GetSource().Source().Z(new HashSet<Int32>(this.m_cids.Keys)) : this.GetSource().Source());
		}

		String fontName;

		if (this.GetSource().IsStandard())
			fontName = this.GetResource().GetFontName();
		else
		{
			if (this.m_cleanFont && updatePaletteFont)
			{
				Random rnd = new Random();
				// A subset is named with six random capital letters, a plus sign and then the
				// program's own name.
				fontName = string.Join(string.Empty, Enumerable.Range(0, 6).Select(x => ((Char)rnd.Next('A', 'Z')).ToString())) + "+" + this.GetSource().Source().y();
			}
			else
				fontName = this.GetSource().Source().y();

			this.GetResource().SetFontName(fontName);
		}

		if (this.m_latinFont != null)
		{
			PdfDictionary fontDictionary = this.m_latinFont.GetDictionary();
			fontDictionary[PdfName.BaseFont] = PdfName.Create(fontName);

			// An existing Widths array is emptied and refilled in place, and otherwise a new
			// indirect array is attached.
			PdfArray widths = DictionaryChain.GetEntryResolved(fontDictionary, PdfName.Widths, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
			if (widths == null)
			{
				widths = PdfArray.Create();
				fontDictionary[PdfName.Widths] = widths.MakeIndirect(true);
			}
			else
				widths.Clear();
			// Symbolic fonts take their codes from PdfEncoding.Byte, and standard fonts use
			// WinAnsi without an Encoding entry. Other fonts write WinAnsiEncoding into the
			// dictionary.
			PdfEncoding encoding0;
			if (this.GetSource().IsSymbolic())
			{
				// Among symbolic sources only two faces get an encoding, and for any other one
				// ToUnicode is left as it was.
				PdfEncoding encoding = (Object)this.GetSource() == (Object)PdfFontFace.p.Z() ? PdfEncoding.y() :
					(Object)this.GetSource() == (Object)PdfFontFace.O.Z() ? PdfEncoding.b() : null;
				if (encoding != null)
				{
					Dictionary<Int32, Char[]> map = this.m_chars.Where(ch => ch >= 32 && ch < 256).ToDictionary(ch => (Int32)ch, ch => encoding.GetString(new Byte[] { (Byte)ch }).ToCharArray());
					// If no character decodes to text, the ToUnicode entry is removed instead of
					// being written empty.
					if (map.Any(kvp => kvp.Value.Length > 0))
					{
						PdfStream toUnicode = DictionaryChain.GetEntryResolved(fontDictionary, PdfName.ToUnicode, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
						if (toUnicode == null)
						{
							toUnicode = PdfStream.Create();
							toUnicode.Filters.AddFilter(PdfFilterType.FlateDecode);
							fontDictionary[PdfName.ToUnicode] = toUnicode.ToIndirect(true);
						}
						PdfFontSubset.Update(toUnicode, map, true);
					}
					else
						fontDictionary.Remove(PdfName.ToUnicode);
				}
				encoding0 = PdfEncoding.Byte;
			}
			else if (this.GetSource().IsStandard())
				encoding0 = PdfEncoding.WinAnsi;
			else
			{
				encoding0 = PdfEncoding.WinAnsi;
				fontDictionary[PdfName.Encoding] = PdfName.WinAnsiEncoding;
			}
			// The codes of the used characters set the range: {'A','C'} under WinAnsi gives 65 and
			// 67, so Widths gets three entries, with 0 for 'B'.
			Byte[] cds = encoding0.GetBytes(new String(this.m_chars.ToArray()));
			if (cds.Length == 0)
			{
				fontDictionary[PdfName.FirstChar] = PdfInteger.Create(0);
				fontDictionary[PdfName.LastChar] = PdfInteger.Create(0);
			}
			else
			{
				Byte first = cds.Min(); Byte last = cds.Max();
				fontDictionary[PdfName.FirstChar] = PdfInteger.Create(first);
				fontDictionary[PdfName.LastChar] = PdfInteger.Create(last);
				// The fallback is the width of glyph 0 times 1000, or 1000 when that width is
				// unknown, so 0.278 becomes 278.
				PdfInteger minWidth = PdfInteger.Create((Int32)Math.Round((this.GetSource().Source().jdn(0) ?? 1) * 1000, MidpointRounding.AwayFromZero));
				foreach (Int32 code in Enumerable.Range(first, last - first + 1))
				{
					// Each code is decoded on its own, so a code the encoding leaves undefined
					// still takes its place, with width 0.
					String decoded = encoding0.GetString(new Byte[] { (Byte)code });
					Char ch = decoded.Length == 0 ? '\0' : decoded[0];
					if (!this.m_chars.Contains(ch))
						widths.Add(PdfInteger.Create(0));
					else
					{
						// A character with no glyph index or no known width takes minWidth.
						Int32? idx = this.GetSource().Source().Z((Int32)ch);
						Double? width;
						if (idx.HasValue && (width = this.GetSource().Source().jdn(idx.Value)) != null)
							widths.Add(PdfInteger.Create((Int32)Math.Round(width.Value * 1000, MidpointRounding.AwayFromZero)));
						else
							widths.Add(minWidth);
					}
				}
			}
			this.m_latinFont.LoadFromDictionary();
		}
		if (this.m_font0 != null)
		{
			PdfDictionary type0FontDictionary = this.m_font0.GetDictionary();
			type0FontDictionary[PdfName.BaseFont] = PdfName.Create(fontName);
			PdfDictionary dFont = this.m_font0.GetDescendantFont();
			dFont[PdfName.BaseFont] = PdfName.Create(fontName);
			// Identity makes each CID equal a glyph index, which matches the m_cids keys used for
			// W and ToUnicode.
			dFont[PdfName.CIDToGIDMap] = PdfName.Identity;

			PdfArray w = DictionaryChain.GetEntryResolved(dFont, PdfName.W, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
			if (w == null)
			{
				w = PdfArray.Create();
				dFont[PdfName.W] = w.MakeIndirect(true);
			}
			else
				w.Clear();
			// Glyph 0 is skipped, and each other glyph with a known width gets its own c [w] entry
			// in key order. Widths keep three decimals, so 0.6667 for glyph 36 gives 36 [666.7].
			foreach (KeyValuePair<Int32, Char[]> kvp in this.m_cids.Where(kvp => kvp.Key > 0).OrderBy(kvp => kvp.Key))
			{
				Double? width = this.GetSource().Source().jdn(kvp.Key);
				if (width != null)
				{
					w.Add(PdfInteger.Create(kvp.Key));
					w.Add(PdfArray.Create(new PdfNumber[] { PdfNumber.Create(Math.Round(width.Value * 1000, 3, MidpointRounding.AwayFromZero)) }));
				}
			}
			if (w.Count == 0)
				dFont.Remove(PdfName.W);

			// Glyphs that came only through single-byte requests never cause a ToUnicode stream to
			// be written.
			if (this.m_cids.Any(kvp => kvp.Value.Length > 0))
			{
				PdfStream toUnicode = DictionaryChain.GetEntryResolved(type0FontDictionary, PdfName.ToUnicode, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
				if (toUnicode == null)
				{
					toUnicode = PdfStream.Create();
					toUnicode.Filters.AddFilter(PdfFilterType.FlateDecode);
					type0FontDictionary[PdfName.ToUnicode] = toUnicode.ToIndirect(true);
				}
				PdfFontSubset.Update(toUnicode, this.m_cids);
			}
			else
				type0FontDictionary.Remove(PdfName.ToUnicode);
			this.m_font0.InitializeFont();
		}

		// The flag is cleared last, so a repeat commit with no new text does nothing.
		this.m_isChanged = false;
	}
}
