/// <summary>
/// Indexed grid reporting row and column counts, per-cell set state and E6 cells.
/// </summary>
internal interface IGrid : IIndexed
{
    int GetRowCount();

    int GetColumnCount();

    bool IsSet(int row, int column);

    E6 GetCell(int row, int column);
}
