/// <summary>A placement at an offset inside the group or frame that holds the shape.</summary>
internal sealed class DeferredKind : IShapeCommand
{
	private readonly PointPosition position;

	public DeferredKind(PointPosition position, Dimensions size)
		: base(size)
	{
		this.position = position;
	}

	public PointPosition Position() { return position; }

	public override IShapeCommand OkFgZ() { return new DeferredKind(position, hll()); }
}
