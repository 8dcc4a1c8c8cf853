/*
 * Turns subpaths into point lists in transformed space, emitting the start point, each straight
 * segment's end and the points Z returns for each curve, dropping consecutive duplicates and
 * closing a closed subpath back to its start.
 */
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;

internal static partial class PathFlattener
{
	public static IEnumerable<PdfPoint[]> Flatten(this PdfSubpathCollection path, PdfMatrix transformation)
	{
		foreach (PdfSubpath subpath in path)
		{
			yield return Flatten(subpath, transformation).ToArray();
		}
	}

	public static IEnumerable<PdfPoint> Flatten(this PdfSubpath subpath, PdfMatrix transformation)
	{
		PdfPoint current = subpath.StartPoint;
		yield return transformation.Transform(current);
		foreach (PdfLineSegment segment in subpath.Segments)
		{
			if (segment.IsCurve)
			{
				PdfPoint[] points = Z(current, segment.ControlPoint1, segment.ControlPoint2, segment.EndPoint);
				for (int index = 0; index < points.Length; index++)
				{
					PdfPoint point = points[index];
					// Duplicates are compared before transformation, against the last emitted
					// untransformed point.
					if (current != point)
					{
						yield return transformation.Transform(point);
						current = point;
					}
				}
				current = segment.EndPoint;
			}
			else if (current != segment.EndPoint)
			{
				current = segment.EndPoint;
				yield return transformation.Transform(current);
			}
		}
		// A closed subpath whose last point already equals the start gets no extra point.
		if (subpath.IsClosed && current != subpath.StartPoint)
		{
			yield return transformation.Transform(subpath.StartPoint);
		}
	}
}
