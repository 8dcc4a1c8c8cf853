/*
 * Wraps a PDF font descriptor dictionary, reading and writing its entries through DictionaryChain
 * and falling back to fixed defaults when an entry is absent. Metric getters divide stored
 * thousandths by 1000, and style tests read single bits of the Flags integer. The embedded font
 * program is taken from FontFile2, or from FontFile3 with an OpenType subtype, and cached in the
 * opentype field. SetFontProgram writes a stream and replaces that cache. Instances come from
 * FromDictionary, and CloneWithoutFontFile copies every entry except the font file keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using SautinSoft.Common;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;

sealed class FontDescriptor2 : PdfObject
{
    /// <summary>
    /// Stays null until GetFontProgram finds a usable stream or SetFontProgram runs; from then on
    /// it is returned without rereading the dictionary.
    /// </summary>
    private FontInfo opentype;

    FontDescriptor2(PdfDictionary dictionary)
    {
        Dictionary = dictionary;
        // Registers this wrapper as the dictionary's owner. The constructor is private and is
        // reached through the factory passed in FromDictionary.
        dictionary.SetOwner(this);
    }

    internal PdfDictionary Dictionary { get; }

    /// <inheritdoc/>
    internal override PdfBasicCollection GetCollection()
        => Dictionary;

    /// <summary>
    /// An absent FontName gives the text of PdfName.Empty. FontFamily below falls back to
    /// PdfString.Empty in the same way.
    /// </summary>
    public string GetFontName()
        => DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.FontName, PdfName.Empty).ToText();

    public void SetFontName(string name)
        => Dictionary[PdfName.FontName] = PdfName.Create(name);

    public string GetFontFamily()
        => DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.FontFamily, PdfString.Empty).ToString();

    public void SetFontFamily(string value)
        => Dictionary[PdfName.FontFamily] = PdfString.Create(value);

    /// <summary>
    /// Only a name value is considered, and the eight names tested map one to one. A missing entry,
    /// any other type, or any other name returns Normal.
    /// </summary>
    public PdfFontStretch GetFontStretch()
    {
        if (DictionaryChain.GetEntryResolved(Dictionary, PdfName.FontStretch, true,
            new[] { PdfBasicObjectType.Name }) is PdfName name)
        {
            if (PdfName.Create("UltraCondensed").Equals(name))
                return PdfFontStretch.UltraCondensed;
            if (PdfName.Create("ExtraCondensed").Equals(name))
                return PdfFontStretch.ExtraCondensed;
            if (PdfName.Create("Condensed").Equals(name))
                return PdfFontStretch.Condensed;
            if (PdfName.Create("SemiCondensed").Equals(name))
                return PdfFontStretch.SemiCondensed;

            if (PdfName.Create("SemiExpanded").Equals(name))
                return PdfFontStretch.SemiExpanded;
            if (PdfName.Create("Expanded").Equals(name))
                return PdfFontStretch.Expanded;
            if (PdfName.Create("ExtraExpanded").Equals(name))
                return PdfFontStretch.ExtraExpanded;
            if (PdfName.Create("UltraExpanded").Equals(name))
                return PdfFontStretch.UltraExpanded;
        }

        return PdfFontStretch.Normal;
    }

    /// <summary>
    /// Only a PdfInteger holding one of the listed weights maps to a member. The value 400, values
    /// such as 450, numbers that are not PdfInteger, and a missing entry all give Normal.
    /// </summary>
    public PdfFontWeight GetFontWeight()
    {
        if (DictionaryChain.GetEntryResolved(Dictionary, PdfName.FontWeight, true,
            new[] { PdfBasicObjectType.Number }) is PdfInteger integer)
        {
            switch (integer.Value)
            {
                case 100: return PdfFontWeight.Thin;
                case 200: return PdfFontWeight.ExtraLight;
                case 300: return PdfFontWeight.Light;
                case 500: return PdfFontWeight.Medium;
                case 600: return PdfFontWeight.SemiBold;
                case 700: return PdfFontWeight.Bold;
                case 800: return PdfFontWeight.ExtraBold;
                case 900: return PdfFontWeight.Black;
            }
        }

        return PdfFontWeight.Normal;
    }

    public PdfFontStyle GetFontStyle()
    {
        // Shift binds tighter than &, so this tests Value & 64, the PDF Italic flag (bit 7 when
        // counting from 1). The flag wins over the angle: a font with the flag and an angle of -12
        // is Italic, while one with the angle alone is Oblique.
        if ((DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Flags,
            PdfInteger.Zero2).Value & 1 << 6) != 0)
            return PdfFontStyle.Italic;

        if (GetItalicAngle() != 0d)
            return PdfFontStyle.Oblique;

        return PdfFontStyle.Normal;
    }

    /// <summary>
    /// 1 &lt;&lt; 0 is 1, the PDF FixedPitch flag. The tests below use 2 (Serif), 4 (Symbolic) and
    /// 8 (Script). A missing Flags entry reads as 0, so each of these returns false.
    /// </summary>
    public bool IsFixedPitch()
        => (DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Flags,
            PdfInteger.Zero2).Value & 1 << 0) != 0;

    public bool IsSerif()
        => (DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Flags,
            PdfInteger.Zero2).Value & 1 << 1) != 0;

    public bool IsSymbolic()
        => (DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Flags,
            PdfInteger.Zero2).Value & 1 << 2) != 0;

    /// <summary>
    /// A symbolic font uses the encoding built into its program.
    /// </summary>
    public bool HasBuiltInEncoding()
        => IsSymbolic();

    public bool IsScript()
        => (DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Flags,
            PdfInteger.Zero2).Value & 1 << 3) != 0;

    /// <summary>
    /// 1 &lt;&lt; 18 is 262144, the PDF ForceBold flag (bit 19 when counting from 1).
    /// </summary>
    public bool IsForceBold()
        => (DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Flags,
            PdfInteger.Zero2).Value & 1 << 18) != 0;

    #region Metrics

    /// <summary>
    /// The four numbers are read in thousandths, with missing items as 0. The last two are passed
    /// as differences: [-100 -200 1000 900] gives -0.1, -0.2, 1.1 and 1.1. A missing or non-array
    /// entry returns default(PdfQuad).
    /// </summary>
    public PdfQuad GetFontBBox()
    {
        if (DictionaryChain.GetEntryResolved(Dictionary, PdfName.FontBBox, true,
            new[] { PdfBasicObjectType.Array }) is PdfArray arr)
        {
            var left = ObjectEnumerations.GetItemOrDefault(arr, 0, PdfNumber.Zero).Value / 1000d;
            var top = ObjectEnumerations.GetItemOrDefault(arr, 1, PdfNumber.Zero).Value / 1000d;
            var right = ObjectEnumerations.GetItemOrDefault(arr, 2, PdfNumber.Zero).Value / 1000d;
            var bottom = ObjectEnumerations.GetItemOrDefault(arr, 3, PdfNumber.Zero).Value / 1000d;
            return PdfQuad.FromEdges(left, top, right - left, bottom - top);
        }

        return default;
    }

    /// <summary>
    /// Returned as stored, in degrees, without the division by 1000 that the metrics below apply.
    /// </summary>
    public double GetItalicAngle()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.ItalicAngle,
            PdfNumber.Zero).Value;
    }

    /// <summary>
    /// An absent Ascent gives 800 / 1000 = 0.8, and an absent Descent below gives -0.2. The other
    /// metrics default to 0.
    /// </summary>
    public double GetAscent()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Ascent,
            PdfNumber.Create(800d)).Value / 1000d;
    }

    public double GetDescent()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Descent,
            PdfNumber.Create(-200d)).Value / 1000d;
    }

    public double GetLeading()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.Leading,
            PdfNumber.Create(0d)).Value / 1000d;
    }

    public double GetCapHeight()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.CapHeight,
            PdfNumber.Zero).Value / 1000d;
    }

    public double GetXHeight()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.XHeight,
            PdfNumber.Create(0d)).Value / 1000d;
    }

    public double GetStemV()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.StemV,
            PdfNumber.Zero).Value / 1000d;
    }

    public double GetStemH()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.StemH,
            PdfNumber.Zero).Value / 1000d;
    }

    public double GetAvgWidth()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.AvgWidth,
            PdfNumber.Create(0d)).Value / 1000d;
    }

    public double GetMaxWidth()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.MaxWidth,
            PdfNumber.Create(0d)).Value / 1000d;
    }

    public double GetMissingWidth()
    {
        return DictionaryChain.GetEntryOrDefault(Dictionary, PdfName.MissingWidth,
            PdfNumber.Create(0d)).Value / 1000d;
    }

    #endregion

    /// <summary>
    /// FontFile2 is tried first. FontFile3 is tried only when FontFile2 is absent, and only with an
    /// OpenType Subtype; FontFile is never read. Each stream is opened decoded through the delegate
    /// handed to FontDescriptor3.Create. When Create returns null nothing is cached, so the next
    /// call searches again. A FontFile2 that yields null does not fall through to FontFile3.
    /// </summary>
    public FontInfo GetFontProgram()
    {
        if (opentype != null)
            return opentype;

        if (DictionaryChain.GetResolvedEntry(Dictionary, PdfName.FontFile2, true,
            new[] { PdfBasicObjectType.Stream }) is PdfStream stm)
        {
            var openTypeProvider = FontDescriptor3.Create(
                () => stm.Open(
                    PdfStreamDataMode.Read,
                    PdfStreamDataState.Decoded),
                (Uri)null, true);

            if (openTypeProvider != null)
                return opentype = new FontInfo(
                    openTypeProvider, this);
        }
        else if (DictionaryChain.GetResolvedEntry(Dictionary, PdfName.FontFile3, true,
            new[] { PdfBasicObjectType.Stream }) is PdfStream stm2)
        {
            if (PdfName.OpenType.Equals(DictionaryChain.GetEntryOrDefault(stm2.Dictionary,
                PdfName.Subtype, PdfName.Empty)))
            {
                var openTypeProvider = FontDescriptor3.Create(
                    () => stm2.Open(
                        PdfStreamDataMode.Read,
                        PdfStreamDataState.Decoded),
                    (Uri)null, true);

                if (openTypeProvider != null)
                    return opentype = new FontInfo(
                        openTypeProvider, this);
            }
        }

        return opentype;
    }

    /// <summary>
    /// An existing stream under the chosen key is reused and overwritten. A new one gets
    /// FlateDecode and is stored as an indirect object. The provider's stream is rewound before
    /// copying, so it has to support seeking.
    /// </summary>
    public void SetFontProgram(
        FontDescriptor3 provider)
    {
        // 1. Detect type of stream to be saved
        var key = provider.IsOpenType()
                ? PdfName.FontFile3
                : PdfName.FontFile2;

        // 2. If stream object doesn't exist, create and add it
        if (DictionaryChain.GetEntryResolved(Dictionary, key, true,
            new[] { PdfBasicObjectType.Stream }) is not PdfStream str)
        {
            str = PdfStream.Create();
            str.Filters.AddFilter(PdfFilterType.FlateDecode);
            Dictionary[key] = str.ToIndirect(true);
        }

        // 3. Detect subtype and set if needed
        if (provider.IsOpenType())
            str.Dictionary[PdfName.Subtype] = PdfName.OpenType;

        // 4. Save font descriptor data into stream
        using (var fontStream = provider.OpenStream())
        {
            using (var objStream = str.Open(
                PdfStreamDataMode.Write,
                PdfStreamDataState.Decoded))
            {
                fontStream.Seek(
                    offset: 0,
                    origin: SeekOrigin.Begin);
                fontStream.CopyTo(objStream);
                // Because the source was rewound to the start, its Length equals the decoded bytes
                // just copied.
                str.Dictionary[PdfName.Length1]
                    = PdfNumber.Create(
                        fontStream.Length);
            }
        }

        // 5. Update the cached font program
        opentype = new FontInfo(
            provider, this);
    }

    /// <summary>
    /// The new dictionary is made indirect before any entries go in. Container values are cloned
    /// with Clone(false), and other values are assigned directly. GetFontProgram on the clone finds
    /// no font stream until SetFontProgram is called on it.
    /// </summary>
    public FontDescriptor2 CloneWithoutFontFile()
    {
        // 0. Initialize
        var dict = PdfDictionary.Create();
        ((PdfBasicContainer)dict).AsIndirect();

        // 1. Copy values
        foreach (var entry in Dictionary)
        {
            if (PdfName.FontFile.Equals(entry.Key) ||
                PdfName.FontFile2.Equals(entry.Key) ||
                PdfName.FontFile3.Equals(entry.Key))
                continue;

            dict[entry.Key] = (entry.Value as PdfBasicContainer)
                ?.Clone(false)
                ?? entry.Value;
        }

        // 2. Wrap and return
        return FromDictionary(dict);
    }

    public static FontDescriptor2 FromDictionary(
        PdfDictionary dictionary)
    {
        return PdfObjectExtensions.GetOrCreate<FontDescriptor2>(dictionary,
            () => new FontDescriptor2(dictionary));
    }
}
