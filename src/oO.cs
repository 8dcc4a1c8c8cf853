using System;
using SautinSoft.Pdf.Content;

/// <summary>
/// An axis-aligned piece of a path outline: horizontal or not (jbd), the coordinate it runs at
/// (jbe) and the range it covers along its axis, from y() to U().
/// </summary>
internal sealed class oO
{
	private readonly PathShape owner;
	private readonly bool horizontal;
	private readonly double position;
	private readonly double start;
	private readonly double end;

	public oO(PathShape owner, PdfPoint from, PdfPoint to)
	{
		this.owner = owner;
		horizontal = Math.Abs(to.Y - from.Y) <= Math.Abs(to.X - from.X);
		if (horizontal)
		{
			position = (from.Y + to.Y) / 2.0;
			start = Math.Min(from.X, to.X);
			end = Math.Max(from.X, to.X);
		}
		else
		{
			position = (from.X + to.X) / 2.0;
			start = Math.Min(from.Y, to.Y);
			end = Math.Max(from.Y, to.Y);
		}
	}

	public PathShape Owner() { return owner; }
	public bool jbd() { return horizontal; }
	public double jbe() { return position; }
	public double y() { return start; }
	public double U() { return end; }
}
