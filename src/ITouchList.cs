/// <summary>
/// Touch list with a read-only length and integer-indexed vw items.
/// </summary>
[P("TouchList")]
internal interface ITouchList
{
    [P("length")]
    int length { get; }

    [x(d.Getter)]
    [P("item")]
    vw this[int index]
    {
        get;
    }
}
