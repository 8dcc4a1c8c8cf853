/// <summary>An inline placement: only the size.</summary>
internal sealed class ResolvedValue : IShapeCommand
{
	public ResolvedValue(Dimensions size)
		: base(size)
	{
	}

	public override IShapeCommand OkFgZ() { return new ResolvedValue(hll()); }
}
