/// <summary>
/// A group of shapes (hwx) placed by DeferredKind inside a box whose child coordinates span
/// the size given to Z.
/// </summary>
internal sealed class Sk : DrawableBase
{
	private readonly Members members;
	/// <summary>
	/// Starts as the command's hll() value, and CloneElement carries it over to the copy.
	/// </summary>
	private Dimensions extent;

	public Sk(DocumentModel document, IShapeCommand command)
		: base(document, command)
	{
		members = new Members(this);
		extent = command.hll();
	}

	public Members hwx() { return members; }
	public Dimensions Extent() { return extent; }
	public void Z(Dimensions value) { extent = value; }

	public override Category GetElementKind() { return Category.GroupShape; }

	internal override void Render(RenderTarget target, RenderState renderState, Dimensions size, RenderOptions options)
	{
		// Rotation and flip are applied once for the whole group before any member draws. Each
		// member then renders at its own container's hll() size, not at the group's size.
		ApplyRotationAndFlip(options, size, true, true);
		foreach (DrawableBase member in members)
		{
			member.Render(target, renderState, member.Container().hll(), options);
		}
	}

	protected override Document2 CloneElement(bool deep)
	{
		Sk copy = new Sk(Z(), Container().OkFgZ());
		copy.extent = extent;
		copy.Rotation(Rotation());
		copy.Flip(Flip());
		// A shallow clone keeps extent, rotation and flip but has no members; only a deep clone
		// copies each member through E8FgZ(true).
		if (deep)
		{
			foreach (DrawableBase member in members)
			{
				copy.members.Add((DrawableBase)member.E8FgZ(true));
			}
		}
		return copy;
	}

	internal sealed class Members : ItemCollection<DrawableBase>
	{
		/// <summary>
		/// Groups are accepted as members, so groups can nest.
		/// </summary>
		internal Members(Document2 owner)
			: base(owner, Category.Shape, Category.Picture, Category.GroupShape)
		{
		}
	}
}
