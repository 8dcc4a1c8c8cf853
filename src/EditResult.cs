/// <summary>The outcome of attaching a node: the node where editing continues.</summary>
internal sealed class EditResult
{
	private readonly Document2 node;

	public EditResult(Document2 node)
	{
		this.node = node;
	}

	public Document2 Z() { return node; }
}
