/// <summary>A point in points, y down.</summary>
internal readonly struct PointPosition
{
	public PointPosition(double x, double y)
	{
		X = x;
		Y = y;
	}

	public double X { get; }
	public double Y { get; }
}
