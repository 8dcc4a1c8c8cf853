/// <summary>
/// A section's page setup in points: width (C), height (igz), orientation, margins (igp),
/// columns (igv) and how the section starts.
/// </summary>
internal sealed class aZ
{
	private double width = 612.0;
	private double height = 792.0;
	private VZ orientation;
	private SZ margins = new SZ();
	private dj columns = new dj(1);
	private Gc start = Gc.NextPage;

	public double C() { return width; }
	public void C(double value) { width = value; }
	public double igz() { return height; }
	public void u(double value) { height = value; }
	public double igt() { return width; }
	public double ign() { return height; }
	public VZ Orientation() { return orientation; }
	public void u(VZ value) { orientation = value; }
	public SZ igp() { return margins; }
	public void Z(SZ value) { margins = value; }
	public dj igv() { return columns; }
	public void Z(dj value) { columns = value; }
	public Gc Start() { return start; }
	public void Z(Gc value) { start = value; }

	/// <summary>A copy with its own margins and columns.</summary>
	public aZ igx()
	{
		aZ copy = (aZ)MemberwiseClone();
		copy.margins = margins.hrj();
		copy.columns = columns.Copy();
		return copy;
	}
}
