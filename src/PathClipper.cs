using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

/// <summary>
/// Intersects subject polygons with clip polygons (integer coordinates scaled by 10000), using Skia's path operations.
/// </summary>
internal sealed class PathClipper
{
    private const float Scale = 10000f;

    private readonly List<List<ScaledPoint>> subjects = new List<List<ScaledPoint>>();
    private readonly List<List<ScaledPoint>> clips = new List<List<ScaledPoint>>();

    public void Clear()
    {
        subjects.Clear();
        clips.Clear();
    }

    /// <summary>
    /// Adds a closed polygon; polygons with fewer than two points are ignored.
    /// </summary>
    public void AddPath(List<ScaledPoint> path, ClipPolygonType type)
    {
        if (path != null && path.Count > 1)
            (type == ClipPolygonType.Subject ? subjects : clips).Add(path);
    }

    /// <summary>
    /// Runs the operation with the even-odd rule for both sets.
    /// </summary>
    public bool Execute(ClipOperation operation, List<ClipPolygon> result)
    {
        return Execute(operation, result, PolyFillType.EvenOdd, PolyFillType.EvenOdd);
    }

    /// <summary>
    /// Fills result with the outer contours of the intersection, each with its holes as children.
    /// Returns false when the operation fails.
    /// </summary>
    public bool Execute(ClipOperation operation, List<ClipPolygon> result, PolyFillType subjectFill, PolyFillType clipFill)
    {
        result.Clear();
        using (SKPath subject = ToPath(subjects, subjectFill))
        using (SKPath clip = ToPath(clips, clipFill))
        using (SKPath output = subject.Op(clip, SKPathOp.Intersect))
        {
            if (output == null)
                return false;

            List<List<ScaledPoint>> contours = ReadContours(output);
            // A contour inside an odd number of others is a hole of the innermost outer contour around it.
            var depths = contours.Select(c => contours.Count(other => !ReferenceEquals(other, c) && Contains(other, c[0]))).ToList();
            var outers = new Dictionary<List<ScaledPoint>, ClipPolygon>();
            for (int i = 0; i < contours.Count; i++)
            {
                if (depths[i] % 2 == 0)
                {
                    var polygon = new ClipPolygon();
                    polygon.Contour.AddRange(contours[i]);
                    outers[contours[i]] = polygon;
                    result.Add(polygon);
                }
            }
            for (int i = 0; i < contours.Count; i++)
            {
                if (depths[i] % 2 == 1)
                {
                    var parent = outers.Keys.Where(o => Contains(o, contours[i][0])).OrderByDescending(o => depths[contours.IndexOf(o)]).FirstOrDefault();
                    if (parent != null)
                    {
                        var hole = new ClipPolygon();
                        hole.Contour.AddRange(contours[i]);
                        outers[parent].Children.Add(hole);
                    }
                }
            }
            return true;
        }
    }

    private static SKPath ToPath(List<List<ScaledPoint>> polygons, PolyFillType fill)
    {
        var path = new SKPath { FillType = fill == PolyFillType.EvenOdd ? SKPathFillType.EvenOdd : SKPathFillType.Winding };
        foreach (var polygon in polygons)
        {
            path.MoveTo(polygon[0].X / Scale, polygon[0].Y / Scale);
            for (int i = 1; i < polygon.Count; i++)
                path.LineTo(polygon[i].X / Scale, polygon[i].Y / Scale);
            path.Close();
        }
        return path;
    }

    private static List<List<ScaledPoint>> ReadContours(SKPath path)
    {
        var contours = new List<List<ScaledPoint>>();
        List<ScaledPoint> current = null;
        var points = new SKPoint[4];
        using (var iterator = path.CreateRawIterator())
        {
            SKPathVerb verb;
            while ((verb = iterator.Next(points)) != SKPathVerb.Done)
            {
                switch (verb)
                {
                    case SKPathVerb.Move:
                        current = new List<ScaledPoint> { ToScaled(points[0]) };
                        contours.Add(current);
                        break;
                    case SKPathVerb.Line:
                        current?.Add(ToScaled(points[1]));
                        break;
                    case SKPathVerb.Quad:
                    case SKPathVerb.Conic:
                        current?.Add(ToScaled(points[2]));
                        break;
                    case SKPathVerb.Cubic:
                        current?.Add(ToScaled(points[3]));
                        break;
                }
            }
        }
        // Each contour is closed implicitly: a final point equal to the first is dropped.
        foreach (var contour in contours)
        {
            if (contour.Count > 1 && contour[contour.Count - 1].X == contour[0].X && contour[contour.Count - 1].Y == contour[0].Y)
                contour.RemoveAt(contour.Count - 1);
        }
        contours.RemoveAll(c => c.Count < 3);
        return contours;
    }

    private static ScaledPoint ToScaled(SKPoint point)
    {
        return new ScaledPoint((long)Math.Round(point.X * (double)Scale), (long)Math.Round(point.Y * (double)Scale));
    }

    /// <summary>
    /// Even-odd ray test of a point against a polygon.
    /// </summary>
    private static bool Contains(List<ScaledPoint> polygon, ScaledPoint point)
    {
        bool inside = false;
        for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
        {
            ScaledPoint a = polygon[i], b = polygon[j];
            if ((a.Y > point.Y) != (b.Y > point.Y) &&
                point.X < (double)(b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                inside = !inside;
        }
        return inside;
    }
}
