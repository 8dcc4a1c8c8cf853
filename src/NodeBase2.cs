/// <summary>A style object that belongs to one container, which resolves its inherited values.</summary>
internal abstract class NodeBase2
{
	private FontContainer owner;

	public FontContainer Owner() { return owner; }

	public void Z(FontContainer value) { owner = value; }
}
