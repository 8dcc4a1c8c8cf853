/// <summary>
/// A layer of laid-out content: a body, a set of columns, a column, a line or a span. Z() gives
/// the baseline, which the left edge of the base item does not hide: cast to LayerItem for it.
/// </summary>
internal class ShapeCollection : ObjectLayer
{
	private SO kind;
	private ShapeCollection parent;
	private double baseline;

	public ShapeCollection() : this(SO.Body)
	{
	}

	public ShapeCollection(SO kind)
	{
		this.kind = kind;
	}

	public SO ipw() { return kind; }
	public void ipw(SO value) { kind = value; }
	public ShapeCollection ipx() { return parent; }
	public void ipx(ShapeCollection value) { parent = value; }
	public new double Z() { return baseline; }
	public new void Z(double value) { baseline = value; }

	/// <summary>Adds a child collection and makes this its parent.</summary>
	public void Add(ShapeCollection child)
	{
		child.ipx(this);
		base.Add(child);
	}

	public override void MoveVertically(double offset)
	{
		base.MoveVertically(offset);
		baseline += offset;
	}
}
