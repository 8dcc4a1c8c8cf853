/*
 * Converts a SkiaSharp path into PDF polylines, one point array per subpath, with every point
 * mapped through the given matrix. One pass of the raw iterator drives everything. Move starts a
 * new polyline and yields the previous one, segment verbs append points, curves are replaced by
 * the points PathFlattener.Z returns, and Close appends the subpath's first point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SautinSoft.Pdf.Content;
using SkiaSharp;

internal static partial class PathHelpers
{
    internal static IEnumerable<PdfPoint[]> ToPdfPolylines(SKPath path, PdfMatrix matrix)
    {
        using (SKPath.RawIterator iterator = path.CreateRawIterator())
        {
            // Four slots cover the largest verb, Cubic, which fills its start, two control points
            // and end.
            SKPoint[] points = new SKPoint[4];
            SKPathVerb verb;
            PdfPoint start = default(PdfPoint);
            List<PdfPoint> polyline = new List<PdfPoint>();
            while ((verb = iterator.Next(points)) != SKPathVerb.Done)
            {
                switch (verb)
                {
                    case SKPathVerb.Move:
                        if (polyline.Count > 0)
                        {
                            // ToArray copies the transformed points before Clear empties the
                            // reused list. A Move with no segments after it still yields a
                            // one-point array.
                            yield return polyline.Select(point => matrix.Transform(point)).ToArray();
                            polyline.Clear();
                        }
                        start = ToPdfPoint(points[0]);
                        polyline.Add(start);
                        break;
                    case SKPathVerb.Line:
                        // Both the segment's start and end are added, so a point shared with the
                        // previous segment appears twice.
                        polyline.Add(ToPdfPoint(points[0]));
                        polyline.Add(ToPdfPoint(points[1]));
                        break;
                    case SKPathVerb.Quad:
                        polyline.AddRange(PathFlattener.Z(ToPdfPoint(points[0]), ToPdfPoint(points[1]), ToPdfPoint(points[2])));
                        break;
                    case SKPathVerb.Conic:
                        polyline.AddRange(PathFlattener.Z(ToPdfPoint(points[0]), ToPdfPoint(points[1]), ToPdfPoint(points[2]), iterator.ConicWeight()));
                        break;
                    case SKPathVerb.Cubic:
                        polyline.AddRange(PathFlattener.Z(ToPdfPoint(points[0]), ToPdfPoint(points[1]), ToPdfPoint(points[2]), ToPdfPoint(points[3])));
                        break;
                    case SKPathVerb.Close:
                        polyline.Add(start);
                        break;
                }
            }
            if (polyline.Count > 0)
            {
                // Flushes the last subpath, since no Move follows it; a path with no verbs yields
                // nothing.
                yield return polyline.Select(point => matrix.Transform(point)).ToArray();
            }
        }
    }
}
