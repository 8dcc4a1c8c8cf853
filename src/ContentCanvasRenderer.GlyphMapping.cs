using System.Collections.Generic;
using SautinSoft.Pdf.Content.Text;

internal sealed partial class ContentCanvasRenderer
{
    /// <summary>
    /// Maps glyphs of a font onto the face that draws it, by each glyph's Unicode text (through the
    /// face's Unicode map, then the face's own lookup) or else its single-byte code. Glyphs that
    /// find no match keep their ids.
    /// </summary>
    private static IEnumerable<GlyphInfo> MapGlyphs(GlyphInfo[] glyphs, ItemSource unicodeMap, FontDescriptor3 face)
    {
        foreach (GlyphInfo glyph in glyphs)
        {
            int? mapped = null;
            if (glyph.Text.Length > 0)
            {
                int codePoint = glyph.Text.Length > 1 && char.IsSurrogatePair(glyph.Text[0], glyph.Text[1]) ? char.ConvertToUtf32(glyph.Text[0], glyph.Text[1]) : glyph.Text[0];
                mapped = unicodeMap.TryGetGlyph(codePoint, out int id) ? id : face.Z(codePoint);
            }
            if (mapped == null && glyph.ByteCode.HasValue)
                mapped = face.Z(glyph.ByteCode.Value);
            yield return mapped.HasValue
                ? new GlyphInfo(mapped.Value, glyph.Code, glyph.CodeLength, glyph.ByteCode, glyph.Text, glyph.jom(), glyph.joo())
                : glyph;
        }
    }
}
