/// <summary>
/// The text inside a shape: blocks (ihg), how the shape fits them, insets, direction and
/// whether text wraps inside the shape (u).
/// </summary>
internal sealed class ak
{
	private readonly ChildCollection2 blocks;
	private fk fit = fk.None;
	private PageDirection insets = new PageDirection(7.2, 3.6, 7.2, 3.6);
	private xj direction = xj.Horizontal;
	private bool wrap = true;

	public ak(Document2 owner)
	{
		blocks = new ChildCollection2(owner, Category.Paragraph, Category.Table);
	}

	public ChildCollection2 ihg() { return blocks; }
	public fk Fit() { return fit; }
	public void Z(fk value) { fit = value; }
	public PageDirection Insets() { return insets; }
	public void Z(PageDirection value) { insets = value; }
	public xj Direction() { return direction; }
	public void Z(xj value) { direction = value; }
	public bool Wrap() { return wrap; }
	public void u(bool value) { wrap = value; }
}
