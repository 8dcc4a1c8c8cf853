/*
 * SimpleFont builds a table that maps each single-byte character code to a tuple of an optional
 * code for symbolic cmap lookup, the Unicode text, a glyph id and a width, and then decodes
 * strings through it. LoadFromDictionary starts a new table, fills codes 0 to 255 from the
 * Encoding entry, applies any Differences on top, and then lets a ToUnicode CMap replace the text.
 * LoadWidths and MapGlyphsFromProgram only update entries that already exist, so they depend on
 * that table being filled first. DecodeGlyphs turns every byte of a string into one GlyphInfo.
 */
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal abstract partial class SimpleFont : PdfBasicFont
{
    /// <summary>
    /// Keyed by byte code; tuple items are the optional code for symbolic cmap lookup, the text,
    /// the glyph id and the width.
    /// </summary>
    private protected Dictionary<int, (int?, char[], int, double)> glyphTable;

    private protected SimpleFont(PdfDictionary dictionary, PdfFontSubset module)
        : base(dictionary, module) { }

    /// <summary>
    /// Yields null when FontDescriptor is absent or does not resolve to a dictionary.
    /// </summary>
    internal override FontDescriptor2 FontDescriptor =>
        DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.FontDescriptor, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary fontDescDict
        ? FontDescriptor2.FromDictionary(fontDescDict)
        : null;

    internal override string BaseFontName
    {
        get
        {
            // Falls back to PdfName.Default when the font has no BaseFont entry.
            var baseFont = DictionaryChain.GetEntryOrDefault<PdfName>(PdfObjectExtensions.GetDictionary(this), PdfName.BaseFont, PdfName.Default);
            return baseFont.ToText();
        }
    }

    /// <summary>
    /// Overwrites all 256 entries, so every code from 0 to 255 exists afterwards; glyph ids and
    /// widths restart at 0.
    /// </summary>
    private protected virtual void ApplyEncoding(PdfName encodingName)
    {
        char[] chars = null;
        // Prefers the descriptor's Symbolic flag and asks FontInfo only when there is no
        // descriptor.
        bool isSymbolic = FontDescriptor != null
            ? FontDescriptor.IsSymbolic()
            : FontInfo.IsSymbolic();
        // A name matching none of the three gives Standard text for a non-symbolic font and no
        // text table for a symbolic one.
        if (PdfName.WinAnsiEncoding.Equals(encodingName))
            chars = DecodeAll(PdfEncoding.WinAnsi);
        else if (PdfName.MacRomanEncoding.Equals(encodingName))
            chars = DecodeAll(PdfEncoding.GetMacRoman());
        else if (PdfName.MacExpertEncoding.Equals(encodingName))
            chars = DecodeAll(PdfEncoding.GetMacExpert());
        else
            chars = isSymbolic ? null : DecodeAll(PdfEncoding.GetStandard());

        // Symbolic font without a named encoding: WinAnsi supplies the text, and each code is kept
        // in Item1 so MapGlyphsFromProgram can look it up in a symbolic cmap.
        if (chars == null)
        {
            chars = DecodeAll(PdfEncoding.WinAnsi);
            for (int i = 0; i < 256; i++)
                glyphTable[i] = (i, new char[] { chars[i] }, 0, 0);
        }
        else
            for (int i = 0; i < 256; i++)
                glyphTable[i] = (isSymbolic ? i : (int?)null, new char[] { chars[i] }, 0, 0);

    }

    /// <summary>
    /// Reads a Differences array: an integer sets the current code, and each glyph name gives that
    /// code its text and then advances it. Names without a known Unicode value keep the code's text.
    /// </summary>
    private protected virtual void ApplyDifferences(PdfArray array)
    {
        // Names that come before any integer start at code 0.
        int code = 0;
        for (int i = 0; i < array.Count; i++)
        {
            PdfBasicObject item = ObjectEnumerations.GetResolvedItem(array, i, new[] { PdfBasicObjectType.Number, PdfBasicObjectType.Name });
            if (item is PdfInteger integer)
            {
                code = integer.Value;
                continue;
            }
            int unicode = CharCodeMap.GetCode(((PdfName)item).ToText());
            // An unknown name (0) leaves the entry as it is, and codes missing from the table are
            // skipped, yet the code still advances below.
            if (unicode != 0 && glyphTable.TryGetValue(code, out var current))
                glyphTable[code] = (current.Item1, ByteParser.Z(new[] { unicode }).ToArray(), current.Item3, current.Item4);
            code++;
        }
    }

    /// <summary>
    /// Widths[i] belongs to FirstChar + i; LastChar only has to be present and does not limit the
    /// loop.
    /// </summary>
    private protected virtual void LoadWidths()
    {
        var widthsArray = (PdfArray)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Widths, true, new[] { PdfBasicObjectType.Array });
        var firstChar = (PdfInteger)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.FirstChar, true, new[] { PdfBasicObjectType.Number });
        var lastChar = (PdfInteger)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.LastChar, true, new[] { PdfBasicObjectType.Number });

        if (widthsArray != null && firstChar != null && lastChar != null)
        {
            int first = firstChar.Value;

            for (int i = 0; i < widthsArray.Count; i++)
            {
                int key = first + i;
                // Codes outside the table are skipped.
                if (glyphTable.TryGetValue(key, out var current))
                {
                    // Widths are in thousandths of a text-space unit, so with FirstChar 32 a first
                    // width of 500 stores 0.5 for code 32.
                    glyphTable[key] = (
                    current.Item1,
                    current.Item2,
                    current.Item3,
                    ((PdfNumber)ObjectEnumerations.GetResolvedItem(widthsArray, i, new[] { PdfBasicObjectType.Number })).Value / 1000.0
                    );
                }
            }
        }
    }

    /// <summary>
    /// Tries the font program's cmaps in three stages and returns after the first stage that
    /// applies; if no matching cmap exists the table stays unchanged.
    /// </summary>
    private protected void MapGlyphsFromProgram()
    {
        FontInfo wrapper = FontInfo;
        ItemSource symbolic = wrapper.Source().FindCmap(3, 0);
        ItemSource onePointZero = wrapper.Source().FindCmap(1, 0);

        // Symbolic stage: a (3,0) cmap, or a (1,0) cmap when the descriptor is marked symbolic.
        if (symbolic != null || (onePointZero != null && FontDescriptor != null && FontDescriptor.IsSymbolic()))
        {
            symbolic ??= onePointZero;

            foreach (var keyCode in Enumerable.Range(0, 256))
            {
                // Only entries with a code in Item1 are looked up; entries where it is null keep
                // their glyph and width.
                if (glyphTable.TryGetValue(keyCode, out var val) && val.Item1 != null)
                {
                    // A code the cmap lacks gets glyph 0; widths come from the glyph's advance
                    // width, or the font scale when there is none.
                    glyphTable[keyCode] = symbolic.TryGetGlyph(val.Item1.Value, out int cidM)
                        ? (val.Item1, val.Item2, cidM, wrapper.Source().GetAdvanceWidth(cidM) ?? wrapper.GetScale())
                        : (val.Item1, val.Item2, 0, wrapper.GetScale());
                }
            }

            return;
        }

        // Unicode cmaps are tried in the order (3,10), (3,1), (0,3).
        symbolic = wrapper.Source().FindCmap(3, 10)
            ?? wrapper.Source().FindCmap(3, 1)
            ?? wrapper.Source().FindCmap(0, 3);

        if (symbolic != null)
        {
            foreach (var keyCode in Enumerable.Range(0, 256))
                if (glyphTable.TryGetValue(keyCode, out var val) && val.Item2.Length != 0)
                {
                    // When the first char fails, the text is turned into code points and retried
                    // only if it yields exactly one; otherwise the entry stays untouched.
                    if (!symbolic.TryGetGlyph(val.Item2[0], out var cidMac))
                    {
                        var unis = ByteParser.ToCodePoints(val.Item2, 0).ToArray();
                        if (unis.Length != 1 || !symbolic.TryGetGlyph(unis[0], out cidMac))
                            continue;
                    }

                    glyphTable[keyCode] = (val.Item1, val.Item2, cidMac, wrapper.Source().GetAdvanceWidth(cidMac) ?? wrapper.GetScale());
                }

            return;
        }

        // Mac Roman stage: each code's first char, or '\0' when it has none, is encoded to a Mac
        // Roman byte, and that byte is looked up.
        if (onePointZero != null)
        {
            var mappedChars = Enumerable.Range(0, 256).Select(GetMappedChar).ToArray();

            // FirstOrDefault gives byte 0 when the char has no Mac Roman encoding.
            byte[] charDataMacCoded = mappedChars.Select(c => PdfEncoding.GetMacRoman().GetBytes(c.ToString()).FirstOrDefault()).ToArray();
            for (int i = 0; i < charDataMacCoded.Length; i++)
            {
                if (glyphTable.TryGetValue(i, out var val))
                {
                    glyphTable[i] = onePointZero.TryGetGlyph((int)charDataMacCoded[i], out int cidM)
                        ? (val.Item1, val.Item2, cidM, wrapper.Source().GetAdvanceWidth(cidM) ?? wrapper.GetScale())
                        : (val.Item1, val.Item2, 0, wrapper.GetScale());
                }
            }
        }
    }

    internal override void LoadFromDictionary()
    {
        // The base load runs first; the table is then rebuilt from scratch, dropping any earlier
        // mappings.
        base.LoadFromDictionary();

        glyphTable = new Dictionary<int, (int?, char[], int, double)>();

        var encObject = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Encoding, true, new[] { PdfBasicObjectType.Name, PdfBasicObjectType.Dictionary });
        var encDict = encObject as PdfDictionary;
        if (encDict != null)
        {
            // A missing BaseEncoding yields PdfName.Empty, which takes the Standard or symbolic
            // path in ApplyEncoding.
            ApplyEncoding(DictionaryChain.GetEntryOrDefault<PdfName>(encDict, PdfName.BaseEncoding, PdfName.Empty));

            // Differences come after the base encoding so they override it.
            if (DictionaryChain.GetEntryResolved(encDict, PdfName.Differences,
                true, new[] { PdfBasicObjectType.Array }) is PdfArray diffArray)
                ApplyDifferences(diffArray);
        }
        else
            ApplyEncoding((PdfName)encObject);

        // ToUnicode is applied last, so its text wins over both the encoding and Differences.
        var toUnicode = DictionaryChain.GetEntryResolved(
            PdfObjectExtensions.GetDictionary(this),
            PdfName.ToUnicode, true,
            new[] { PdfBasicObjectType.Stream }) as PdfStream;
        if (toUnicode != null)
        {
            Stream stream = toUnicode.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded);
            try
            {
                TextRangeReader parser = new TextRangeReader(stream);

                // Symbol and Wingdings fonts need their original character codes recovered
                // from the Unicode values through the matching encoding.
                PdfEncoding expectedExoticEncoding = null;
                string fontName = FontFaceSelector.ExtractStyleAndWeight(BaseFontName, out PdfFontStyle? _, out PdfFontWeight? _);
                // Symbol needs the whole name to match, ignoring case; Wingdings only needs to
                // appear somewhere in it.
                if (string.Equals(fontName, PdfFontFace.Symbol.Family.Name, System.StringComparison.OrdinalIgnoreCase))
                    expectedExoticEncoding = PdfEncoding.GetSymbol();
                else if (fontName.IndexOf("Wingdings", System.StringComparison.OrdinalIgnoreCase) >= 0)
                    expectedExoticEncoding = PdfEncoding.GetWingdings();

                if (expectedExoticEncoding != null)
                {
                    // Only mappings whose second value is at most 4 are used, and mappings for
                    // codes not in the table are skipped.
                    foreach (var cmapEntry in parser.ReadMappings().Where(entry => entry.Item2 <= 4))
                    {
                        var unicodes = ByteParser.ToChars(cmapEntry.Item3).ToArray();

                        if (!glyphTable.TryGetValue(cmapEntry.Item1, out var cw))
                            continue;

                        // Encode our unicodes under the expected Exotic encoding to obtain original character code.
                        byte origCode = expectedExoticEncoding.GetBytes(new string(unicodes)).FirstOrDefault();

                        // A byte of 0 means the text has no code in that encoding, so Item1
                        // becomes null; glyph id and width are kept.
                        glyphTable[cmapEntry.Item1] = (origCode == 0 ? null : (int?)origCode, unicodes, cw.Item3, cw.Item4);
                    }
                }
                else {
                    foreach (var cmapEntry in parser.ReadMappings().Where(entry => entry.Item2 <= 4))
                    {
                        if (!glyphTable.TryGetValue(cmapEntry.Item1, out var cw))
                            continue;

                        // Only the text changes; the code, glyph id and width from earlier steps
                        // stay.
                        glyphTable[cmapEntry.Item1] = (cw.Item1, ByteParser.ToChars(cmapEntry.Item3).ToArray(), cw.Item3, cw.Item4);
                    }
                }

            }
            finally
            {
                // Runs even if reading the CMap throws, so the decoded stream is always released.
                stream?.Dispose();
            }
        }
    }

    /// <summary>
    /// One glyph per byte, so the result has the same length as the raw string.
    /// </summary>
    internal override GlyphInfo[] DecodeGlyphs(PdfString str)
    {
        byte[] bytes = str.GetRawBytes();
        GlyphInfo[] mapped = new GlyphInfo[bytes.Length];

        for (int i = 0; i < bytes.Length; i++)
        {
            if (!glyphTable.TryGetValue(bytes[i], out (int?, char[], int, double) value))
            {
                // A code without an entry gets glyph 0, no text, and the font scale where the
                // table's width would go.
                mapped[i] = new GlyphInfo(
                    0,
                    bytes[i],
                    1,
                    null,
                    Array.Empty<char>(),
                    FontInfo.GetScale(),
                    1.0);
                continue;
            }

            mapped[i] = new GlyphInfo(
                value.Item3,
                bytes[i],
                1,
                value.Item1,
                value.Item2,
                value.Item4,
                1.0);
        }

        return mapped;
    }

    /// <summary>
    /// Decodes each of the 256 codes on its own, so code i stays at index i; a code that the
    /// encoding leaves undefined gives '\0'.
    /// </summary>
    private static char[] DecodeAll(PdfEncoding encoding)
    {
        char[] chars = new char[256];
        for (int i = 0; i < 256; i++)
        {
            string text = encoding.GetString(new byte[] { (byte)i });
            chars[i] = text.Length == 0 ? '\0' : text[0];
        }
        return chars;
    }

    /// <summary>
    /// Gives '\0' for a code with no entry or empty text; it feeds the Mac Roman stage of
    /// MapGlyphsFromProgram.
    /// </summary>
    private char GetMappedChar(int code)
    {
        return !glyphTable.TryGetValue(code, out var value) || value.Item2.Length == 0
            ? '\0'
            : value.Item2[0];
    }
}
