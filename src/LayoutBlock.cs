/// <summary>A section: its blocks (ibu), page setup (ibv) and headers and footers (ibx).</summary>
internal sealed class LayoutBlock : Document2
{
	private readonly ChildCollection2 blocks;
	private readonly Headers headers;
	/// <summary>
	/// Page setup starts as a new aZ and can be replaced whole through Z(aZ).
	/// </summary>
	private aZ setup = new aZ();

	public LayoutBlock(DocumentModel document)
		: base(document)
	{
		blocks = new ChildCollection2(this, Category.Paragraph, Category.Table);
		headers = new Headers(this);
	}

	public ChildCollection2 ibu() { return blocks; }
	public aZ ibv() { return setup; }
	public void Z(aZ value) { setup = value; }
	public Headers ibx() { return headers; }

	public override Category GetElementKind() { return Category.Section; }

	protected override Document2 CloneElement(bool deep)
	{
		LayoutBlock copy = new LayoutBlock(Z());
		// Setup is taken through igx() whatever deep is, while blocks and headers are copied only
		// on a deep clone.
		copy.setup = setup.igx();
		if (deep)
		{
			foreach (ContainerNode2 block in blocks)
			{
				copy.blocks.Add(block.CloneWith(true));
			}
			foreach (KW header in headers)
			{
				// Each header or footer is cloned deep through E8FgZ and cast back to KW before it
				// joins the copy.
				copy.headers.Add((KW)header.E8FgZ(true));
			}
		}
		return copy;
	}

	/// <summary>
	/// Holds the section's KW items, filed under the HeaderFooter category.
	/// </summary>
	internal sealed class Headers : ItemCollection<KW>
	{
		internal Headers(Document2 owner)
			: base(owner, Category.HeaderFooter)
		{
		}
	}
}
