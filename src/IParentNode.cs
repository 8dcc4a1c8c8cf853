/// <summary>
/// Node contract that appends or prepends an array of content nodes.
/// </summary>
[P("ParentNode")]
[G]
internal interface IParentNode
{
    [P("append")]
    void Append(ContentNode[] nodes);

    [P("prepend")]
    void Prepend(ContentNode[] nodes);
}
