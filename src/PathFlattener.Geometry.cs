using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Content;

internal static partial class PathFlattener
{
	/// <summary>
	/// Converts a length in points (1/72 inch) to pixels at the given resolution.
	/// </summary>
	public static double Z(double points, double dpi)
	{
		return points * dpi / 72.0;
	}

	/// <summary>
	/// Converts a length in pixels at the given resolution to points (1/72 inch).
	/// </summary>
	public static double u(int pixels, int dpi)
	{
		return pixels * 72.0 / dpi;
	}

	public static double ToPixelSize(double points, double dpi)
	{
		return Z(points, dpi);
	}

	/// <summary>
	/// Number of chords for a curve whose control polygon is this long: 4 to 64.
	/// </summary>
	private static int SegmentCount(double polygonLength)
	{
		return Math.Max(4, Math.Min(64, (int)Math.Ceiling(polygonLength / 2)));
	}

	/// <summary>
	/// Flattens a quadratic Bézier curve. The start point is left out; the end point is the last item.
	/// </summary>
	public static PdfPoint[] Z(PdfPoint p0, PdfPoint p1, PdfPoint p2)
	{
		return Z(p0, p1, p2, 1.0);
	}

	/// <summary>
	/// Flattens a conic (rational quadratic) curve of the given weight. The start point is left out.
	/// </summary>
	public static PdfPoint[] Z(PdfPoint p0, PdfPoint p1, PdfPoint p2, double weight)
	{
		int count = SegmentCount(Length(Subtract(p1, p0)) + Length(Subtract(p2, p1)));
		var points = new PdfPoint[count];
		for (int i = 1; i <= count; i++)
		{
			double t = (double)i / count, s = 1 - t;
			double a = s * s, b = 2 * weight * s * t, c = t * t, d = a + b + c;
			points[i - 1] = new PdfPoint((a * p0.X + b * p1.X + c * p2.X) / d, (a * p0.Y + b * p1.Y + c * p2.Y) / d);
		}
		return points;
	}

	/// <summary>
	/// Flattens a cubic Bézier curve. The start point is left out; the end point is the last item.
	/// </summary>
	public static PdfPoint[] Z(PdfPoint p0, PdfPoint p1, PdfPoint p2, PdfPoint p3)
	{
		int count = SegmentCount(Length(Subtract(p1, p0)) + Length(Subtract(p2, p1)) + Length(Subtract(p3, p2)));
		var points = new PdfPoint[count];
		for (int i = 1; i <= count; i++)
		{
			double t = (double)i / count, s = 1 - t;
			double a = s * s * s, b = 3 * s * s * t, c = 3 * s * t * t, d = t * t * t;
			points[i - 1] = new PdfPoint(a * p0.X + b * p1.X + c * p2.X + d * p3.X, a * p0.Y + b * p1.Y + c * p2.Y + d * p3.Y);
		}
		return points;
	}

	/// <summary>
	/// Transforms every point of every contour.
	/// </summary>
	public static IEnumerable<PdfPoint[]> Transform(IEnumerable<PdfPoint[]> contours, PdfMatrix matrix)
	{
		return contours.Select(contour => contour.Select(point => matrix.Transform(point)).ToArray());
	}

	/// <summary>
	/// The outer contour of a clipper polygon, scaled back by 10000 to page units and closed by
	/// repeating its first point (a rectangle gives five points).
	/// </summary>
	public static PdfPoint[] ToPoints(ClipPolygon polygon)
	{
		return polygon.Contour.Concat(polygon.Contour.Take(1)).Select(p => new PdfPoint(p.X / 10000.0, p.Y / 10000.0)).ToArray();
	}

	/// <summary>
	/// The axis-aligned bounds of all points, or null when there are none.
	/// </summary>
	public static PdfQuad? GetBounds(IEnumerable<PdfPoint[]> contours)
	{
		double left = double.PositiveInfinity, bottom = double.PositiveInfinity, right = double.NegativeInfinity, top = double.NegativeInfinity;
		foreach (var contour in contours)
		{
			foreach (var point in contour)
			{
				left = Math.Min(left, point.X);
				bottom = Math.Min(bottom, point.Y);
				right = Math.Max(right, point.X);
				top = Math.Max(top, point.Y);
			}
		}
		if (left > right)
			return null;
		return new PdfQuad(left, bottom, right, top);
	}

	public static PdfPoint Subtract(PdfPoint first, PdfPoint second)
	{
		return new PdfPoint(first.X - second.X, first.Y - second.Y);
	}

	public static double Length(PdfPoint vector)
	{
		return Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
	}

	/// <summary>
	/// The unit vector in the same direction; a zero vector stays zero.
	/// </summary>
	public static PdfPoint Normalize(PdfPoint vector)
	{
		double length = Length(vector);
		return length == 0 ? vector : new PdfPoint(vector.X / length, vector.Y / length);
	}

	public static double Dot(PdfPoint first, PdfPoint second)
	{
		return first.X * second.X + first.Y * second.Y;
	}

