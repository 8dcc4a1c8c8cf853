/// <summary>
/// How a shape is placed: inline (ResolvedValue), inside a group or frame (DeferredKind) or
/// floating on the page (Ik). One placement belongs to one shape (Z).
/// </summary>
internal abstract class IShapeCommand
{
	private DrawableBase owner;
	private Dimensions size;

	protected IShapeCommand(Dimensions size)
	{
		this.size = size;
	}

	public DrawableBase Z() { return owner; }
	public void Z(DrawableBase value) { owner = value; }
	public Dimensions hll() { return size; }
	public void hll(Dimensions value) { size = value; }

	/// <summary>An unlinked copy.</summary>
	public abstract IShapeCommand OkFgZ();
}
