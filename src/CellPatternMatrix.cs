/*
 * Builds a cell matrix of rowCount by columnCount from a text specification read out of source,
 * applying positive integers to pending row selections, column selections, both, or, when nothing
 * is selected, to the one-argument base.GoFgZ. Tokens are handled in order: one starting with 'c'
 * or 't' sets a selection through Go.Z, and the next numeric token applies its value and clears
 * both selections. If the one-argument base.GoFgZ getter is still null afterwards, the value comes
 * from source.fMFgZ() when any cell of y is 0. Otherwise it is copied from cell (0,0), followed by
 * a cleanup that y[0][0] chooses.
 */
using System;

internal sealed class CellPatternMatrix : Go
{
    /// <summary>
    /// Passes every setting to the base constructor and parses nothing.
    /// </summary>
    public CellPatternMatrix(int rowCount, int columnCount, byte kind) : base(rowCount, columnCount, kind)
    {
    }

    public CellPatternMatrix(int rowCount, int columnCount, byte kind, fM source) : base(rowCount, columnCount, kind)
    {
        // A null specification is an error here; there is no fallback to defaults at this point.
        string text = source.fMFgZ(StringLookup.Z(-1718348431));
        if (text == null)
        {
            throw new ArgumentException(StringLookup.Z(-1718348537));
        }
        iV.t tokenizer = new iV.t(text);
        // state tracks pending selections: 0 none, 1 columns only, 2 rows only, 3 both. For
        // example a 'c' token, then a 't' token, then 4 moves state 0 to 1 to 3, so 4 is applied
        // cell by cell.
        byte state = 0;
        bool[] rowSelection = null;
        bool[] columnSelection = null;
        while (tokenizer.ivq())
        {
            // ToLower uses the current culture, so tokens starting with 'C' or 'T' also select.
            string token = tokenizer.Z().ToLower();
            if (token[0] == 'c')
            {
                columnSelection = Go.Z(token, this.C);
                // Reselecting columns while state is 3 drops state to 1, so the row selection
                // still held is ignored by the next number; the 't' branch mirrors this.
                if (state == 2)
                {
                    state = 3;
                }
                else
                {
                    state = 1;
                }
            }
            else
            {
                if (token[0] == 't')
                {
                    rowSelection = Go.Z(token, this.u);
                    if (state == 1)
                    {
                        state = 3;
                    }
                    else
                    {
                        state = 2;
                    }
                }
                else
                {
                    int value;
                    try
                    {
                        // Any other token must parse as an integer; a FormatException is rethrown
                        // as ArgumentException with the token appended.
                        value = int.Parse(token);
                    }
                    catch (FormatException)
                    {
                        throw new ArgumentException(StringLookup.Z(-1718348504) + token);
                    }
                    // Zero and negative values are rejected; the int is widened to float only for
                    // this comparison.
                    if (value <= 0f)
                    {
                        throw new ArgumentException(StringLookup.Z(-1718348327) + value);
                    }
                    // With no pending selection the value goes to the one-argument base.GoFgZ.
                    if (state == 0)
                    {
                        base.GoFgZ(value);
                    }
                    else
                    {
                        if (state == 2)
                        {
                            for (int i = rowSelection.Length - 1; i >= 0; i--)
                            {
                                if (rowSelection[i])
                                {
                                    base.GoFgu(i, value);
                                }
                            }
                        }
                        else
                        {
                            if (state == 1)
                            {
                                for (int j = columnSelection.Length - 1; j >= 0; j--)
                                {
                                    if (columnSelection[j])
                                    {
                                        base.GoFgZ(j, value);
                                    }
                                }
                            }
                            else
                            {
                                // State 3: only cells whose row and column are both selected
                                // receive the value.
                                for (int k = rowSelection.Length - 1; k >= 0; k--)
                                {
                                    for (int l = columnSelection.Length - 1; l >= 0; l--)
                                    {
                                        if (rowSelection[k] && columnSelection[l])
                                        {
                                            base.GoFgZ(k, l, value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Each number consumes the pending selections, so a selection left at the end
                    // of the text without a number is discarded.
                    state = 0;
                    rowSelection = null;
                    columnSelection = null;
                }
            }
        }
        if (null == base.GoFgZ())
        {
            // Counts the cells of y that are still 0 over the full rowCount by columnCount grid.
            int emptyCount = 0;
            for (int m = rowCount - 1; m >= 0; m--)
            {
                for (int n = columnCount - 1; n >= 0; n--)
                {
                    if (this.y[m][n] == 0)
                    {
                        emptyCount++;
                    }
                }
            }
            if (emptyCount != 0)
            {
                // Any zero cell makes the value come from the same key on source.fMFgZ();
                // int.Parse throws if that text is not an integer.
                base.GoFgZ(int.Parse(source.fMFgZ().fMFgZ(StringLookup.Z(-1718348431))));
                return;
            }
            // With no zero cells, the value at (0,0) is copied to the one-argument setter, and the
            // code in y[0][0] selects the cleanup below.
            base.GoFgZ(base.GoFgZ(0, 0));
            switch (this.y[0][0])
            {
                default:
                    return;
                case 2:
                    // Code 2 clears every 2 in y[0] and nulls D[0].
                    for (int column = columnCount - 1; column >= 0; column--)
                    {
                        if (this.y[0][column] == 2)
                        {
                            this.y[0][column] = 0;
                        }
                    }
                    this.D[0] = null;
                    return;
                case 1:
                    // Code 1 clears every 1 in column 0 and nulls b[0].
                    for (int row = rowCount - 1; row >= 0; row--)
                    {
                        if (this.y[row][0] == 1)
                        {
                            this.y[row][0] = 0;
                        }
                    }
                    this.b[0] = null;
                    return;
                case 3:
                    break;
            }
            // Only code 3 reaches here: it resets cell (0,0) alone and nulls one entry of t. Any
            // other code has already returned with y unchanged.
            this.y[0][0] = 0;
            this.t[StringLookup.Z(-1718109697)] = null;
        }
    }
}
