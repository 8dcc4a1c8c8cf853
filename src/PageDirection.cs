/// <summary>Four distances, left, top, right and bottom, in points.</summary>
internal readonly struct PageDirection
{
	public PageDirection(double all)
		: this(all, all, all, all)
	{
	}

	public PageDirection(double left, double top, double right, double bottom)
	{
		Left = left;
		Top = top;
		Right = right;
		Bottom = bottom;
	}

	public double Left { get; }
	public double Top { get; }
	public double Right { get; }
	public double Bottom { get; }
}
