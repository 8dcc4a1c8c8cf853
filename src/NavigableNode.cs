using System;

/// <summary>An inline node of a paragraph.</summary>
internal abstract class NavigableNode : Document2
{
	private Attachment2 attachment;

	protected NavigableNode(DocumentModel document)
		: base(document)
	{
	}

	public Attachment2 jpr() { return attachment; }
	public void Z(Attachment2 value) { attachment = value; }
	public void Z(Uri address) { attachment = address == null ? null : new Attachment2(address); }

	/// <summary>A copy of this node for the same document.</summary>
	public NavigableNode Z(bool deep) { return (NavigableNode)E8FgZ(deep); }

	internal virtual bool IsDeferred => false;

	/// <summary>The style that applies at the end of the node, or null.</summary>
	internal virtual ElementStyle ResolveLast() { return null; }
}
