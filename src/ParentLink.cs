/// <summary>The start mark of a commented range.</summary>
internal sealed class ParentLink : NavigableNode
{
	/// <summary>
	/// The commented range that this start mark opens, fixed when the mark is constructed.
	/// </summary>
	private readonly ResourceReference reference;

	public ParentLink(DocumentModel document, ResourceReference reference)
		: base(document)
	{
		this.reference = reference;
	}

	public new ResourceReference Z() { return reference; }

	public override Category GetElementKind() { return Category.ParentLink; }

	protected override Document2 CloneElement(bool deep)
	{
		// Deep or shallow, a clone refers to the same range object, not to a copy of it.
		return new ParentLink(base.Z(), reference);
	}
}
