namespace SautinSoft.Pdf.Content.Marked;

using SautinSoft.Pdf.Objects;

/// <summary>
/// Represents a marked-content point, or the start or end of a marked-content sequence (the MP,
/// DP, BMC, BDC and EMC operators).
/// </summary>
public sealed class PdfContentMark : PdfContentElement
{
    private readonly PdfContentMarkType markType;
    private readonly PdfContentMarkTag tag;
    private readonly PdfContentMarkProperties properties;

    internal PdfContentMark(PdfDocument document, PdfContentMarkType markType, PdfContentMarkTag tag, PdfContentMarkProperties properties)
        : base(document)
    {
        this.markType = markType;
        this.tag = tag;
        this.properties = properties;
    }

    /// <summary>
    /// Gets the type of this element.
    /// </summary>
    public override PdfContentElementType ElementType => PdfContentElementType.Mark;

    /// <summary>
    /// Gets whether the mark is a point, or the start or end of a sequence.
    /// </summary>
    public PdfContentMarkType MarkType => this.markType;

    /// <summary>
    /// Gets the tag of the mark. An end mark has the default tag.
    /// </summary>
    public PdfContentMarkTag Tag => this.tag;

    /// <summary>
    /// Gets the properties of the mark. An end mark has none.
    /// </summary>
    public PdfContentMarkProperties Properties => this.properties;

    internal override PdfContentElement CloneElement(PdfDocument document)
    {
        // The property collection is adopted into the target document.
        PdfContentMarkProperties clonedProperties = this.properties == null
            ? null
            : PdfContentMarkProperties.FromCollection((PdfBasicCollection)PdfObjectExtensions2.AdoptContainer(this.properties.GetBaseObject(), document));
        return new PdfContentMark(document, this.markType, this.tag, clonedProperties);
    }

    public override string ToString()
    {
        return this.markType == PdfContentMarkType.End ? this.markType.ToString() : this.markType + " " + this.tag;
    }
}
