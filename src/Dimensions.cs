/// <summary>A width (u) and a height (Z) in points.</summary>
internal readonly struct Dimensions
{
	private readonly double width;
	private readonly double height;

	public Dimensions(double width, double height)
	{
		this.width = width;
		this.height = height;
	}

	public double u() { return width; }
	public double Z() { return height; }
}
