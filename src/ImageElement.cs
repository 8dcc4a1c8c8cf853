/// <summary>
/// A table cell: its properties (hzy), content (hzx), the rows it spans down (u) and the grid
/// columns it spans across (Z).
/// </summary>
internal sealed class ImageElement : Document2
{
	private readonly ChildCollection2 blocks;
	private CellFormat format = new CellFormat();
	private int rowSpan = 1;
	private int columnSpan = 1;

	public ImageElement(DocumentModel document)
		: base(document)
	{
		blocks = new ChildCollection2(this, Category.Paragraph, Category.Table);
	}

	public CellFormat hzy() { return format; }
	public ChildCollection2 hzx() { return blocks; }
	public int RowSpan() { return rowSpan; }
	public void u(int value) { rowSpan = value; }
	public int ColumnSpan() { return columnSpan; }
	public void Z(int value) { columnSpan = value; }

	public override Category GetElementKind() { return Category.TableCell; }

	protected override Document2 CloneElement(bool deep)
	{
		ImageElement copy = new ImageElement(Z());
		copy.format = format;
		copy.rowSpan = rowSpan;
		copy.columnSpan = columnSpan;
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
