/// <summary>A shape outline: width in points, fill of the line (Z()), cap, dash and join.</summary>
internal sealed class hk
{
	private double width = 0.75;
	private readonly tk fill;
	private Nk cap = Nk.Flat;
	private Hk dash = Hk.Solid;
	private Ak join = Ak.Miter;

	public hk(xk owner)
	{
		fill = new tk(owner);
	}

	public double Width() { return width; }
	public void Z(double value) { width = value; }
	public tk Z() { return fill; }
	public Nk Cap() { return cap; }
	public void Z(Nk value) { cap = value; }
	public Hk Dash() { return dash; }
	public void Z(Hk value) { dash = value; }
	public Ak Join() { return join; }
	public void Z(Ak value) { join = value; }
}
