/// <summary>A tab stop at a position in points.</summary>
internal sealed class ic
{
	private readonly double position;
	private readonly Wc alignment;

	public ic(double position, Wc alignment)
	{
		this.position = position;
		this.alignment = alignment;
	}

	public double ivt() { return position; }
	public Wc Alignment() { return alignment; }
}
