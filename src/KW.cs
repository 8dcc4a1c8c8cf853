/// <summary>A header or footer of a section and its blocks (hcd).</summary>
internal sealed class KW : Document2
{
	private readonly JW kind;
	private readonly ChildCollection2 blocks;

	public KW(DocumentModel document, JW kind)
		: base(document)
	{
		this.kind = kind;
		// Accepts only paragraphs and tables as blocks, the same two categories a section body
		// takes.
		blocks = new ChildCollection2(this, Category.Paragraph, Category.Table);
	}

	public JW Kind() { return kind; }
	public ChildCollection2 hcd() { return blocks; }

	public override Category GetElementKind() { return Category.HeaderFooter; }

	protected override Document2 CloneElement(bool deep)
	{
		// A shallow clone keeps the document and kind but starts with no blocks; a deep clone
		// appends a deep copy of each block in order.
		KW copy = new KW(Z(), kind);
		if (deep)
		{
			foreach (ContainerNode2 block in blocks)
			{
				copy.blocks.Add(block.CloneWith(true));
			}
		}
		return copy;
	}
}
