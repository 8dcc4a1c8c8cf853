/// <summary>
/// A paragraph's properties: spacing and indents (Z), space before (U) and after (y), line
/// spacing rule and value, and tab stops (hpu).
/// </summary>
internal sealed class FormContent
{
	private aQ spacing = new aQ();
	private readonly TabStops tabs = new TabStops();

	public aQ Z() { return spacing; }
	public void Z(aQ value) { spacing = value.Z(); }
	public void U(double before) { spacing.d = before; }
	public void y(double after) { spacing.O = after; }
	public double hqe() { return spacing.O; }
	public void Z(vZ rule) { spacing.D = rule; }
	public void u(double line) { spacing.b = line; }
	public TabStops hpu() { return tabs; }
}
