/*
 * Gathers the document, resource registries, page and annotation lists, per-node font lookup
 * tables and option switches into one mutable object. Clone gives a shallow copy, so the clone and
 * the original share every list, dictionary and registry.
 */
using System.Collections.Generic;

internal sealed class ExportSettings {
    public DocumentContext Document;

    public DocumentModel Resources;

    public LayoutBlock Fonts;

    public ColorRegistry Colors;

    public ResourceNode Shadings;

    public PatternRegistry Patterns;

    public ImageRegistry Images;

    public List<PageRecord> Pages;

    public List<AnnotationRecord> Annotations;

    public Dictionary<GlyphKey, GlyphRecord[]> GlyphMap;

    public Dictionary<CharacterKey, CharacterRecord[]> CharacterMap;

    public Dictionary<NodeBase2, ParagraphFormat> Widths;

    public Dictionary<NodeBase2, DescriptorRecord> Descriptors;

    public Dictionary<NodeBase2, EncodingRecord> Encodings;

    public Dictionary<NodeBase2, LigatureRecord> Ligatures;

    public Dictionary<NodeBase2, OptionalSettings> Kerning;

    public Dictionary<NodeBase2, ExtentRecord> Extents;

    public bool Embedded;

    public bool Subset;

    public bool Compressed;

    public bool Optimized;

    public bool Flattened;

    public ContentModeSettings ContentMode;

    public CacheRegistry Cache;

    public OptionRegistry Options;

    /// <summary>
    /// Strict, Sorted, Indexed and Active start true. Every other flag starts false and every
    /// reference field starts null until assigned.
    /// </summary>
    public bool Strict = true;

    public bool Sorted = true;

    public bool Indexed = true;

    public bool Active = true;

    public ExportSettings() { }

    /// <summary>
    /// MemberwiseClone copies only the field values. Changing a flag on the clone leaves the
    /// original unchanged, but adding to Pages or GlyphMap affects both objects.
    /// </summary>
    public ExportSettings Clone() {
        return (ExportSettings)MemberwiseClone();
    }
}