	/// <summary>
	/// The counter-clockwise angle of the vector from the x axis, in degrees from 0 to 360.
	/// </summary>
	public static double AngleDegrees(PdfPoint vector)
	{
		double angle = Math.Atan2(vector.Y, vector.X) * 180.0 / Math.PI;
		return angle < 0 ? angle + 360.0 : angle;
	}

	/// <summary>
	/// The signed distance of the point from the line through the origin along the unit direction.
	/// </summary>
	public static double PerpendicularOffset(PdfPoint point, PdfPoint direction)
	{
		return direction.X * point.Y - direction.Y * point.X;
	}

	/// <summary>
	/// The uniform scale of the matrix: the square root of its determinant's magnitude.
	/// </summary>
	public static double GetScale(PdfMatrix matrix)
	{
		return Math.Sqrt(Math.Abs(matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21));
	}

	/// <summary>
	/// Bézier points of an elliptical arc about the origin from one angle to another (degrees,
	/// counter-clockwise): the start point, then control, control and end triples of at most 90° each.
	/// </summary>
	public static PdfPoint[] GetEllipse(double radiusX, double radiusY, double startAngle, double endAngle)
	{
		return ArcPoints(0, 0, radiusX, radiusY, 0, startAngle * Math.PI / 180, (endAngle - startAngle) * Math.PI / 180);
	}

	/// <summary>
	/// Bézier points of the elliptical arc from start to end, as an SVG arc command defines it: the
	/// start point, then control, control and end triples. Empty when the points coincide.
	/// </summary>
	public static PdfPoint[] ApproximateArc(PdfPoint start, PdfPoint end, PdfSize radius, double rotationAngle, bool isSweepDirectionClockwise, bool isLargeArc)
	{
		if (start == end)
			return Array.Empty<PdfPoint>();
		double phi = rotationAngle * Math.PI / 180, cos = Math.Cos(phi), sin = Math.Sin(phi);
		double rx = Math.Abs(radius.Width), ry = Math.Abs(radius.Height);
		double dx = (start.X - end.X) / 2, dy = (start.Y - end.Y) / 2;
		double x1 = cos * dx + sin * dy, y1 = -sin * dx + cos * dy;
		// Radii too small to reach the end point are scaled up just enough.
		double lambda = x1 * x1 / (rx * rx) + y1 * y1 / (ry * ry);
		if (lambda > 1)
		{
			rx *= Math.Sqrt(lambda);
			ry *= Math.Sqrt(lambda);
		}
		bool positiveSweep = !isSweepDirectionClockwise;
		double numerator = rx * rx * ry * ry - rx * rx * y1 * y1 - ry * ry * x1 * x1;
		double factor = Math.Sqrt(Math.Max(0, numerator / (rx * rx * y1 * y1 + ry * ry * x1 * x1)));
		if (isLargeArc == positiveSweep)
			factor = -factor;
		double cx1 = factor * rx * y1 / ry, cy1 = -factor * ry * x1 / rx;
		double cx = cos * cx1 - sin * cy1 + (start.X + end.X) / 2, cy = sin * cx1 + cos * cy1 + (start.Y + end.Y) / 2;
		double theta = Math.Atan2((y1 - cy1) / ry, (x1 - cx1) / rx);
		double theta2 = Math.Atan2((-y1 - cy1) / ry, (-x1 - cx1) / rx);
		double sweep = theta2 - theta;
		if (positiveSweep && sweep < 0)
			sweep += 2 * Math.PI;
		else if (!positiveSweep && sweep > 0)
			sweep -= 2 * Math.PI;
		var points = ArcPoints(cx, cy, rx, ry, phi, theta, sweep);
		// The ends are set exactly so the arc joins its neighbours without gaps.
		points[0] = start;
		points[points.Length - 1] = end;
		return points;
	}

	private static PdfPoint[] ArcPoints(double cx, double cy, double rx, double ry, double phi, double start, double sweep)
	{
		int count = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2) - 1e-9));
		double step = sweep / count, k = 4.0 / 3.0 * Math.Tan(step / 4);
		double cos = Math.Cos(phi), sin = Math.Sin(phi);
		Func<double, double, PdfPoint> map = (x, y) => new PdfPoint(cx + cos * rx * x - sin * ry * y, cy + sin * rx * x + cos * ry * y);
		var points = new PdfPoint[1 + 3 * count];
		double a = start;
		points[0] = map(Math.Cos(a), Math.Sin(a));
		for (int i = 0; i < count; i++)
		{
			double b = a + step;
			points[3 * i + 1] = map(Math.Cos(a) - k * Math.Sin(a), Math.Sin(a) + k * Math.Cos(a));
			points[3 * i + 2] = map(Math.Cos(b) + k * Math.Sin(b), Math.Sin(b) - k * Math.Cos(b));
			points[3 * i + 3] = map(Math.Cos(b), Math.Sin(b));
			a = b;
		}
		return points;
	}
}
