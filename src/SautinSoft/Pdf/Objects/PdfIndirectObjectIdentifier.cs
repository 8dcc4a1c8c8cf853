using System;

namespace SautinSoft.Pdf.Objects
{
    /// <summary>
    /// Represents the Identifier of instance of the <see cref="PdfIndirectObject"/> class.
    /// </summary>
    public struct PdfIndirectObjectIdentifier : IEquatable<PdfIndirectObjectIdentifier>
    {
        /// <summary>
        /// Gets undefined <see cref="PdfIndirectObjectIdentifier"/> instance.
        /// </summary>
        public static readonly PdfIndirectObjectIdentifier Undefined
            = new PdfIndirectObjectIdentifier(0, 0);

        private readonly int _generationNumber;
        private readonly int _objectNumber;

        /// <summary>
        /// Both numbers are clamped, so an out-of-range input never throws. (-5, 70000) becomes (0,
        /// 65535).
        /// </summary>
        internal PdfIndirectObjectIdentifier(int objectNumber, int generationNumber)
        {
            // Any non-positive object number becomes 0, so (-3, 0) equals Undefined.
            _objectNumber = Math.Max(0, objectNumber);
            _generationNumber = Math.Max(0,Math.Min(generationNumber, 65535));
        }

        /// <summary>
        /// Gets the generation number of the <see cref="PdfIndirectObject"/> instance.
        /// </summary>
        /// <value>The generation number.</value>
        public int GenerationNumber => _generationNumber;
        /// <summary>
        /// Gets the object number of the <see cref="PdfIndirectObject"/> instance.
        /// </summary>
        /// <value>The object number.</value>
        public int ObjectNumber => _objectNumber;

        /// <inheritdoc/>
        public bool Equals(PdfIndirectObjectIdentifier other)
        {
            // Equality compares both numbers. GetHashCode combines the same two numbers, so equal
            // identifiers always hash alike.
            return this == other;
        }
        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Null and values of other types are never equal.
            if (!(obj is PdfIndirectObjectIdentifier))
                return false;
            return Equals((PdfIndirectObjectIdentifier) obj);
        }

        internal static int CombineHash(int first, int second)
        {
            // Default CombineHashCodes implementation.
            return IntArrayHasher.Combine(new[] { first, second });
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return CombineHash(ObjectNumber.GetHashCode(),
                GenerationNumber.GetHashCode());
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"PdfIndirectObjectIdentifier({ObjectNumber},{GenerationNumber})";
        }

        /// <inheritdoc/>
        public static bool operator ==(
            PdfIndirectObjectIdentifier first,
            PdfIndirectObjectIdentifier second)
        {
            return first.GenerationNumber == second.GenerationNumber &&
                   first.ObjectNumber == second.ObjectNumber;
        }
        /// <inheritdoc/>
        public static bool operator !=(
            PdfIndirectObjectIdentifier first,
            PdfIndirectObjectIdentifier second)
        {
            return !(first == second);
        }
    }
}
