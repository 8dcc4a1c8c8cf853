#region Using Directives

using System;
using System.Diagnostics;

using SautinSoft.Pdf.Content.Resources;
using SautinSoft.Pdf.Objects;

#endregion

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents a transformation matrix.
    /// </summary>
    public struct PdfMatrix : IEquatable<PdfMatrix>
    {
        /// <summary>
        /// FromArray fills these in PDF matrix order [a b c d e f]. Points are treated as row
        /// vectors, so x' = x·M11 + y·M21 + OffsetX and y' = x·M12 + y·M22 + OffsetY.
        /// </summary>
        private double m11;
        private double m12;
        private double m21;
        private double m22;
        private double offsetX;
        private double offsetY;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMatrix"/> structure.
        /// </summary>
        /// <param name="m11">Specifies the horizontal scaling operand.</param>
        /// <param name="m12">Specifies the vertical shear operand.</param>
        /// <param name="m21">Specifies the horizontal shear operand.</param>
        /// <param name="m22">Specifies the vertical scaling operand.</param>
        /// <param name="offsetX">Specifies the horizontal offset.</param>
        /// <param name="offsetY">Specifies the vertical offset.</param>
        public PdfMatrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            SetM11(m11);
            SetM12(m12);
            SetM21(m21);
            SetM22(m22);
            SetOffsetX(offsetX);
            SetOffsetY(offsetY);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMatrix"/> structure.
        /// </summary>
        public PdfMatrix()
        {
            // default(PdfMatrix) skips this constructor and is all zeros, not the identity. Only
            // new PdfMatrix() or Identity gives the identity.
            SetM11(1);
            SetM12(0);
            SetM21(0);
            SetM22(1);
            SetOffsetX(0);
            SetOffsetY(0);
        }

        #endregion

        /// <summary>
        /// Gets a value representing the identity matrix.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PdfMatrix Identity
        {
            get
            {
                return new PdfMatrix(1, 0, 0, 1, 0, 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current matrix is the identity matrix.
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                // Uses exact comparison, so a matrix that is the identity only up to rounding,
                // such as a rotation followed by its inverse, reports false.
                return Identity.Equals(this);
            }
        }

        /// <summary>
        /// Gets the horizontal scaling operand.
        /// </summary>
        public readonly double M11
        {
            get
            {
                return m11;
            }
        }

        private void SetM11(double value)
        {
            m11 = value;
        }

        /// <summary>
        /// Gets the vertical shear operand.
        /// </summary>
        public readonly double M12
        {
            get
            {
                return m12;
            }
        }
        private void SetM12(double value)
        {
            m12 = value;
        }

        /// <summary>
        /// Gets the horizontal shear operand.
        /// </summary>
        public readonly double M21
        {
            get
            {
                return m21;
            }
        }
        private void SetM21(double value)
        {
            m21 = value;
        }

        /// <summary>
        /// Gets the vertical scaling operand.
        /// </summary>
        public readonly double M22
        {
            get
            {
                return m22;
            }
        }
        private void SetM22(double value)
        {
            m22 = value;
        }

        /// <summary>
        /// Gets the horizontal offset.
        /// </summary>
        public readonly double OffsetX
        {
            get
            {
                return offsetX;
            }
        }
        private void SetOffsetX(double value)
        {
            offsetX = value;
        }

        /// <summary>
        /// Gets the vertical offset.
        /// </summary>
        public readonly double OffsetY
        {
            get
            {
                return offsetY;
            }
        }
        private void SetOffsetY(double value)
        {
            offsetY = value;
        }

        /// <summary>
        /// Applies a translate operation with the specified offsets.
        /// </summary>
        /// <param name="offsetX">Specifies the horizontal offset.</param>
        /// <param name="offsetY">Specifies the vertical offset.</param>
        public void Translate(double offsetX, double offsetY)
        {
            // Prepends the translation, so points are moved before the existing transform. This
            // struct is mutated in place, so calling it on a copy, such as a property getter
            // result, loses the change.
            PdfMatrix matrix = CreateTranslation(offsetX, offsetY) * this;
            this.SetM11(matrix.M11);
            this.SetM12(matrix.M12);
            this.SetM21(matrix.M21);
            this.SetM22(matrix.M22);
            this.SetOffsetX(matrix.OffsetX);
            this.SetOffsetY(matrix.OffsetY);
        }

        /// <summary>
        /// Applies a rotate operation with the specified parameters.
        /// </summary>
        /// <param name="angle">Specifies the angle of rotation in degrees. Clockwise rotation is assumed.</param>
        /// <param name="centerX">Specifies the X-coordinate of the rotation center.</param>
        /// <param name="centerY">Specifies the Y-coordinate of the rotation center.</param>
        public void Rotate(double angle, double centerX = 0, double centerY = 0)
        {
            // C# % keeps the sign, so -450 becomes -90. Reducing the angle before the radian
            // conversion keeps the arguments to the sine and cosine small.
            angle %= 360;
            angle *= (Math.PI / 180);

            var associatedSineValue = Math.Sin(angle);
            var associatedCosineValue = Math.Cos(angle);

            // These offsets keep the center fixed, since they equal c − c·R. For 90 degrees about
            // (1, 0) the offsets are about (1, −1), and (1, 0) maps back to itself.
            var offsetX = (centerX * (1 - associatedCosineValue) + centerY * associatedSineValue);
            var offsetY = (centerY * (1 - associatedCosineValue) - centerX * associatedSineValue);

            PdfMatrix rotationMatrix = new PdfMatrix(
                associatedCosineValue, associatedSineValue,
                - associatedSineValue, associatedCosineValue,
                offsetX, offsetY);

            // The rotation is applied to points before the existing transform.
            rotationMatrix = rotationMatrix * this;

            this.SetM11(rotationMatrix.M11);
            this.SetM12(rotationMatrix.M12);
            this.SetM21(rotationMatrix.M21);
            this.SetM22(rotationMatrix.M22);
            this.SetOffsetX(rotationMatrix.OffsetX);
            this.SetOffsetY(rotationMatrix.OffsetY);
        }

        /// <summary>
        /// Applies a scale operation with the specified parameters.
        /// </summary>
        /// <param name="scaleX">Specifies the horizontal scaling coefficient.</param>
        /// <param name="scaleY">Specifies the vertical scaling coefficient.</param>
        /// <param name="centerX">Specifies the X-coordinate of the scaling center.</param>
        /// <param name="centerY">Specifies the Y-coordinate of the scaling center.</param>
        public void Scale(double scaleX, double scaleY, double centerX = 0, double centerY = 0)
        {
            // Each step prepends, so on points the steps run in reverse: subtract the center,
            // scale, add the center back, then apply the existing transform. Swapping the two
            // Translate calls would scale about (−centerX, −centerY) instead.
            Translate(centerX, centerY);

            PdfMatrix scalingMatrix = new PdfMatrix(scaleX, 0, 0, scaleY, 0, 0);
            scalingMatrix = scalingMatrix * this;

            this.SetM11(scalingMatrix.M11);
            this.SetM12(scalingMatrix.M12);
            this.SetM21(scalingMatrix.M21);
            this.SetM22(scalingMatrix.M22);
            this.SetOffsetX(scalingMatrix.OffsetX);
            this.SetOffsetY(scalingMatrix.OffsetY);

            Translate(-centerX, -centerY);
        }

        /// <summary>
        /// Applies a skew operation with the specified parameters.
        /// </summary>
        /// <param name="skewX">Specifies the horizontal skew angle in degrees.</param>
        /// <param name="skewY">Specifies the vertical skew angle in degrees.</param>
        public void Skew(double skewX, double skewY)
        {
            // At ±90 or ±270 degrees the tangent becomes huge rather than failing, because π/2 is
            // not exact in double.
            skewX %= 360;
            skewY %= 360;

            // The angles are negated into the shear terms: skewY sets M12 and skewX sets M21. For
            // example, skewX = 45 gives M21 ≈ −1, so x' = x − y.
            PdfMatrix skewMatrix = new PdfMatrix(
                1,
                Math.Tan(-skewY * (Math.PI / 180)),
                Math.Tan(-skewX * (Math.PI / 180)),
                1,
                0, 0);
            skewMatrix = skewMatrix * this;

            this.SetM11(skewMatrix.M11);
            this.SetM12(skewMatrix.M12);
            this.SetM21(skewMatrix.M21);
            this.SetM22(skewMatrix.M22);
            this.SetOffsetX(skewMatrix.OffsetX);
            this.SetOffsetY(skewMatrix.OffsetY);
        }

        /// <summary>
        /// Multiplies the specified transformation matrices.
        /// </summary>
        /// <param name="additionalTransform">Additional transformation to be done after the existing transformations.</param>
        /// <param name="existingTransform">Existing transform.</param>
        /// <returns>Resulting transformation.</returns>
        public static PdfMatrix Multiply(PdfMatrix additionalTransform, PdfMatrix existingTransform)
        {
            // Computes the row-vector product A·E, so a point is transformed by the first operand
            // and then by the second. For example, Multiply(CreateTranslation(1, 0), scale 2) maps
            // (0, 0) to (2, 0).
            double newM11 = additionalTransform.M11 * existingTransform.M11 + additionalTransform.M12 * existingTransform.M21;
            double newM12 = additionalTransform.M11 * existingTransform.M12 + additionalTransform.M12 * existingTransform.M22;
            double newM21 = additionalTransform.M21 * existingTransform.M11 + additionalTransform.M22 * existingTransform.M21;
            double newM22 = additionalTransform.M21 * existingTransform.M12 + additionalTransform.M22 * existingTransform.M22;
            double newOffsetX = additionalTransform.OffsetX * existingTransform.M11 + additionalTransform.OffsetY * existingTransform.M21 + existingTransform.OffsetX;
            double newOffsetY = additionalTransform.OffsetX * existingTransform.M12 + additionalTransform.OffsetY * existingTransform.M22 + existingTransform.OffsetY;
            return new PdfMatrix(newM11, newM12, newM21, newM22, newOffsetX, newOffsetY);
        }

        /// <summary>
        /// Creates a translation transformation for the transformation matrix.
        /// </summary>
        /// <param name="offsetX">Specifies the horizontal offset.</param>
        /// <param name="offsetY">Specifies the vertical offset.</param>
        /// <returns>Resulting matrix.</returns>
        public static PdfMatrix CreateTranslation(double offsetX, double offsetY)
        {
            return new PdfMatrix(1, 0, 0, 1, offsetX, offsetY);
        }

        /// <summary>
        /// Transforms the specified point with the matrix.
        /// </summary>
        /// <param name="point">Specifies the point to transform.</param>
        /// <returns>Resulting transformed point.</returns>
        public PdfPoint Transform(PdfPoint point)
        {
            return new PdfPoint(
                point.X * M11 + point.Y * M21 + OffsetX,
                point.X * M12 + point.Y * M22 + OffsetY);
        }

        /// <summary>
        /// Transforms the specified quadrangle.
        /// </summary>
        /// <param name="quad">Specifies the point to transform.</param>
        /// <returns>Resulting transformed point.</returns>
        public PdfQuad Transform(PdfQuad quad)
        {
            // Each corner is transformed on its own, so after a rotation or skew the result is a
            // general quadrangle and not axis-aligned.
            return new PdfQuad(Transform(quad.Point0), Transform(quad.Point1), Transform(quad.Point2), Transform(quad.Point3));
        }

        private readonly double Determinant()
        {
            return M11 * M22 - M12 * M21;
        }

        /// <summary>
        /// Inverts the transformation matrix.
        /// </summary>
        /// <returns>A value indicating whether the operation is succeeded. A return value of <see langword="true"/> indicates that the transformation matrix can be inverted and the current instance is inverted. A return value of <see langword="false"/> indicates that the operation failed and does not affect the current instance.</returns>
        public bool Invert()
        {
            double det = Determinant();
            // Only an exact zero counts as singular; a nearly singular matrix inverts to very
            // large entries. On false nothing has been changed yet.
            if (det == 0)
                return false;

            // For example, (2, 0, 0, 2, 10, 0) has determinant 4 and inverts to (0.5, 0, 0, 0.5,
            // −5, 0), which maps (10, 0) back to (0, 0).
            double build = 1 / det;
            double identityM11 = M22 * build;
            double identityM12 = -M12 * build;
            double identityM21 = -M21 * build;
            double identityM22 = M11 * build;
            double identityOffsetX = (M21 * OffsetY - OffsetX * M22) * build;
            double identityOffsetY = (OffsetX * M12 - M11 * OffsetY) * build;

            SetM11(identityM11);
            SetM12(identityM12);
            SetOffsetX(identityOffsetX);
            SetM21(identityM21);
            SetM22(identityM22);
            SetOffsetY(identityOffsetY);

            return true;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // The F format rounds the four linear terms to the culture's default number of
            // decimals, while the offsets print unrounded.
            return $"m11={M11:F} m12={M12:F} m21={M21:F} m22={M22:F} offsetx={OffsetX} offsety={OffsetY}";
        }

        internal PdfMatrix MultiplyByInverse(PdfMatrix matrix)
        {
            // Inverts a copy and leaves this matrix unchanged. If this matrix is singular it falls
            // back to the identity, so the result is then just matrix. Otherwise the result
            // applies matrix and then the inverse of this.
            PdfMatrix oldMatrix = this;
            if (!oldMatrix.Invert())
                oldMatrix = Identity;

            return matrix * oldMatrix;
        }

        #region IEquatable<PdfMatrix> Members

        /// <inheritdoc/>
        public bool Equals(PdfMatrix other)
        {
            // Uses exact comparison. The constructor does not check for NaN, and a NaN component
            // makes a matrix unequal to itself.
            return (M11 == other.M11) && (M12 == other.M12) && (M21 == other.M21) && (M22 == other.M22)
                && (OffsetX == other.OffsetX) && (OffsetY == other.OffsetY);
        }

        #endregion

        #region Object Overrides

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is PdfMatrix == false)
                return false;

            var other = (PdfMatrix)obj;
            return Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return HashCombiner.Combine(
              M11.GetHashCode(),
              M12.GetHashCode(),
              M21.GetHashCode(),
              M22.GetHashCode(),
              OffsetX.GetHashCode(),
              OffsetY.GetHashCode()
            );
        }

        #endregion

        #region Operators
        /// <inheritdoc/>
        public static bool operator ==(PdfMatrix first, PdfMatrix second)
        {
            return first.Equals(second);
        }

        /// <inheritdoc/>
        public static bool operator !=(PdfMatrix first, PdfMatrix second)
        {
            return !first.Equals(second);
        }

        /// <summary>
        /// Multiplies the specified transformation matrices.
        /// </summary>
        /// <param name="additionalTransform">Additional transformation to be done after the existing transformations.</param>
        /// <param name="existingTransform">Existing transform.</param>
        /// <returns>Resulting transformation.</returns>
        public static PdfMatrix operator *(PdfMatrix additionalTransform, PdfMatrix existingTransform)
        {
            return Multiply(additionalTransform, existingTransform);
        }


        #endregion

        /// <summary>
        /// Needs six entries at indexes 0 to 5, in the order M11, M12, M21, M22, OffsetX, OffsetY,
        /// and each resolved item is cast to PdfNumber.
        /// </summary>
        internal static PdfMatrix FromArray(PdfArray array)
        {
            PdfMatrix matrix = new PdfMatrix(
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(array, 0, PdfBasicObjectType.Number)).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(array, 1, PdfBasicObjectType.Number)).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(array, 2, PdfBasicObjectType.Number)).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(array, 3, PdfBasicObjectType.Number)).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(array, 4, PdfBasicObjectType.Number)).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(array, 5, PdfBasicObjectType.Number)).Value);
            return matrix;
        }
    }
}
