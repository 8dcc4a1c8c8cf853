/// <summary>
/// A node of the word-processing document. It belongs to one document (Z) and sits in at most one
/// collection, whose owner is its parent (gti); gth and C give its siblings.
/// </summary>
internal abstract class Document2
{
	private DocumentModel document;

	internal IEditorOperation ayv;

	protected Document2(DocumentModel document)
	{
		this.document = document;
	}

	/// <summary>Used only by the document itself, which is its own document.</summary>
	protected void SetDocument(DocumentModel value)
	{
		document = value;
	}

	public DocumentModel Z() { return document; }

	public Document2 gti() { return ayv?.Z(); }

	public Document2 gth()
	{
		if (ayv == null)
		{
			return null;
		}
		int index = ayv.IndexOfNode(this);
		return index > 0 ? ayv.NodeAt(index - 1) : null;
	}

	public Document2 C()
	{
		if (ayv == null)
		{
			return null;
		}
		int index = ayv.IndexOfNode(this);
		return index >= 0 && index < ayv.Count - 1 ? ayv.NodeAt(index + 1) : null;
	}

	public EditResult u() { return new EditResult(this); }

	/// <summary>Null takes the node out of its collection; otherwise records the new owner.</summary>
	public void Z(IEditorOperation owner)
	{
		if (owner == null && ayv != null)
		{
			int index = ayv.IndexOfNode(this);
			if (index >= 0)
			{
				ayv.c8Fgu(index);
			}
		}
		ayv = owner;
	}

	public abstract Category GetElementKind();

	public Document2 E8FgZ(bool deep) { return CloneElement(deep); }

	protected abstract Document2 CloneElement(bool deep);

	/// <summary>Copies the node for another document; nodes without document-bound data copy as they are.</summary>
	internal virtual Document2 CloneWithContext(CloneContext context, bool deep)
	{
		Document2 copy = CloneElement(deep);
		copy.document = context.u();
		return copy;
	}

	/// <summary>Puts node right after this one in the same collection.</summary>
	internal EditResult Z(Document2 node, EditContext context)
	{
		if (ayv == null)
		{
			throw new System.InvalidOperationException();
		}
		if (node.ayv != null)
		{
			node.Z((IEditorOperation)null);
		}
		ayv.c8FgZ(ayv.IndexOfNode(this) + 1, node);
		return node.u();
	}

	internal virtual EditResult AttachNode(Document2 node, EditContext context)
	{
		return Z(node, context);
	}

	internal virtual EditResult ResolveFromRoot(Document2 node, EditContext context)
	{
		return AttachNode(node, context);
	}
}
