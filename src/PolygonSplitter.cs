/*
 * Clips an open polyline against a clipping polygon. SplitPolygon walks each edge of the input and
 * repeatedly calls FindIntersection to cut the edge at the nearest crossing with a clipping edge
 * not yet used. This builds a point list with the crossings inserted. It then tests the midpoint
 * of each piece with Contains, an even-odd ray test, and groups consecutive inside pieces into
 * separate point arrays. For example, the polyline (0,1),(4,1) against the square
 * (1,0),(3,0),(3,2),(1,2) gives one array, (1,1),(3,1).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SautinSoft.Pdf.Content;

internal static class PolygonSplitter
{
    /// <summary>
    /// A ray is cast toward increasing X and the edges it crosses are counted. A point lying on any
    /// edge, or equal to a zero-length edge, is treated as inside straight away.
    /// </summary>
    static bool Contains(PdfPoint p, PdfPoint[] polygon)
    {
        int crossings = 0;

        // Check for cross points.
        for (int point = 0; point < polygon.Length; point++)
        {
            PdfPoint p1 = polygon[point];
            PdfPoint p2;
            if (point < (polygon.Length - 1))
                p2 = polygon[point + 1];
            else
                p2 = polygon[0];

            if (p1 == p2) // if polygon is line.
            {
                if (p1 == p) // line include point
                    return true;
                else
                    continue;
            }

            // Check collinear
            if ((p.X - p1.X) * (p2.Y - p1.Y) - (p2.X - p1.X) * (p.Y - p1.Y) == 0 &&
                p.X >= Math.Min(p1.X, p2.X) && p.X <= Math.Max(p1.X, p2.X) &&
                p.Y >= Math.Min(p1.Y, p2.Y) && p.Y <= Math.Max(p1.Y, p2.Y))
                return true;

            // The half-open Y test counts a shared vertex for only one of its two edges. With the
            // square (0,0),(2,0),(2,2),(0,2) and p=(1,1), only the edge at x=2 lies right of p, so
            // the count is 1 and the result is inside.
            if ((p1.Y <= p.Y && p2.Y > p.Y) || (p1.Y > p.Y && p2.Y <= p.Y))
            {
                double intY = (p.Y - p1.Y) / (p2.Y - p1.Y);
                if (p.X < p1.X + intY * (p2.X - p1.X))
                    ++crossings;
            }

        }

        return ((crossings & 1) == 1);
    }

    /// <summary>
    /// Starting from intersection=end and u=1, this keeps the crossing with the smallest ua among
    /// edges not in cutSlopes. On a hit it records that edge index in cutSlopes, so the next search
    /// from the cut point skips the edge it just crossed.
    /// </summary>
    static bool FindIntersection(PdfPoint start, PdfPoint end, PdfPoint[] polygon,
        out PdfPoint intersection, List<int> cutSlopes)
    {
        // Find intersection with polygon as result.

        // Info about intersection vector and slope.
        double u = 1;
        intersection = end;

        int polyPointPos = -1;
        for (int polygonPos = 0; polygonPos < polygon.Length; polygonPos++)
        {
            bool cutSlope = false;  // slope was cutted
            foreach (int pos in cutSlopes)
            {
                if (polygonPos == pos)
                {
                    cutSlope = true;
                    break;
                }
            }

            if (cutSlope == false)
            {
                PdfPoint polygonStart = polygon[polygonPos];
                PdfPoint polygonEnd;
                if (polygonPos != (polygon.Length - 1))
                    polygonEnd = polygon[polygonPos + 1];
                else
                    polygonEnd = polygon[0];

                double nombiner = (end.Y - start.Y) * (polygonStart.X - polygonEnd.X) -
                            (polygonStart.Y - polygonEnd.Y) * (end.X - start.X);

                // A zero denominator means the segment and the edge are parallel or collinear, and
                // that edge is skipped.
                if (nombiner == 0)   // parralel slopes
                    continue;

                double numbiner_a = ((polygonStart.Y - start.Y) * (polygonStart.X - polygonEnd.X) -
                             (polygonStart.Y - polygonEnd.Y) * (polygonStart.X - start.X));

                double numbiner_b = ((end.Y - start.Y) * (polygonStart.X - start.X) -
                             (polygonStart.Y - start.Y) * (end.X - start.X));


                double ua = numbiner_a / nombiner;
                // Because ua must be greater than zero, a search that starts on a crossing point
                // does not find that same point again, and because it must be below u only nearer
                // crossings replace the current one.
                if (ua <= 0 || ua >= u)  // no cross with slope or not nearest.
                    continue;

                double ub = numbiner_b / nombiner;
                // The ub range makes the crossing fall within the clipping edge itself, endpoints
                // included.
                if (ub < 0 || ub > 1) // no cross with poygon vectors.
                    continue;

                //Info: Out values is intersection vector values and position.
                u = ua;
                intersection = new PdfPoint(start.X + (end.X - start.X) * ua,
                                    start.Y + (end.Y - start.Y) * ua);
                polyPointPos = polygonPos;
                continue;
            }

        }

        // Return info about cross.
        if (u < 1)
        {
            cutSlopes.Add(polyPointPos);
            return true;
        }

        // Return info about no-cross.
        return false;
    }

    /// <summary>
    /// This needs at least two input points, and the last point is not joined back to the first. On
    /// a false result, results stays null.
    /// </summary>
    public static bool SplitPolygon(PdfPoint[] polygon, PdfPoint[] clipping, out PdfPoint[][] results)
    {

        results = null;

        if (polygon.Length < 2)
            return false;

        List<PdfPoint> newPolygon = new List<PdfPoint>();
        newPolygon.Add(polygon[0]);     // First vector in polygon.

        // Make new polygon with inside points of clipping.
        PdfPoint start = polygon[0];
        PdfPoint end = polygon[1];
        int polygonPos = 1;
        List<int> cutSlopes = new List<int>();
        for (;;)
        {
                PdfPoint intersection;
                // On a cut, start moves to the crossing while end stays the same, so the rest of
                // the edge is searched again. With no cut, the returned point is end itself, and
                // the walk moves to the next vertex with cutSlopes cleared.
                bool cut = FindIntersection(start, end, clipping, out intersection, cutSlopes);

                start = intersection;
                newPolygon.Add(intersection);
                if (cut == false)
                {
                    if (++polygonPos >= polygon.Length)
                        break;

                    cutSlopes.Clear();
                    end = polygon[polygonPos];
                    continue;
                }


        }

        if (newPolygon.Count == 0)
            return false;

        ArrayList pts = new ArrayList();
        List<PdfPoint> cuttedSlopes = null;

        // A piece counts as inside when its midpoint is. For example, the piece (1,1)-(3,1) has
        // midpoint (2,1), which lies inside the square in the overview example.
        for (polygonPos = 1; polygonPos < newPolygon.Count; polygonPos++)
        {
            PdfPoint s = newPolygon[polygonPos - 1];
            PdfPoint e = newPolygon[polygonPos];
            PdfPoint center = new PdfPoint(s.X + (e.X - s.X) * .5, s.Y + (e.Y - s.Y) * .5);

            if (Contains(center, clipping))
            {
                if (cuttedSlopes == null)
                {
                    cuttedSlopes = new List<PdfPoint>();
                    cuttedSlopes.Add(s);
                    pts.Add(cuttedSlopes);
                }

                // Consecutive inside pieces share endpoints, so a run of k pieces holds k+1
                // points. An outside piece sets the list to null, so the next inside piece starts
                // a new run.
                cuttedSlopes.Add(e);
            }
            else
            {
                cuttedSlopes = null;
            }
        }

        // False is returned when no piece has its midpoint inside the clipping polygon.
        if (pts.Count == 0)
            return false;

        results = new PdfPoint[pts.Count][];
        for (int x = 0; x < pts.Count; x++)
        {
            cuttedSlopes = (List<PdfPoint>)pts[x];
            // Each run is copied point by point into a new array that does not share the list.
            PdfPoint[] anotherPolygon = new PdfPoint[cuttedSlopes.Count];
            for (polygonPos = 0; polygonPos < cuttedSlopes.Count; polygonPos++)
                anotherPolygon[polygonPos] = new PdfPoint(cuttedSlopes[polygonPos].X,
                    cuttedSlopes[polygonPos].Y);

            results[x] = anotherPolygon;
        }

        return true;
    }
}
