/// <summary>
/// A floating placement: offsets from the page or paragraph, wrapping (Z(yW)), overlap (u(bool)),
/// layout in table cell (C(bool)) and stacking order (Z(int)).
/// </summary>
internal sealed class Ik : IShapeCommand
{
	private readonly HorizontalPosition horizontal;
	private readonly BorderStyle2 vertical;
	private yW wrap = yW.Square;
	private CW side = CW.BothSides;
	private bool allowOverlap = true;
	private bool layoutInCell = true;
	private int order;
	private PageDirection distance;

	public Ik(HorizontalPosition horizontal, BorderStyle2 vertical, Dimensions size)
		: base(size)
	{
		this.horizontal = horizontal;
		this.vertical = vertical;
	}

	public HorizontalPosition Horizontal() { return horizontal; }
	public BorderStyle2 Vertical() { return vertical; }
	public void Z(yW value) { wrap = value; }
	public yW gzk() { return wrap; }
	public CW gzl() { return side; }
	public void u(bool value) { allowOverlap = value; }
	public bool AllowOverlap() { return allowOverlap; }
	public void C(bool value) { layoutInCell = value; }
	public bool LayoutInCell() { return layoutInCell; }
	public void Z(int value) { order = value; }
	public int Order() { return order; }
	/// <summary>The distance kept from surrounding text.</summary>
	public PageDirection u() { return distance; }

	public override IShapeCommand OkFgZ()
	{
		Ik copy = new Ik(horizontal, vertical, hll());
		copy.wrap = wrap;
		copy.side = side;
		copy.allowOverlap = allowOverlap;
		copy.layoutInCell = layoutInCell;
		copy.order = order;
		copy.distance = distance;
		return copy;
	}
}
