/// <summary>
/// Page margins in points: left (U), right (b), top (D), bottom (Z), header (y) and footer (C)
/// distances, and gutter (u).
/// </summary>
internal sealed class SZ
{
	private double left = 72.0, right = 72.0, top = 72.0, bottom = 72.0, header = 36.0, footer = 36.0, gutter;

	public double U() { return left; }
	public void U(double value) { left = value; }
	public double b() { return right; }
	public void b(double value) { right = value; }
	public double D() { return top; }
	public void D(double value) { top = value; }
	public double Z() { return bottom; }
	public void Z(double value) { bottom = value; }
	public double y() { return header; }
	public void y(double value) { header = value; }
	public double C() { return footer; }
	public void C(double value) { footer = value; }
	public double u() { return gutter; }
	public void u(double value) { gutter = value; }

	public SZ hrj() { return (SZ)MemberwiseClone(); }

	/// <summary>
	/// The standard one-inch margins for a page of this size, or null when the page is too small
	/// to keep them.
	/// </summary>
	public static SZ Z(double width, double height)
	{
		if (width <= 144.0 || height <= 144.0)
		{
			return null;
		}
		return new SZ();
	}
}
