/// <summary>
/// A table cell: its borders (left Z, right C, top u, bottom y), the row where it starts (ioq),
/// its row span (iox) and column span (ioy), and its content (iot).
/// </summary>
internal sealed class eV : LayerItem
{
	private tV left;
	private tV right;
	private tV top;
	private tV bottom;
	private int startRow;
	private int rowSpan = 1;
	private int columnSpan = 1;
	private ShapeCollection content;

	public new tV Z() { return left; }
	public void Z(tV value) { left = value; }
	public new tV C() { return right; }
	public void C(tV value) { right = value; }
	public new tV u() { return top; }
	public void u(tV value) { top = value; }
	public new tV y() { return bottom; }
	public void y(tV value) { bottom = value; }
	public int ioq() { return startRow; }
	public void ioq(int value) { startRow = value; }
	public int iox() { return rowSpan; }
	public void iox(int value) { rowSpan = value; }
	public int ioy() { return columnSpan; }
	public void ioy(int value) { columnSpan = value; }
	public ShapeCollection iot() { return content; }
	public void iot(ShapeCollection value) { content = value; }
}
