#region Using Directives

using System;

using SautinSoft.Pdf.Content.Resources;
using SautinSoft.Pdf.Objects;

#endregion

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    ///  Represents the location of a point.
    /// </summary>
    public readonly struct PdfPoint : IEquatable<PdfPoint>
    {
        /// <summary>
        /// default(PdfPoint) bypasses the constructor and is (0, 0).
        /// </summary>
        private readonly double x;
        private readonly double y;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPoint"/> structure.
        /// </summary>
        /// <param name="x">Specifies the coordinate of the x axis.</param>
        /// <param name="y">Specifies the coordinate of the y axis.</param>
        public PdfPoint(double x, double y)
        {
            // NaN and infinities are rejected here, so every point built through this constructor
            // has finite coordinates.
            PdfNumber.ValidateFinite(x);
            PdfNumber.ValidateFinite(y);

            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Gets the coordinate cof the x axis.
        /// </summary>
        public double X
        {
            get
            {
                return x;
            }
        }

        /// <summary>
        /// Gets the coordinate of the y axis.
        /// </summary>
        public double Y
        {
            get
            {
                return y;
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"X={this.X} Y={this.Y}";
        }

        #region IEquatable<PdfPoint> Members

        /// <inheritdoc/>
        public bool Equals(PdfPoint other)
        {
            // Uses exact double comparison with no tolerance, so coordinates that differ only by
            // rounding are unequal.
            return (other.X == X) && (other.Y == Y);
        }

        #endregion

        #region Object Overrides

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is PdfPoint == false)
                return false;

            var other = (PdfPoint)obj;
            return Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return HashCombiner.Combine(X.GetHashCode(), Y.GetHashCode());
        }

        #endregion

        #region Operators

        /// <inheritdoc/>
        public static bool operator ==(PdfPoint first, PdfPoint second)
        {
            return first.Equals(second);
        }

        /// <inheritdoc/>
        public static bool operator !=(PdfPoint first, PdfPoint second)
        {
            return !first.Equals(second);
        }

        #endregion
    }
}
