using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Content.Resources;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents a stroke dash pattern.
    /// </summary>
    public struct PdfLineDashPattern : IEquatable<PdfLineDashPattern>
    {
        /// <summary>
        /// Left at its default value, with no array and phase 0, so it equals
        /// PdfLineDashPatterns.Solid and its Array is empty.
        /// </summary>
        internal static readonly PdfLineDashPattern EmptyPattern;

        /// <summary>
        /// Null whenever the pattern has no elements. Array maps null to an empty list, so callers
        /// never see null.
        /// </summary>
        private readonly double[] array;
        private readonly double phase;


        /// <summary>
        /// Initializes a new instance of the <see cref="PdfLineDashPattern"/> structure.
        /// </summary>
        /// <param name="phase">Specifies the phase within the dash pattern to start at the start point of a stroke line segment.
        /// Must be a non-negative number.</param>
        /// <param name="array">Specifies the dash pattern.
        /// If the elements of a dash pattern are[0, lengths..], only the gap is specified, and no dash is painted.
        /// If the elements of a dash pattern are[lengths...], both the dash and gap are painted.
        /// If the values in dash elements are numbers other than 1.0, the numbers explicitly specify the dash pattern.
        /// The area drawn in the nonzero dash is determined by the current stroke line width; that is, the stroke line width is drawn at half on either side of a segment used in calculating the path.
        /// The dash array specifies lengths in whole units of the current stroke line width; that is, the specified length is multiplied by the line width to derive the actual length in which drawing occurs.</param>
        public PdfLineDashPattern(double phase, params double[] array)
        {
            // Checks run in order: the phase must be finite, then non-negative, and a nonzero
            // phase with no array is rejected. As a result, an empty pattern always has phase 0.
            PdfNumber.ValidateFinite(phase);

            if (phase < 0)
                throw ExceptionFactory.InvalidPhaseValue(phase);

            if (array == null || array.Length == 0)
            {
                if (phase != 0)
                    throw ExceptionFactory.PhaseWithoutArray(phase);
            }

            if (array != null && array.Length != 0)
            {
                foreach (var item in array)
                    PdfNumber.ValidateFinite(item);

                // An array made only of zeros, such as [0 0], is rejected even though a single
                // zero element is allowed.
                if (array.All(e => e == 0))
                    throw ExceptionFactory.InvalidArrayContent(nameof(array));

                // Collects the indexes of negative elements, and the first one is reported in the
                // exception. For example, [4 -1 -2] reports index 1.
                var positiveIndexes = array.Select((e, i) => e < 0.0 ? i : -1).Where(i => i > -1);
                int firstPositiveIndex = -1;
                if (positiveIndexes.Count() > 0)
                {
                    firstPositiveIndex = positiveIndexes.First();
                }

                if (firstPositiveIndex > -1)
                    throw ExceptionFactory.InvalidArrayElement(nameof(array), firstPositiveIndex);

                // Cloned, so later changes to the caller's array do not alter this pattern.
                this.array = (double[])array.Clone();
            }
            else
                this.array = null;

            this.phase = phase;
        }

        /// <summary>
        /// Gets the dash array.
        /// </summary>
        public readonly IList<double> Array
        {
            get
            {
                return array ?? System.Array.Empty<double>();
            }
        }

        /// <summary>
        /// Gets the dash phase.
        /// </summary>
        public readonly double Phase
        {
            get
            {
                return phase;
            }
        }

        internal bool IsEmpty()
        {
            return Array.Count == 0;
        }

        internal bool Z()
        {
            return IsEmpty();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // For example, [4 4] with phase 0 prints "dash pattern: 4 4 0".
            if (!IsEmpty())
                return $"dash pattern: {string.Join(" ", Array.Select(p => p.ToString()))} {Phase}";
            else
                return "solid pattern";
        }

        #region IEquatable<PdfLineDashPattern> Members

        /// <inheritdoc/>
        public bool Equals(PdfLineDashPattern other)
        {
            return (Phase == other.Phase) && Array.SequenceEqual(other.Array);
        }

        #endregion

        #region Object Overrides

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is PdfLineDashPattern == false)
                return false;

            var other = (PdfLineDashPattern)obj;
            return Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Empty patterns hash to 0. This agrees with Equals because an empty pattern can only
            // have phase 0.
            if (!IsEmpty())
                return HashCombiner.Combine(
                    Phase.GetHashCode(),
                    HashCombiner.Combine(Array.Select(p => p.GetHashCode()))
                );
            else
                return 0;
        }

        #endregion

        /// <inheritdoc/>
        public static bool operator ==(PdfLineDashPattern first, PdfLineDashPattern second)
        {
            return first.Equals(second);
        }

        /// <inheritdoc/>
        public static bool operator !=(PdfLineDashPattern first, PdfLineDashPattern second)
        {
            return !first.Equals(second);
        }

        internal static PdfLineDashPattern FromPdfArray(PdfArray array)
        {
            // Expects the PDF form [dashArray phase], and a missing phase defaults to 0. When the
            // first item does not yield a PdfArray, arr is null and the pattern is empty, which
            // throws unless the phase is 0.
            var ph = ObjectEnumerations.GetItemOrDefault(array, 1, PdfNumber.Zero).Value;
            var arr = (ObjectEnumerations.GetResolvedItem(array, 0, true, PdfBasicObjectType.Array) as PdfArray)?.Cast<PdfNumber>().Select(p => p.Value).ToArray();
            var pattern = new PdfLineDashPattern(ph, arr);
            return pattern;
        }

        /// <summary>
        /// Takes only the dash array; the phase is passed separately. Elements that are not
        /// PdfNumber make Cast throw InvalidCastException.
        /// </summary>
        internal static PdfLineDashPattern FromPdfArray(PdfArray array, double phase)
        {
            var pattern = new PdfLineDashPattern(phase, array.Cast<PdfNumber>().Select(p => p.Value).ToArray());

            return pattern;
        }
    }
}
