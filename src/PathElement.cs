/// <summary>A table row: its properties (ieu) and cells (Z).</summary>
internal sealed class PathElement : Document2
{
	/// <summary>
	/// Constructed once with this row as its owner; cells added to the row are kept here.
	/// </summary>
	private readonly Cells cells;
	/// <summary>
	/// Cloning the row replaces this with a copy, so a clone never shares row properties with its
	/// source.
	/// </summary>
	private RowFormat format = new RowFormat();

	public PathElement(DocumentModel document)
		: base(document)
	{
		cells = new Cells(this);
	}

	/// <summary>
	/// Cells are added in the order given.
	/// </summary>
	public PathElement(DocumentModel document, params ImageElement[] items)
		: this(document)
	{
		foreach (ImageElement cell in items)
		{
			cells.Add(cell);
		}
	}

	public RowFormat ieu() { return format; }
	public new Cells Z() { return cells; }

	/// <summary>The table that holds the row, or null.</summary>
	public Fc ies() { return gti() as Fc; }

	public PathElement Z(bool deep) { return (PathElement)E8FgZ(deep); }

	public override Category GetElementKind() { return Category.TableRow; }

	protected override Document2 CloneElement(bool deep)
	{
		PathElement copy = new PathElement(base.Z());
		copy.format = format.Copy();
		// A shallow clone keeps the row properties but has no cells; a deep clone also gets a deep
		// clone of every cell.
		if (deep)
		{
			foreach (ImageElement cell in cells)
			{
				copy.cells.Add((ImageElement)cell.E8FgZ(true));
			}
		}
		return copy;
	}

	internal sealed class Cells : ItemCollection<ImageElement>
	{
		internal Cells(Document2 owner)
			: base(owner, Category.TableCell)
		{
		}
	}
}
