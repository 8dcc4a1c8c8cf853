using System.Collections.Generic;

/// <summary>
/// A paragraph: inline nodes (Z), paragraph properties (hdc) and the format of its mark (hdd).
/// </summary>
internal sealed partial class NodeChain
{
	private readonly ObjectNodeCollection inlines;
	private FormContent properties = new FormContent();
	private CharFormat markFormat = new CharFormat();

	public NodeChain(DocumentModel document)
		: base(document)
	{
		inlines = new ObjectNodeCollection(this);
	}

	public NodeChain(DocumentModel document, params NavigableNode[] nodes)
		: this(document)
	{
		foreach (NavigableNode node in nodes)
		{
			inlines.Add(node);
		}
	}

	public new ObjectNodeCollection Z() { return inlines; }
	public FormContent hdc() { return properties; }
	public CharFormat hdd() { return markFormat; }

	/// <summary>A copy of this paragraph; its inline nodes are copied only when deep is set.</summary>
	public NodeChain Z(bool deep) { return (NodeChain)E8FgZ(deep); }

	public override Category GetElementKind() { return Category.Paragraph; }

	protected override Document2 CloneElement(bool deep)
	{
		NodeChain copy = new NodeChain(base.Z());
		copy.properties.Z(properties.Z());
		foreach (ic stop in properties.hpu().u())
		{
			copy.properties.hpu().Z(stop);
		}
		copy.markFormat = markFormat.Copy();
		if (deep)
		{
			foreach (NavigableNode node in inlines)
			{
				copy.inlines.Add(node.Z(true));
			}
		}
		return copy;
	}

	IEnumerable<IEditorOperation> IChildProvider.w8FgZ()
	{
		return new IEditorOperation[] { inlines };
	}

	/// <summary>Resolves a value from the style chain, then from the document defaults.</summary>
	T1 FontContainer.x8FgZ<T1>(NodeBase2 style, ResolveFunc<T1> resolver, object[] args)
	{
		T1 value;
		ElementStyle element = style as ElementStyle;
		if (element != null && element.W8Fgu(style, resolver, out value, args))
		{
			return value;
		}
		return base.Z().y(style, resolver, args);
	}

	bool? FontContainer.x8FgZ(NodeBase2 style, ResolveFunc<bool?> resolver, object[] args)
	{
		return Z(style, resolver, args);
	}

	/// <summary>A toggle value of the paragraph's style chain, false when nothing sets it.</summary>
	internal bool Z(NodeBase2 style, ResolveFunc<bool?> resolver, object[] args)
	{
		bool? value;
		ElementStyle element = style as ElementStyle;
		if (element != null && element.W8Fgu(style, resolver, out value, args))
		{
			return value.GetValueOrDefault();
		}
		return false;
	}

	/// <summary>A paragraph keeps no distance from floating shapes.</summary>
	PageDirection IPdfElement.GetPageDirection() { return new PageDirection(0.0); }

	yW IPdfElement.GetLayoutInfo() { return yW.Inline; }

	CW IPdfElement.GetContentInfo() { return CW.BothSides; }
}
