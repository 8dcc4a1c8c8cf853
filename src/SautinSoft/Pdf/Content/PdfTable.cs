/*
 * A table held as a read-only list of rows, each a read-only list of cells.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SautinSoft.Pdf.Content;

public sealed class PdfTable
{
    private readonly IList<PdfTableRow> rows;

    [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
    public IList<PdfTableRow> Rows => rows;

    internal PdfTable(List<PdfTableRow> rows)
    {
        // AsReadOnly wraps the given list rather than copying it, so callers cannot add or remove
        // rows through Rows.
        this.rows = rows.AsReadOnly();
    }

    public override string ToString()
    {
        // Reports the row count and the widest row's cell count. Rows with 2, 3 and 1 cells give
        // 3.
        return string.Format(StringLookup.Get(-1718233780), Rows.Count, Rows.Select((PdfTableRow row) => row.Cells.Count).Max());
    }
}
