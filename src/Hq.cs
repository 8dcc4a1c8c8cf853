using SautinSoft.Pdf.Annotations;

/// <summary>
/// The appearance of an annotation that has no appearance settings of its own beyond the
/// common ones of <see cref="PdfAppearance"/>.
/// </summary>
internal sealed class Hq : PdfAppearance
{
    internal Hq(PdfAnnotation annotation) : base(annotation)
    {
    }
}
