/*
 * Models a drawn PDF path as an array of points plus the stroke or fill attributes used to paint
 * it. When the path is made only of nearly axis-aligned steps, it also keeps a list of segment
 * objects built from consecutive point pairs. Bounds are recomputed from the points after every
 * factory build. The factories are the only way to create an instance, because the constructor is
 * private. BuildStrokedPath normalises raw content points and can collapse thin rectangles into a
 * single wide line. Touches uses the segment lists when both shapes have them, and falls back to
 * exact segment intersection otherwise.
 */
using SautinSoft.Pdf.Content;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class PathShape : LayerItem
{
    private PdfPoint[] points;
    private bool isClosed;
    private PdfColor color;
    private double opacity;
    private double width;
    private PdfLineCap lineCap;
    private PdfLineJoin lineJoin;
    private PdfLineDashPattern dashPattern;
    private double miterLimit;
    /// <summary>
    /// Null until BuildSegments runs; HasSegments reports whether it has.
    /// </summary>
    private List<oO> segments;
    private bool isFilled;
    private FontBinding owner;
    /// <summary>
    /// Width is not set here and stays 0. Points stays null until a factory assigns it.
    /// </summary>
    private PathShape()
    {
        DashPattern(PdfLineDashPattern.EmptyPattern);
        Color(PdfColor.cow);
        Opacity(1D);
        LineCap(PdfLineCap.Butt);
        LineJoin(PdfLineJoin.Miter);
        MiterLimit(0D);
        Z((uint)0);
        IsClosed(true);
        IsFilled(false);
        Owner(null);
    }
    public PdfPoint[] Points()
    {
        return points;
    }
    public void Points(PdfPoint[] value)
    {
        points = value;
    }
    public bool IsClosed()
    {
        return isClosed;
    }
    public void IsClosed(bool value)
    {
        isClosed = value;
    }
    public PdfColor Color()
    {
        return color;
    }
    public void Color(PdfColor value)
    {
        color = value;
    }
    public double Opacity()
    {
        return opacity;
    }
    public void Opacity(double value)
    {
        opacity = value;
    }
    public double Width()
    {
        return width;
    }
    public void Width(double value)
    {
        width = value;
    }
    public PdfLineCap LineCap()
    {
        return lineCap;
    }
    public void LineCap(PdfLineCap value)
    {
        lineCap = value;
    }
    public PdfLineJoin LineJoin()
    {
        return lineJoin;
    }
    public void LineJoin(PdfLineJoin value)
    {
        lineJoin = value;
    }
    public PdfLineDashPattern DashPattern()
    {
        return dashPattern;
    }
    public void DashPattern(PdfLineDashPattern value)
    {
        dashPattern = value;
    }
    public double MiterLimit()
    {
        return miterLimit;
    }
    public void MiterLimit(double value)
    {
        miterLimit = value;
    }
    public List<oO> Segments()
    {
        return segments;
    }
    /// <summary>
    /// Private, so only BuildSegments can replace the list.
    /// </summary>
    private void Segments(List<oO> value)
    {
        segments = value;
    }
    public bool IsFilled()
    {
        return isFilled;
    }
    public void IsFilled(bool value)
    {
        isFilled = value;
    }
    public FontBinding Owner()
    {
        return owner;
    }
    public void Owner(FontBinding value)
    {
        owner = value;
    }
    public bool HasSegments()
    {
        return Segments() != null;
    }
    /// <summary>
    /// True only for exactly two points with t() equal to 0 and an empty dash pattern.
    /// IsVerticalLine applies the same test with M().
    /// </summary>
    public bool IsHorizontalLine()
    {
        if (Points().Length == 2 && t() == 0)
        {
            return DashPattern().IsEmpty();
        }
        return false;
    }
    public bool IsVerticalLine()
    {
        if (Points().Length == 2 && M() == 0)
        {
            return DashPattern().IsEmpty();
        }
        return false;
    }
    /// <summary>
    /// Every FromQuad result passes this test, because FromQuad repeats Point0 as the fifth point
    /// and always builds segments.
    /// </summary>
    public bool IsRectangle()
    {
        return HasSegments() && Points().Length == 5 && Points()[0] == Points()[4];
    }
    /// <summary>
    /// Returns the point count minus one, which equals the number of segments; five points give 4.
    /// </summary>
    public int LastSegmentIndex()
    {
        return Points().Length - 1;
    }
    /// <summary>
    /// Builds one segment per consecutive point pair, so n points give n−1 segments. A repeated
    /// closing point therefore adds the closing edge.
    /// </summary>
    private void BuildSegments()
    {
        Segments(new List<oO>());
        for (int i = 0; i < Points().Length - 1; i++)
        {
            Segments().Add(new oO(this, Points()[i], Points()[i + 1]));
        }
    }
    /// <summary>
    /// Uses orientation tests: each cross product gives the side of one segment's line on which an
    /// endpoint of the other lies. For a1=(0,0), a2=(2,0), b1=(1,−1), b2=(1,1), the values are
    /// a=−2, b=2, c=2 and d=−2, both products are negative, and the result is true.
    /// </summary>
    private static bool SegmentsIntersect(PdfPoint a1, PdfPoint a2, PdfPoint b1, PdfPoint b2)
    {
        double a = (a2.X - a1.X) * (b1.Y - a1.Y) - (b1.X - a1.X) * (a2.Y - a1.Y);
        double b = (a2.X - a1.X) * (b2.Y - a1.Y) - (b2.X - a1.X) * (a2.Y - a1.Y);
        // A positive product means both endpoints lie strictly on the same side of the line, so
        // the segments cannot cross. A zero product, meaning an endpoint on the line or collinear
        // segments, counts as intersecting.
        if (a*b > 0)
        {
            return false;
        }
        double c = (b2.X - b1.X) * (a1.Y - b1.Y) - (a1.X - b1.X) * (b2.Y - b1.Y);
        double d = (b2.X - b1.X) * (a2.Y - b1.Y) - (a2.X - b1.X) * (b2.Y - b1.Y);
        if (c*d > 0)
        {
            return false;
        }
        return true;
    }
    public bool Touches(PathShape other, double tolerance)
    {
        // Returns false at once unless base.Z accepts other.hzn() within tolerance; only then are
        // segments compared.
        if (!base.Z(other.hzn(), tolerance))
        {
            return false;
        }
        // The segment branch is taken only when both shapes have segment lists. Otherwise the
        // exact intersection test below is used, and tolerance plays no part in it.
        if (other.HasSegments() && HasSegments())
        {
            foreach (var first in Segments())
            {
                double y1 = first.y() - tolerance;
                double h1 = first.U() + tolerance;
                foreach (var second in other.Segments())
                {
                    // When jbd() matches, the segments must have jbe() within tolerance and
                    // overlapping y()..U() ranges widened by tolerance. When jbd() differs, each
                    // segment's jbe() must fall inside the other's widened range.
                    if (first.jbd() == second.jbd())
                    {
                        if (Math.Abs(first.jbe() - second.jbe()) < tolerance && h1 > second.y() && y1 < second.U())
                        {
                            return true;
                        }
                    }
                    else if (second.jbe() > y1 && second.jbe() < h1 && first.jbe() > second.y() - tolerance && first.jbe() < second.U() + tolerance)
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            // Not orthogonal, precise comparing.
            for (int q = 0; q < Points().Length - 1; q++)
            {
                for (int r = 0; r < other.Points().Length - 1; r++)
                {
                    if (SegmentsIntersect(Points()[q], Points()[q + 1], other.Points()[r], other.Points()[r + 1]))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    public bool TouchesAny(List<LayerItem> items, double tolerance)
    {
        // Each item is cast to PathShape, so any other LayerItem in the list throws
        // InvalidCastException. An empty list returns false.
        foreach (PathShape shape in items)
        {
            if (Touches(shape, tolerance))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Minimums start at double.MaxValue and maximums at 0. As a result, C() and u() never drop
    /// below 0, and an empty point array leaves the minimums at MaxValue.
    /// </summary>
    public override void UpdateBounds()
    {
        Z(double.MaxValue);
        y(double.MaxValue);
        C(0D);
        u(0D);

        for (int i = 0; i < Points().Length; i++)
        {
            Z(Math.Min(Z(), Points()[i].X));
            y(Math.Min(y(), Points()[i].Y));
            C(Math.Max(C(), Points()[i].X));
            u(Math.Max(u(), Points()[i].Y));
        }
        VOFgu();
    }
    /// <summary>
    /// Copies style attributes and the hzo() value only. Points, segments and the owner are left
    /// unchanged.
    /// </summary>
    public void CopyFrom(PathShape source)
    {
        IsClosed(source.IsClosed());
        Color(source.Color());
        Opacity(source.Opacity());
        Width(source.Width());
        LineCap(source.LineCap());
        LineJoin(source.LineJoin());
        DashPattern(source.DashPattern());
        MiterLimit(source.MiterLimit());
        IsFilled(source.IsFilled());
        Z(source.hzo());
    }
    /// <summary>
    /// Always builds its single segment, even for a diagonal line.
    /// </summary>
    public static PathShape Create(PdfPoint start, PdfPoint end)
    {
        PathShape shape = new PathShape();
        shape.Points(new PdfPoint[] { start, end });
        shape.BuildSegments();
        shape.UpdateBounds();
        return shape;
    }
    /// <summary>
    /// Repeats Point0 at the end so that the segments include the closing edge.
    /// </summary>
    public static PathShape FromQuad(PdfQuad quad)
    {
        PathShape shape = new PathShape();
        shape.Points(new PdfPoint[] { quad.Point0, quad.Point1, quad.Point2, quad.Point3, quad.Point0 });
        shape.BuildSegments();
        shape.UpdateBounds();
        return shape;
    }
    /// <summary>
    /// Turns raw path points into a shape painted as stroke or fill. Width is the stroke width
    /// times scale, unless a thin rectangle is collapsed.
    /// </summary>
    public static PathShape BuildStrokedPath(PdfPoint[] source, bool stroke, PdfContentFormat format, uint id, double scale)
    {
        //Remove duplicating points.
        PdfPoint[] path = new PdfPoint[source.Length];
        int read, write;
        bool line = true;
        for (read = 0, write = 0; read < source.Length; read++)
        {
            // Drops the middle point of three source points that share X with monotonic Y, or
            // share Y with monotonic X, by overwriting it. For example, (0,0),(0,5),(0,10) becomes
            // (0,0),(0,10).
            if (read > 1 &&
                (
                    (source[read].X == source[read - 1].X && source[read].X == source[read - 2].X && ((source[read].Y >= source[read - 1].Y && source[read - 1].Y >= source[read - 2].Y) || (source[read].Y <= source[read - 1].Y && source[read - 1].Y <= source[read - 2].Y)))
                    || (source[read].Y == source[read - 1].Y && source[read].Y == source[read - 2].Y && ((source[read].X >= source[read - 1].X && source[read - 1].X >= source[read - 2].X) || (source[read].X <= source[read - 1].X && source[read - 1].X <= source[read - 2].X)))
                ))
            {
                write--;
            }
            path[write] = source[read];
            // The path stays marked as a line only while every kept step moves at most 0.02 in X
            // or in Y, so each step is nearly horizontal or nearly vertical.
            line = line && (write == 0 || Math.Abs(path[write].X - path[write - 1].X) <= 0.02 || Math.Abs(path[write].Y - path[write - 1].Y) <= 0.02);
            write++;
        }
        if (write != read)
        {
            Array.Resize(ref path, write);
        }
        double translate = format.Stroke.Width * scale;
        PdfLineCap lineCap = format.Stroke.LineCap;
        // By default the shape is closed only when stroking; a collapsed rectangle is always
        // closed.
        bool kappa = stroke;
        // Applies only to a closed axis-aligned quadrilateral. Opposite corners path[0] and
        // path[2] give its width and height.
        if (path.Length == 5 && line && path[0] == path[4])
        {
            double w = Math.Abs(path[0].X - path[2].X);
            double h1 = Math.Abs(path[0].Y - path[2].Y);
            double transx = translate;
            // A rectangle no more than 2.5 units thin in either direction becomes a two-point line
            // through its centre along the longer side. The thin size becomes the line width, and
            // the caps become Butt.
            if (w <= 2.5 || h1 <= 2.5)
            {
                if (w <= h1)
                {
                    PdfPoint[] collapsed = new PdfPoint[2];
                    // Example: rectangle 1 wide and 10 high with no stroke gives a vertical line
                    // at x=0.5 from y=0 to y=10, width 1. With a stroke of scaled width 2, the
                    // width becomes 3 and the ends extend to y=−1 and y=11.
                    translate = stroke ? w + translate : w;
                    double centerx = Math.Min(path[0].X, path[2].X) + w / 2;
                    double deltay = stroke ? transx / 2 : 0;
                    double y1 = Math.Min(path[0].Y, path[2].Y) - deltay;
                    double y2 = Math.Max(path[0].Y, path[2].Y) + deltay;
                    collapsed[0] = new PdfPoint(centerx, y1);
                    collapsed[1] = new PdfPoint(centerx, y2);
                    path = collapsed;
                    lineCap = PdfLineCap.Butt;
                    kappa = true;
                }
                else
                {
                    PdfPoint[] collapsed = new PdfPoint[2];
                    translate = stroke ? h1 + translate : h1;
                    double centery = Math.Min(path[0].Y, path[2].Y) + h1 / 2;
                    double deltax = stroke ? transx / 2 : 0;
                    double x1 = Math.Min(path[0].X, path[2].X) - deltax;
                    double x2 = Math.Max(path[0].X, path[2].X) + deltax;
                    collapsed[0] = new PdfPoint(x1, centery);
                    collapsed[1] = new PdfPoint(x2, centery);
                    path = collapsed;
                    lineCap = PdfLineCap.Butt;
                    kappa = true;
                }
            }
        }
        PathShape shape = new PathShape();
        shape.Points(path);
        shape.IsClosed(kappa);
        // Color and opacity come from the stroke or the fill according to the stroke flag. Every
        // other attribute always comes from the stroke.
        shape.Color(stroke ? format.Stroke.Color : format.Fill.Color);
        shape.Opacity(stroke ? format.Stroke.Opacity : format.Fill.Opacity);
        shape.Width(translate);
        shape.LineJoin(format.Stroke.LineJoin);
        shape.LineCap(lineCap);
        shape.MiterLimit(format.Stroke.MiterLimit);
        shape.DashPattern(format.Stroke.DashPattern);
        shape.Z(id);
        // Segments exist only for nearly axis-aligned paths, which sends Touches to its
        // exact-intersection branch for any other path.
        if (line)
        {
            shape.BuildSegments();
        }
        shape.UpdateBounds();
        return shape;
    }
}
