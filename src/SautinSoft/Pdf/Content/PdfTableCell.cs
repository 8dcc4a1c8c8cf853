/*
 * One table cell: its text, its bounds quad, and how many rows and columns it spans. All four are
 * fixed at construction and exposed read-only. Its string form is the text's own string form.
 */
namespace SautinSoft.Pdf.Content;

public sealed class PdfTableCell
{
    private readonly PdfQuad bounds;

    private readonly int rowSpan;

    private readonly int columnSpan;

    private readonly PdfText text;

    public PdfQuad Bounds => bounds;

    public int RowSpan => rowSpan;

    public int ColumnSpan => columnSpan;

    public PdfText Text => text;

    internal PdfTableCell(PdfText text, PdfQuad bounds, int rowSpan, int columnSpan)
    {
        this.text = text;
        this.bounds = bounds;
        this.rowSpan = rowSpan;
        this.columnSpan = columnSpan;
    }

    public override string ToString()
    {
        return Text.ToString();
    }
}
