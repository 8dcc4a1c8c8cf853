/*
 * Exposes a link annotation's border width, style, dash pattern and colour by passing each
 * property to the matching helper of its base appearance class.
 */
namespace SautinSoft.Pdf.Annotations;

using SautinSoft.Pdf.Content;

public sealed class PdfLinkAppearance : PdfAppearance
{
    internal PdfLinkAppearance(PdfAnnotation annotation) : base(annotation) { }

    public double BorderWidth { get => this.GetBorderWidth(); set => this.SetBorderWidth(value); }

    public PdfBorderStyle BorderStyle { get => this.GetBorderStyle(); set => this.SetBorderStyle(value); }

    /// <summary>
    /// Setting null stores the empty dash pattern instead.
    /// </summary>
    public PdfLineDashPattern? BorderDashPattern { get => this.GetDashPattern(); set => this.SetDashPattern(value ?? PdfLineDashPattern.EmptyPattern); }

    public PdfColor? BorderColor { get => this.GetColor(); set => this.SetColor(value); }
}
