using SautinSoft.Pdf.Content;

/// <summary>
/// Receives the elements of a content stream with the matrix that maps each onto the output.
/// A group is opened with <see cref="Visit(PdfContentGroup)"/> and closed with <see cref="Visit()"/>.
/// </summary>
internal interface IContentRenderer
{
    void Visit(PdfContentGroup group);

    void Visit();

    void Visit(PdfTextContent text, PdfMatrix transform);

    void Visit(PdfImageContent image, PdfMatrix transform);

    void Visit(PdfPathContent path, PdfMatrix transform);

    void Visit(PdfShadingContent shading, PdfMatrix transform);

    void Visit(PdfFormContent form, PdfMatrix transform);
}
