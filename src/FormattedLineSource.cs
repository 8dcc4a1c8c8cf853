/*
 * Maps PDF font descriptions to WPF typefaces and shapes runs of code points with the WPF
 * TextFormatter, turning the shaped result into Vq entries. ResolveTypeface caches, per FontInfo,
 * a Typeface and whether that typeface exposes a character-to-glyph map; the family is built from
 * the font source, from a matching system face, or from the font stream copied to a temp file.
 * BuildGlyphRuns wraps the code points in CharacterSource, RunProperties and ParagraphSettings,
 * formats them as one line, and walks the glyph runs cluster by cluster or character by character.
 * When the typeface has no glyph map, glyph ids and widths come from the font source instead of
 * WPF. LayoutLines returns a LineEnumerator that carries this source and its arguments, and the
 * formatting mode starts as WPF and can be replaced through the setter overload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;

internal sealed partial class FormattedLineSource : ContentSource
{
    /// <summary>
    /// Keyed by FontInfo; each entry pairs the resolved typeface with the glyph-map flag, so each
    /// distinct font is resolved once per instance and then reused.
    /// </summary>
    private readonly Dictionary<FontInfo, (Typeface, bool)> typefaceCache;
    /// <summary>
    /// Value reported by TextFormattingMode(); starts as WPF and changes only through the setter
    /// overload.
    /// </summary>
    private PdfTextFormattingMode formattingMode;

    public FormattedLineSource()
    {
        this.typefaceCache = new Dictionary<FontInfo, (Typeface, bool)>();
        this.formattingMode = PdfTextFormattingMode.WPF;
    }

    /// <summary>
    /// Returns the cached typeface for the font, building it on first request; hasGlyphMap tells
    /// BuildGlyphRuns whether WPF glyph indices and advances can be used directly or must be
    /// replaced by glyph ids and widths from the font source.
    /// </summary>
    private Typeface ResolveTypeface(FontInfo font, out bool hasGlyphMap)
    {
        // Cache miss: the family is chosen first, then style, weight and stretch are mapped, and
        // only then is the entry stored.
        if (!this.typefaceCache.TryGetValue(font, out var entry))
        {
            FontFamily family;
            // First choice: when the font source's jci() yields a value, the family is built from
            // it with lqFgu() as the family name.
            if (font.Source().jci() != null)
            {
                family = new FontFamily(font.Source().jci(), font.lqFgu());
            }
            else
            {
                // Second choice: a search of the system font faces using the font's lqFgu, lqFgy
                // and lqFgZ values.
                PdfFontFace pdfFontFace = FontFaceSelector.FindFaceByName(PdfFonts.SystemFontFaces, font.lqFgu(), font.lqFgy(), font.lqFgZ(), font.lqFgZ(), font.lqFgZ(), true);
                if (pdfFontFace != null)
                {
                    // A matching system face supplies both the source and the name for the family.
                    family = new FontFamily(pdfFontFace.Z().Source().jci(), pdfFontFace.Z().lqFgu());
                }
                else
                {
                    // Last choice: the font's own stream from jcs() is copied to a new temp file
                    // and the family is loaded from that file's URI.
                    string fileName;
                    // New GUID-based names are tried until one does not exist; FileMode.CreateNew
                    // below still throws if a file appears under that name between the check and
                    // the create.
                    do
                    {
                        fileName = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString() + StringLookup.Z(-1718233653));
                    }
                    while (File.Exists(fileName));
                    // Both streams are closed when these using blocks end, so the file is complete
                    // before WPF is asked to read it.
                    using (FileStream destination = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write))
                    {
                        using Stream stream = font.Source().jcs();
                        stream.CopyTo(destination);
                    }
                    // The temp file stays while WPF may still load the family from it, and is
                    // deleted only if building the family fails. A failed delete is ignored.
                    try
                    {
                        family = new FontFamily(new System.Uri(fileName), font.lqFgu());
                    }
                    catch
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch
                        {
                        }
                        // The original exception from building the family is rethrown, so a failed
                        // cleanup never hides it.
                        throw;
                    }
                }
            }
            // Only Italic and Oblique change the style; any other value keeps Normal.
            FontStyle style = FontStyles.Normal;
            switch (font.lqFgZ())
            {
                case PdfFontStyle.Italic:
                    style = FontStyles.Italic;
                    break;
                case PdfFontStyle.Oblique:
                    style = FontStyles.Oblique;
                    break;
            }
            // Each listed PDF weight maps to the WPF weight of the same name; any value not listed
            // keeps Normal.
            FontWeight weight = FontWeights.Normal;
            switch (font.lqFgZ())
            {
                case PdfFontWeight.ExtraLight:
                    weight = FontWeights.ExtraLight;
                    break;
                case PdfFontWeight.Light:
                    weight = FontWeights.Light;
                    break;
                case PdfFontWeight.Medium:
                    weight = FontWeights.Medium;
                    break;
                case PdfFontWeight.SemiBold:
                    weight = FontWeights.SemiBold;
                    break;
                case PdfFontWeight.Bold:
                    weight = FontWeights.Bold;
                    break;
                case PdfFontWeight.ExtraBold:
                    weight = FontWeights.ExtraBold;
                    break;
                case PdfFontWeight.Black:
                    weight = FontWeights.Black;
                    break;
                case PdfFontWeight.Thin:
                    weight = FontWeights.Thin;
                    break;
            }
            // Each listed PDF stretch maps to the WPF stretch of the same name; any value not
            // listed keeps Normal.
            FontStretch stretch = FontStretches.Normal;
            switch (font.lqFgZ())
            {
                case PdfFontStretch.UltraCondensed:
                    stretch = FontStretches.UltraCondensed;
                    break;
                case PdfFontStretch.ExtraCondensed:
                    stretch = FontStretches.ExtraCondensed;
                    break;
                case PdfFontStretch.Condensed:
                    stretch = FontStretches.Condensed;
                    break;
                case PdfFontStretch.SemiCondensed:
                    stretch = FontStretches.SemiCondensed;
                    break;
                case PdfFontStretch.SemiExpanded:
                    stretch = FontStretches.SemiExpanded;
                    break;
                case PdfFontStretch.Expanded:
                    stretch = FontStretches.Expanded;
                    break;
                case PdfFontStretch.ExtraExpanded:
                    stretch = FontStretches.ExtraExpanded;
                    break;
                case PdfFontStretch.UltraExpanded:
                    stretch = FontStretches.UltraExpanded;
                    break;
            }
            Typeface typeface = new Typeface(family, style, weight, stretch);
            GlyphTypeface glyphTypeface;
            // The flag is true only when WPF can produce a GlyphTypeface for this typeface and
            // that typeface has a non-null CharacterToGlyphMap; a typeface with no GlyphTypeface
            // stores false, and BuildGlyphRuns then takes glyph ids from the font source.
            entry = (typeface, typeface.TryGetGlyphTypeface(out glyphTypeface) && glyphTypeface.CharacterToGlyphMap != null);
            // The entry is stored only after every step succeeds, so a font whose resolution threw
            // is tried again on the next call.
            this.typefaceCache.Add(font, entry);
        }
        hasGlyphMap = entry.Item2;
        return entry.Item1;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override PdfTextFormattingMode TextFormattingMode()
    {
        return this.formattingMode;
    }

    /// <summary>
    /// Replaces the mode reported to later callers; no value is rejected.
    /// </summary>
    public void TextFormattingMode(PdfTextFormattingMode mode)
    {
        this.formattingMode = mode;
    }

    /// <summary>
    /// Shapes codePoints from start for length items as a single line and returns Vq entries, one
    /// per cluster when WPF supplies a cluster map and one per character otherwise. Bit 0 of flags
    /// selects right-to-left flow, and flags is passed unchanged into every Vq.
    /// </summary>
    private Vq[] BuildGlyphRuns(TextFormatter formatter, LayoutState state, int[] codePoints, int start, int length, int flags)
    {
        List<Vq> runs = new List<Vq>();
        // Scratch lists are cleared for each cluster; ToArray copies their contents, so no two Vq
        // entries share these lists.
        List<int> clusterCharacters = new List<int>(5);
        List<s1> glyphs = new List<s1>(5);
        // The typeface comes from state.Z(), the em size from state.ibf() and the culture from
        // state.ibh().
        RunProperties runProperties = new RunProperties(this.ResolveTypeface(state.Z(), out bool hasGlyphMap), state.ibf(), state.ibh());
        CharacterSource source = new CharacterSource(runProperties, codePoints, start, length);
        bool rightToLeft = (flags & 1) != 0;
        ParagraphSettings paragraphSettings = new ParagraphSettings(runProperties, rightToLeft);
        // ParagraphSettings turns wrapping off, so the whole text is formatted as one line from
        // index 0; the TextLine is disposed when this block ends.
        using (TextLine textLine = formatter.FormatLine(source, 0, 3579139.0, paragraphSettings, null))
        {
            foreach (IndexedGlyphRun indexedGlyphRun in textLine.GetIndexedGlyphRuns())
            {
                GlyphRun glyphRun = indexedGlyphRun.GlyphRun;
                // Runs without glyphs add nothing.
                if (glyphRun.GlyphIndices.Count == 0)
                {
                    continue;
                }
                // ClusterMap[i] is the first glyph index for character i, and consecutive
                // characters with the same value form one cluster.
                if (glyphRun.ClusterMap != null && glyphRun.ClusterMap.Count != 0)
                {
                    int i = 0;
                    while (i < glyphRun.Characters.Count)
                    {
                        clusterCharacters.Clear();
                        clusterCharacters.Add((int)glyphRun.Characters[i]);
                        ushort glyphIndex = glyphRun.ClusterMap[i];
                        // The glyph range defaults to the end of the run, which is what the last
                        // cluster uses.
                        int lastGlyphIndex = glyphRun.GlyphIndices.Count - 1;
                        // The first character with a different map value ends the cluster, and its
                        // glyph index minus one becomes the last glyph. Example: ClusterMap
                        // {0,0,1,3} makes characters 0–1 use glyph 0, character 2 glyphs 1–2, and
                        // character 3 glyphs 3 to the end; i is left at the start of the next
                        // cluster.
                        while (++i < glyphRun.Characters.Count)
                        {
                            if (glyphRun.ClusterMap[i] == glyphIndex)
                            {
                                clusterCharacters.Add((int)glyphRun.Characters[i]);
                                continue;
                            }
                            lastGlyphIndex = glyphRun.ClusterMap[i] - 1;
                            break;
                        }
                        glyphs.Clear();
                        double clusterWidth = 0.0;
                        // Without a glyph map, a cluster of one character and one glyph is rebuilt
                        // from the font source: the glyph id from Source().Z(code point),
                        // defaulting to 0, and the width from jdn(glyph id), defaulting to 0,
                        // times state.ibf(); offsets are 0.
                        if (!hasGlyphMap && glyphIndex == lastGlyphIndex && clusterCharacters.Count == 1)
                        {
                            int glyphId = state.Z().Source().Z(clusterCharacters[0]) ?? 0;
                            clusterWidth = (state.Z().Source().jdn(glyphId) ?? 0.0) * state.ibf();
                            glyphs.Add(new s1(glyphId, clusterWidth, 0.0, 0.0));
                        }
                        else
                        {
                            // In every other case each WPF glyph in the range is copied with its
                            // index, advance and offsets, and the advances are summed into the
                            // cluster width. The X offset is negated for right-to-left text.
                            while (glyphIndex <= lastGlyphIndex)
                            {
                                double offsetX = 0.0;
                                double offsetY = 0.0;
                                if (glyphRun.GlyphOffsets != null)
                                {
                                    offsetX = (rightToLeft ? (-glyphRun.GlyphOffsets[glyphIndex].X) : glyphRun.GlyphOffsets[glyphIndex].X);
                                    offsetY = (double)glyphRun.GlyphOffsets[glyphIndex].Y;
                                }
                                double width = glyphRun.AdvanceWidths[glyphIndex];
                                glyphs.Add(new s1(glyphRun.GlyphIndices[glyphIndex], width, offsetX, offsetY));
                                clusterWidth += width;
                                glyphIndex = (ushort)(glyphIndex + 1);
                            }
                        }
                        runs.Add(new Vq(glyphs.ToArray(), clusterCharacters.ToArray(), state, flags, clusterWidth, 0.0));
                    }
                    // Runs handled through the cluster map skip the per-character path below.
                    continue;
                }
                // With no cluster map, character j is paired with glyph j, and each pair becomes
                // its own Vq.
                for (int j = 0; j < glyphRun.Characters.Count; j++)
                {
                    // With a glyph map, the WPF glyph index, advance and offsets are used
                    // unchanged.
                    if (hasGlyphMap)
                    {
                        double x = 0.0;
                        double y = 0.0;
                        if (glyphRun.GlyphOffsets != null)
                        {
                            x = glyphRun.GlyphOffsets[j].X;
                            y = (double)glyphRun.GlyphOffsets[j].Y;
                        }
                        runs.Add(new Vq(new s1[1]
                        {
                            new s1(glyphRun.GlyphIndices[j], glyphRun.AdvanceWidths[j], x, y)
                        }, new int[1]
                        {
                            glyphRun.Characters[j]
                        }, state, flags, glyphRun.AdvanceWidths[j], 0.0));
                        continue;
                    }
                    // Without a glyph map, the glyph id and the scaled width come from the font
                    // source, as in the single-character cluster case above.
                    int glyphId = state.Z().Source().Z(glyphRun.Characters[j]) ?? 0;
                    double advance = (state.Z().Source().jdn(glyphId) ?? 0.0) * state.ibf();
                    runs.Add(new Vq(new s1[1]
                    {
                        new s1(glyphId, advance, 0.0, 0.0)
                    }, new int[1]
                    {
                        glyphRun.Characters[j]
                    }, state, flags, advance, 0.0));
                }
            }
        }
        return runs.ToArray();
    }

    /// <summary>
    /// Builds no lines itself: it returns a LineEnumerator seeded with this source, the items, the
    /// start index, the maximum width and the optional line widths, which may be an empty array.
    /// </summary>
    public override IEnumerable<PdfFormattedTextLine> LayoutLines(IList<Fq> items, int startIndex, double maxWidth, params double[] lineWidths)
    {
        return new LineEnumerator(-2)
        {
            b = this,
            U = items,
            t = startIndex,
            k = maxWidth,
            e = lineWidths
        };
    }

    /// <summary>
    /// Supplies the converted characters to the formatter as one TextCharacters run followed by an
    /// end of paragraph, with no preceding text and no text effects.
    /// </summary>
    private sealed class CharacterSource : TextSource
    {
        private readonly RunProperties runProperties;
        private readonly char[] characters;

        public CharacterSource(RunProperties runProperties, int[] codePoints, int start, int length)
        {
            this.runProperties = runProperties;
            // ByteParser.Z turns the code-point slice into the characters held here, so the
            // character indices WPF reports refer to this array and not to codePoints.
            this.characters = ByteParser.Z(codePoints, start, length).ToArray();
            // PixelsPerDip is a fixed value rather than one taken from a visual, so shaping
            // results do not depend on any display.
            PixelsPerDip = 300.0;
        }

        /// <summary>
        /// Reports no text before the first character, so shaping has no earlier context.
        /// </summary>
        public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
        {
            return new TextSpan<CultureSpecificCharacterBufferRange>(0, new CultureSpecificCharacterBufferRange(null, CharacterBufferRange.Empty));
        }

        /// <summary>
        /// Text effects are not used, so every index maps to 0.
        /// </summary>
        public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
        {
            return 0;
        }

        public override TextRun GetTextRun(int textSourceCharacterIndex)
        {
            // An index at or past the end yields an end of paragraph of length 1, which stops
            // formatting; any other index yields the rest of the array from that point as one run
            // with the same properties.
            if (textSourceCharacterIndex >= this.characters.Length)
            {
                return new TextEndOfParagraph(1);
            }
            return new TextCharacters(this.characters, textSourceCharacterIndex, this.characters.Length - textSourceCharacterIndex, this.runProperties);
        }
    }

    /// <summary>
    /// Gives every run one typeface, one em size for both rendering and hinting, and a culture from
    /// the PDF language; decorations, brushes, effects, typography and number substitution are all
    /// null.
    /// </summary>
    private sealed class RunProperties : TextRunProperties
    {
        private readonly Typeface typeface;
        private readonly double emSize;
        private readonly CultureInfo culture;

        public RunProperties(Typeface typeface, double emSize, PdfLanguage language)
        {
            this.typeface = typeface;
            this.emSize = emSize;
            this.culture = language.GetCulture();
        }

        public override Typeface Typeface
        {
            get { return this.typeface; }
        }

        public override double FontRenderingEmSize
        {
            get { return this.emSize; }
        }

        public override double FontHintingEmSize
        {
            get { return this.emSize; }
        }

        public override TextDecorationCollection TextDecorations
        {
            get { return null; }
        }

        public override Brush ForegroundBrush
        {
            get { return null; }
        }

        public override Brush BackgroundBrush
        {
            get { return null; }
        }

        public override BaselineAlignment BaselineAlignment
        {
            get { return BaselineAlignment.Baseline; }
        }

        public override CultureInfo CultureInfo
        {
            get { return this.culture; }
        }

        public override TextRunTypographyProperties TypographyProperties
        {
            get { return null; }
        }

        public override TextEffectCollection TextEffects
        {
            get { return null; }
        }

        public override NumberSubstitution NumberSubstitution
        {
            get { return null; }
        }
    }

    /// <summary>
    /// Stateless accessors that read Z() from an Fq, iai() from a Vq, and the length of a Vq's
    /// iad(); Instance is the single shared object.
    /// </summary>
    [Serializable]
    private sealed class ProjectionSet
    {
        public static readonly ProjectionSet Instance = new ProjectionSet();

        internal int GetGlyphIndex(Fq item)
        {
            return item.Z();
        }

        internal double GetAdvanceWidth(Vq run)
        {
            return run.iai();
        }

        internal int GetCharacterCount(Vq run)
        {
            return run.iad().Length;
        }
    }

    /// <summary>
    /// Paragraph properties for single-line shaping: left alignment, no wrapping, zero indents and
    /// line height, and a flow direction taken from the rightToLeft argument.
    /// </summary>
    private sealed class ParagraphSettings : TextParagraphProperties
    {
        private readonly TextRunProperties defaultRunProperties;
        private readonly FlowDirection flowDirection;

        public ParagraphSettings(TextRunProperties defaultRunProperties, bool rightToLeft)
        {
            this.defaultRunProperties = defaultRunProperties;
            this.flowDirection = rightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public override FlowDirection FlowDirection
        {
            get { return this.flowDirection; }
        }

        public override TextAlignment TextAlignment
        {
            get { return TextAlignment.Left; }
        }

        public override bool FirstLineInParagraph
        {
            get { return false; }
        }

        public override bool AlwaysCollapsible
        {
            get { return false; }
        }

        public override TextRunProperties DefaultTextRunProperties
        {
            get { return this.defaultRunProperties; }
        }

        public override TextWrapping TextWrapping
        {
            get { return TextWrapping.NoWrap; }
        }

        public override double LineHeight
        {
            get { return 0.0; }
        }

        public override double Indent
        {
            get { return 0.0; }
        }

        public override TextMarkerProperties TextMarkerProperties
        {
            get { return null; }
        }

        public override double ParagraphIndent
        {
            get { return 0.0; }
        }
    }
}
