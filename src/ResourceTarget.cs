/// <summary>The end mark of a commented range.</summary>
internal sealed class ResourceTarget : NavigableNode
{
	/// <summary>
	/// The commented range that this end mark closes, fixed when the mark is constructed.
	/// </summary>
	private readonly ResourceReference reference;

	public ResourceTarget(DocumentModel document, ResourceReference reference)
		: base(document)
	{
		this.reference = reference;
	}

	public new ResourceReference Z() { return reference; }

	public override Category GetElementKind() { return Category.ResourceTarget; }

	protected override Document2 CloneElement(bool deep)
	{
		// Deep or shallow, a clone shares this range object instead of copying it.
		return new ResourceTarget(base.Z(), reference);
	}
}
