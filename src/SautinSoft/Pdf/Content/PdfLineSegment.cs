using SautinSoft.Pdf.Content.Resources;
using System;

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents a segment of a subpath.
    /// </summary>
    public struct PdfLineSegment : IEquatable<PdfLineSegment>
    {
        private readonly PdfPoint endPoint;
        private readonly PdfPoint controlPoint1;
        private readonly PdfPoint controlPoint2;
        /// <summary>
        /// True only for segments built with control points. IsCurve returns this flag and
        /// IsStraight returns its negation, so default(PdfLineSegment) is a straight segment to
        /// (0,0).
        /// </summary>
        private readonly bool isStraight;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfLineSegment"/> structure.
        /// </summary>
        /// <param name="endPoint">Specifies the end-point of the line segment.</param>
        public PdfLineSegment(PdfPoint endPoint)
        {
            this.endPoint = endPoint;

            // Straight segments always keep both control points at default. Equals and GetHashCode
            // include the control points, so two straight segments with the same end point compare
            // equal.
            this.controlPoint1 = default;
            this.controlPoint2 = default;

            this.isStraight = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfLineSegment"/> structure.
        /// </summary>
        /// <param name="controlPoint1">Specifies the first control point of the line segment.</param>
        /// <param name="controlPoint2">Specifies the second control point of the line segment.</param>
        /// <param name="endPoint">Specifies the end-point of the line segment.</param>
        public PdfLineSegment(PdfPoint controlPoint1, PdfPoint controlPoint2, PdfPoint endPoint)
        {
            this.endPoint = endPoint;

            this.controlPoint1 = controlPoint1;
            this.controlPoint2 = controlPoint2;

            this.isStraight = true;
        }

        /// <summary>
        /// Gets the end-point of the line segment.
        /// </summary>
        public readonly PdfPoint EndPoint
        {
            get
            {
                return endPoint;
            }
        }

        /// <summary>
        /// Gets the first control point of the Bezier line segment.
        /// </summary>
        public readonly PdfPoint ControlPoint1
        {
            get
            {
                return controlPoint1;
            }
        }

        /// <summary>
        /// Gets the second control point of the Bezier line segment.
        /// </summary>
        public readonly PdfPoint ControlPoint2
        {
            get
            {
                return controlPoint2;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the line segment is straight line.
        /// </summary>
        public readonly bool IsStraight
        {
            get
            {
                return !IsCurve;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the line segment is Bezier line.
        /// </summary>
        public readonly bool IsCurve
        {
            get
            {
                return isStraight;
            }
        }

        /// <summary>
        /// A curve prints in content-stream order: both control points, then the end point, then
        /// "c". A straight segment prints only its end point.
        /// </summary>
        public override string ToString()
        {
            if (IsCurve)
                return $"{controlPoint1} {controlPoint2} {endPoint} c";
            else
                return EndPoint.ToString();
        }


        #region IEquatable<PdfLineSegment> Members

        /// <inheritdoc/>
        public bool Equals(PdfLineSegment other)
        {
            // Uses exact double comparison, so points that differ only by rounding make segments
            // unequal. The kind of segment is compared too.
            return (EndPoint == other.EndPoint) && (ControlPoint1 == other.ControlPoint1) && (ControlPoint2 == other.ControlPoint2) && (IsStraight == other.IsStraight);
        }

        #endregion

        #region Object Overrides

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is PdfLineSegment == false)
                return false;

            var other = (PdfLineSegment)obj;
            return Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return HashCombiner.Combine(
              EndPoint.GetHashCode(),
              ControlPoint1.GetHashCode(),
              ControlPoint2.GetHashCode(),
              IsStraight.GetHashCode()
            );
        }

        #endregion
    }
}
