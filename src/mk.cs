using System.Collections.Generic;

/// <summary>
/// One figure of a shape's outline in a box of the given size: Z starts it at a point, u(point)
/// draws a line to the next one and u() closes it.
/// </summary>
internal sealed class mk
{
	private readonly Dimensions size;
	private readonly List<PointPosition> points = new List<PointPosition>();
	private readonly List<bool> starts = new List<bool>();
	private bool closed;

	public mk(Dimensions size)
	{
		this.size = size;
	}

	public Dimensions Size() { return size; }
	public IReadOnlyList<PointPosition> Points() { return points; }
	/// <summary>True for points that start a figure.</summary>
	public IReadOnlyList<bool> Starts() { return starts; }
	public bool IsClosed() { return closed; }

	public void Z(PointPosition point)
	{
		points.Add(point);
		starts.Add(true);
	}

	public void u(PointPosition point)
	{
		points.Add(point);
		starts.Add(false);
	}

	public void u() { closed = true; }
}
