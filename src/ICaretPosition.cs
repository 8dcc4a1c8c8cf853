/// <summary>
/// Caret position contract: a read-only offsetNode paired with an integer offset.
/// </summary>
[P("CaretPosition")]
[G]
internal interface ICaretPosition
{
    [P("offsetNode")]
    ContentNode offsetNode { get; }

    [P("offset")]
    int offset { get; }
}
