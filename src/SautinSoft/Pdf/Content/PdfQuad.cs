/*
 * An immutable four-corner shape in PDF space, stored as four points that need not form an
 * axis-aligned rectangle (for example a rotated box). Left, Bottom, Right and Top are computed
 * from the corners each time, so Width and Height give the axis-aligned bounding box of the shape.
 * Equality compares the corners one by one in order, so the same shape listed from a different
 * starting corner is not equal. FromRectangle and FromEdges build quads whose corners run from
 * lower-left to lower-right, upper-right and upper-left.
 */
using System;

namespace SautinSoft.Pdf.Content;

public struct PdfQuad : IEquatable<PdfQuad>
{
    private readonly PdfPoint point0;
    private readonly PdfPoint point1;
    private readonly PdfPoint point2;
    private readonly PdfPoint point3;

    public PdfPoint Point0 => point0;

    public PdfPoint Point1 => point1;

    public PdfPoint Point2 => point2;

    public PdfPoint Point3 => point3;

    /// <summary>
    /// Takes the smallest X of all four corners, so a tilted quad gives its bounding box edge. For
    /// corners (0,1), (1,0), (2,1), (1,2), Left is 0, Right is 2 and Width is 2.
    /// </summary>
    public double Left => Math.Min(Math.Min(Point0.X, Point1.X), Math.Min(Point2.X, Point3.X));

    public double Bottom => Math.Min(Math.Min(Point0.Y, Point1.Y), Math.Min(Point2.Y, Point3.Y));

    public double Right => Math.Max(Math.Max(Point0.X, Point1.X), Math.Max(Point2.X, Point3.X));

    public double Top => Math.Max(Math.Max(Point0.Y, Point1.Y), Math.Max(Point2.Y, Point3.Y));

    public double Width => Right - Left;

    public double Height => Top - Bottom;

    public PdfQuad(PdfPoint point0, PdfPoint point1, PdfPoint point2, PdfPoint point3)
    {
        this.point0 = point0;
        this.point1 = point1;
        this.point2 = point2;
        this.point3 = point3;
    }

    /// <summary>
    /// Corners are stored in the order lower-left, lower-right, upper-right, upper-left, matching
    /// FromEdges, so both ways of building a quad compare equal for the same box.
    /// </summary>
    public PdfQuad(double left, double bottom, double right, double top)
    {
        point0 = new PdfPoint(left, bottom);
        point1 = new PdfPoint(right, bottom);
        point2 = new PdfPoint(right, top);
        point3 = new PdfPoint(left, top);
    }

    public override string ToString()
    {
        return string.Format(StringLookup.Get(-1718233564), Point0, Point1, Point2, Point3);
    }

    public bool Equals(PdfQuad other)
    {
        // Exact point-by-point comparison in corner order; a quad whose corners are listed from
        // another starting point is a different value.
        if (Point0.Equals(other.Point0) && Point1.Equals(other.Point1) && Point2.Equals(other.Point2))
        {
            return Point3.Equals(other.Point3);
        }
        return false;
    }

    public override bool Equals(object obj)
    {
        if (obj is PdfQuad pdfQuad)
        {
            return Equals(pdfQuad);
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Hashes the same four points in the same order that Equals compares, so equal quads give
        // equal hash codes.
        return HashCombiner.Combine(new int[] { Point0.GetHashCode(), Point1.GetHashCode(), Point2.GetHashCode(), Point3.GetHashCode() });
    }

    public static bool operator ==(PdfQuad first, PdfQuad second)
    {
        return first.Equals(second);
    }

    public static bool operator !=(PdfQuad first, PdfQuad second)
    {
        return !first.Equals(second);
    }

    internal static PdfQuad FromRectangle(PdfRectangle rectangle)
    {
        return FromEdges(rectangle.Left, rectangle.Bottom, rectangle.Width, rectangle.Height);
    }

    /// <summary>
    /// Builds the box from an origin and a size. For example, FromEdges(10, 20, 30, 40) gives
    /// (10,20), (40,20), (40,60), (10,60), so Left is 10, Right is 40 and Height is 40.
    /// </summary>
    internal static PdfQuad FromEdges(double x, double y, double width, double height)
    {
        return new PdfQuad(new PdfPoint(x, y), new PdfPoint(x + width, y), new PdfPoint(x + width, y + height), new PdfPoint(x, y + height));
    }
}
