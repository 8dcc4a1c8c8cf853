/*
 * One table row, exposing its cells as a read-only wrapper over the list passed to the
 * constructor.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace SautinSoft.Pdf.Content;

public sealed class PdfTableRow
{
    private readonly IList<PdfTableCell> cells;

    [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
    public IList<PdfTableCell> Cells => cells;

    internal PdfTableRow(List<PdfTableCell> cells)
    {
        // AsReadOnly wraps the list rather than copying it, so Cells cannot be resized by callers.
        this.cells = cells.AsReadOnly();
    }
}
