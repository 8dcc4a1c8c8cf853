#region Using Directives

using System;
using System.Linq;

using SautinSoft.Pdf.Content.Resources;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Objects.XObjects;
using SautinSoft.Pdf.Operators;

#endregion

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents a path drawn with specified line properties.
    /// </summary>
    public sealed class PdfPathContent : PdfVisualContentElement
    {
        /// <summary>
        /// Created with this path as its owner, so subpaths added here report changes to it.
        /// </summary>
        private readonly PdfSubpathCollection subpaths;

        internal PdfPathContent(PdfDocument document) : base(document, null)
        {
            subpaths = new PdfSubpathCollection(this);
        }

        /// <summary>
        /// Gets a path consisting of a single subpath.
        /// </summary>
        public PdfSubpathCollection Subpaths
        {
            get
            {
                return subpaths;
            }
        }

        /// <inheritdoc/>
        public override PdfContentElementType ElementType
        {
            get
            {
                return PdfContentElementType.Path;
            }
        }

        /// <inheritdoc/>
        public override PdfQuad Bounds
        {
            get
            {
                // Flattened with the element's own Transform. When GetBounds yields null, a
                // default quad is returned.
                return PathFlattener.GetBounds(PathFlattener.Flatten(Subpaths, Transform)) ?? default;
            }
        }

        /// <summary>
        /// Begins a new subpath with the specified start point.
        /// </summary>
        /// <param name="startPoint">Specifies the start point of the new subpath.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent BeginSubpath(PdfPoint startPoint)
        {
            // Every BeginSubpath overload appends a new subpath. LineTo, BezierTo, ArcTo and
            // CloseSubpath always act on the last subpath, so starting a new one ends the previous
            // one.
            Subpaths.Add(new PdfSubpath() { StartPoint = startPoint });
            return this;
        }

        /// <summary>
        /// Begins a new subpath with the specified start point.
        /// </summary>
        /// <param name="startPointX">Specifies the x-coordinate of the start point of the new subpath.</param>
        /// <param name="startPointY">Specifies the y-coordinate of the start point of the new subpath.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent BeginSubpath(double startPointX, double startPointY)
        {
            Subpaths.Add(new PdfSubpath() { StartPoint = new PdfPoint(startPointX, startPointY) });
            return this;
        }

        /// <summary>
        /// Begins a new subpath with the specified start point.
        /// </summary>
        /// <param name="startPoint">Specifies the start point of the new subpath.</param>
        /// <param name="isClosed">Specifies a value indicating whether the subpath should be closed.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent BeginSubpath(PdfPoint startPoint, bool isClosed)
        {
            Subpaths.Add(new PdfSubpath() { StartPoint = startPoint, IsClosed = isClosed });
            return this;
        }

        /// <summary>
        /// Begins a new subpath with the specified start point.
        /// </summary>
        /// <param name="startPointX">Specifies the x-coordinate of the start point of the new subpath.</param>
        /// <param name="startPointY">Specifies the y-coordinate of the start point of the new subpath.</param>
        /// <param name="isClosed">Specifies a value indicating whether the subpath should be closed.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent BeginSubpath(double startPointX, double startPointY, bool isClosed)
        {
            Subpaths.Add(new PdfSubpath() { StartPoint = new PdfPoint(startPointX, startPointY), IsClosed = isClosed });
            return this;
        }

        private PdfSubpath GetCurrentSubpath()
        {
            // The current subpath is always the last one. Any drawing call made before a subpath
            // exists throws InvalidOperationException.
            var currentSubpath = Subpaths.LastOrDefault();
            if (currentSubpath == null)
                throw new InvalidOperationException(Errors.BeginSubpathRequired);

            return currentSubpath;
        }

        /// <summary>
        /// Appends the subpath with a line from the current point to a specified end point.
        /// </summary>
        /// <param name="endPoint">Specifies the end point.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent LineTo(PdfPoint endPoint)
        {
            var currentSubpath = GetCurrentSubpath();
            currentSubpath.Segments.Add(new PdfLineSegment(endPoint));
            return this;
        }

        /// <summary>
        /// Appends the subpath with a line from the current point to a specified end point.
        /// </summary>
        /// <param name="endPointX">Specifies the x-coordinate of the end point.</param>
        /// <param name="endPointY">Specifies the y-coordinate of the end point.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent LineTo(double endPointX, double endPointY)
        {
            var currentSubpath = GetCurrentSubpath();
            currentSubpath.Segments.Add(new PdfLineSegment(new PdfPoint(endPointX, endPointY)));
            return this;
        }

        /// <summary>
        /// Appends the subpath with the Bezier line from the current point to a specified end point.
        /// </summary>
        /// <param name="controlPoint1">Specifies the first control point of the Bezier curve.</param>
        /// <param name="controlPoint2">Specifies the second control point of the Bezier curve.</param>
        /// <param name="endPoint">Specifies the end point of the Bezier curve.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent BezierTo(PdfPoint controlPoint1, PdfPoint controlPoint2, PdfPoint endPoint)
        {
            var currentSubpath = GetCurrentSubpath();
            currentSubpath.Segments.Add(new PdfLineSegment(controlPoint1, controlPoint2, endPoint));
            return this;
        }

        /// <summary>
        /// Appends the subpath with the Bezier line from the current point to a specified end point.
        /// </summary>
        /// <param name="controlPoint1X">Specifies the x-coordinate of the first control point of the Bezier curve.</param>
        /// <param name="controlPoint1Y">Specifies the y-coordinate of the first control point of the Bezier curve.</param>
        /// <param name="controlPoint2X">Specifies the x-coordinate of the second control point of the Bezier curve.</param>
        /// <param name="controlPoint2Y">Specifies the y-coordinate of the second control point of the Bezier curve.</param>
        /// <param name="endPointX">Specifies the x-coordinate of the end point of the Bezier curve.</param>
        /// <param name="endPointY">Specifies the y-coordinate of the end point of the Bezier curve.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent BezierTo(double controlPoint1X, double controlPoint1Y, double controlPoint2X, double controlPoint2Y, double endPointX, double endPointY)
        {
            var currentSubpath = GetCurrentSubpath();
            currentSubpath.Segments.Add(new PdfLineSegment(new PdfPoint(controlPoint1X, controlPoint1Y), new PdfPoint(controlPoint2X, controlPoint2Y), new PdfPoint(endPointX, endPointY)));
            return this;
        }

        /// <summary>
        /// Appends the subpath with the Bezier line approximating a circum arc from the current point to a specified end point.
        /// </summary>
        /// <param name="radius">Specifies the radius of the circum arc count.</param>
        /// <param name="endPoint">Specifies the end point.</param>
        /// <param name="isSweepDirectionClockwise">Specifies a value indicating whether the direction of sweep when drawing arc is clockwise.</param>
        /// <param name="isLargeArc">Specifies a value indicating whether the larger arc of the two possible arcs should be drawn.</param>
        /// <param name="rotationAngle">Specifies the rotation angle of the ellipse defining the arc in degrees.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent ArcTo(PdfSize radius, PdfPoint endPoint, bool isSweepDirectionClockwise = false, bool isLargeArc = false, double rotationAngle = 0)
        {
            var currentSubpath = GetCurrentSubpath();

            // A zero radius in either direction degenerates to a straight line to the end point,
            // and no arc is approximated.
            if (radius.Width == 0 || radius.Height == 0)
                currentSubpath.Segments.Add(new PdfLineSegment(endPoint));
            else
            {
                // The arc starts at the end of the last segment, or at the subpath's start point
                // when there are no segments yet.
                var arc = PathFlattener.ApproximateArc(currentSubpath.Segments.Count == 0 ? currentSubpath.StartPoint : currentSubpath.Segments.Last().EndPoint, endPoint, radius, rotationAngle, isSweepDirectionClockwise, isLargeArc);

                // An empty approximation falls back to a straight line, so the end point is always
                // reached.
                if (arc.Length == 0)
                    currentSubpath.Segments.Add(new PdfLineSegment(endPoint));
                else
                {
                    // arc[0] is the start point, which is already in the subpath. The rest are
                    // triples of first control point, second control point and end point, so i
                    // takes the values 1, 4, 7 and so on, which relies on a length of 1 + 3k.
                    for (int i = 1; i < arc.Length; i += 3)
                        currentSubpath.Segments.Add(new PdfLineSegment(arc[i], arc[i + 1], arc[i + 2]));
                }
            }

            return this;
        }

        /// <summary>
        /// Appends the subpath with the Bezier line approximating a circum arc from the current point to a specified end point.
        /// </summary>
        /// <param name="radiusX">Specifies the x-coordinate of the radius of the circum arc count.</param>
        /// <param name="radiusY">Specifies the y-coordinate of the radius of the circum arc count.</param>
        /// <param name="endPointX">Specifies the x-coordinate of the end point.</param>
        /// <param name="endPointY">Specifies the y-coordinate of the end point.</param>
        /// <param name="isSweepDirectionClockwise">Specifies a value indicating whether the direction of sweep when drawing arc is clockwise.</param>
        /// <param name="isLargeArc">Specifies a value indicating whether the larger arc of the two possible arcs should be drawn.</param>
        /// <param name="rotationAngle">Specifies the rotation angle of the ellipse defining the arc in degrees.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent ArcTo(double radiusX, double radiusY, double endPointX, double endPointY, bool isSweepDirectionClockwise = false, bool isLargeArc = false, double rotationAngle = 0)
        {
            return ArcTo(new PdfSize(radiusX, radiusY), new PdfPoint(endPointX, endPointY), isSweepDirectionClockwise, isLargeArc, rotationAngle);
        }

        /// <summary>
        /// Appends a line from the current point to the start point of the current subpath and sets the IsClosed flag on the subpath.
        /// </summary>
        /// <returns>The same path instance.</returns>
        public PdfPathContent CloseSubpath()
        {
            var currentSubpath = GetCurrentSubpath();
            // Only the flag is set and no segment is added; the closing edge is implied by
            // IsClosed.
            currentSubpath.IsClosed = true;
            return this;
        }

        /// <summary>
        /// Appends a new closed rectangle subpath.
        /// </summary>
        /// <param name="startPoint">Specifies the start point (lower-left angle).</param>
        /// <param name="size">Specifies the size of the rectangle.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent AddRectangle(PdfPoint startPoint, PdfSize size)
        {
            // Three segments are enough because the fourth edge back to the start comes from
            // IsClosed. For example, start (0, 0) with size (2, 1) gives (2, 0), (2, 1), (0, 1).
            // Negative sizes are accepted and draw toward the opposite side.
            var subpath = new PdfSubpath() { StartPoint = startPoint, IsClosed = true };
            subpath.Segments.Add(new PdfLineSegment(new PdfPoint(startPoint.X + size.Width, startPoint.Y)));
            subpath.Segments.Add(new PdfLineSegment(new PdfPoint(startPoint.X + size.Width, startPoint.Y + size.Height)));
            subpath.Segments.Add(new PdfLineSegment(new PdfPoint(startPoint.X, startPoint.Y + size.Height)));
            Subpaths.Add(subpath);

            return this;
        }

        /// <summary>
        /// Appends a new closed rectangle subpath.
        /// </summary>
        /// <param name="startPointX">Specifies the x-coordinate of the start point (lower-left angle).</param>
        /// <param name="startPointY">Specifies the y-coordinate of the start point (lower-left angle).</param>
        /// <param name="width">Specifies the width of the rectangle.</param>
        /// <param name="height">Specifies the height of the rectangle.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent AddRectangle(double startPointX, double startPointY, double width, double height)
        {
            return AddRectangle(new PdfPoint(startPointX, startPointY), new PdfSize(width, height));
        }

        /// <summary>
        /// Appends a new closed ellipse subpath.
        /// </summary>
        /// <param name="center">Specifies the center of the ellipse.</param>
        /// <param name="radius">Specifies the radius of the ellipse.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent AddEllipse(PdfPoint center, PdfSize radius)
        {
            // Starts at angle 0, the rightmost point (center.X + radius.Width, center.Y), to match
            // the 0 to 360 range passed to GetEllipse.
            var subpath = new PdfSubpath() { StartPoint = new PdfPoint(center.X + radius.Width, center.Y), IsClosed = true };

            // GetEllipse works about the origin, and this translation moves its points onto the
            // center.
            PdfMatrix transform = new PdfMatrix(1, 0, 0, 1, center.X, center.Y);
            PdfPoint[] arc = PathFlattener.GetEllipse(radius.Width, radius.Height, 0, 360).Select(p => transform.Transform(p)).ToArray();
            // Uses the same layout as in ArcTo: index 0 is the start point, followed by control,
            // control and end triples.
            for (int i = 1; i < arc.Length; i += 3)
                subpath.Segments.Add(new PdfLineSegment(arc[i], arc[i + 1], arc[i + 2]));

            Subpaths.Add(subpath);

            return this;
        }

        /// <summary>
        /// Appends a new closed ellipse subpath.
        /// </summary>
        /// <param name="centerX">Specifies the x-coordinate of the center of the ellipse.</param>
        /// <param name="centerY">Specifies the y-coordinate of the center of the ellipse.</param>
        /// <param name="radiusX">Specifies the radius of the ellipse.</param>
        /// <param name="radiusY">Specifies the radius of the ellipse.</param>
        /// <returns>The same path instance.</returns>
        public PdfPathContent AddEllipse(double centerX, double centerY, double radiusX, double radiusY)
        {
            return AddEllipse(new PdfPoint(centerX, centerY), new PdfSize(radiusX, radiusY));
        }

        internal override PdfContentElement CloneElement(PdfDocument document)
        {
            // Builds a new element for the target document. Transform is a struct and is copied by
            // value, and each subpath is added as a clone rather than shared.
            PdfPathContent path = new PdfPathContent(document);
            path.Format = Format;
            path.Transform = Transform;

            foreach (var subpath in Subpaths)
            {
                path.Subpaths.Add(subpath.Clone());
            }

            return path;
        }

        internal override void Accept(IContentRenderer visitor, PdfMatrix matrix)
        {
            // The element's own Transform is applied to points first, then the incoming matrix.
            matrix = PdfMatrix.Multiply(Transform, matrix);
            visitor.Visit(this, matrix);
        }
    }
}
