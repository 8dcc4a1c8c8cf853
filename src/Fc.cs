/// <summary>A table: its properties (gvz) and rows (gvy).</summary>
internal sealed class Fc : ContainerNode2
{
	private readonly Rows rows;
	private TableFormat format = new TableFormat();

	public Fc(DocumentModel document)
		: base(document)
	{
		rows = new Rows(this);
	}

	public Fc(DocumentModel document, params PathElement[] items)
		: this(document)
	{
		foreach (PathElement row in items)
		{
			rows.Add(row);
		}
	}

	public TableFormat gvz() { return format; }
	public Rows gvy() { return rows; }

	/// <summary>A copy of the table; rows are copied only when deep is set.</summary>
	public Fc Z(bool deep) { return (Fc)E8FgZ(deep); }

	public override Category GetElementKind() { return Category.Table; }

	protected override Document2 CloneElement(bool deep)
	{
		Fc copy = new Fc(Z());
		copy.format = format.Copy();
		if (deep)
		{
			foreach (PathElement row in rows)
			{
				copy.rows.Add(row.Z(true));
			}
		}
		return copy;
	}

	internal sealed class Rows : ItemCollection<PathElement>
	{
		internal Rows(Document2 owner)
			: base(owner, Category.TableRow)
		{
		}
	}
}
