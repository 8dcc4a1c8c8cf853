using System;

using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Portfolios
{
    /// <summary>
    /// Provides information about a portfolio sorting.
    /// </summary>
    /// <remarks>Sorting criteria when displaying a file portfolio.</remarks>
    public readonly struct PdfPortfolioSortLevel : IEquatable<PdfPortfolioSortLevel>
    {
        private readonly bool _ascending;

        private readonly PdfName _fieldKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPortfolioSortLevel"/> struct with the specified arguments.
        /// </summary>
        /// <param name="fieldKey">The name of the portfolio field to sort by.</param>
        /// <param name="ascending">Specifies the direction of sorting by the field.</param>
        public PdfPortfolioSortLevel(PdfName fieldKey, bool ascending = true)
        {
            // Ascending is the default direction. The field key is stored as given and is not
            // checked.
            _fieldKey = fieldKey;
            _ascending = ascending;
        }

        /// <summary>
        /// Gets a direction of sorting by the field.
        /// </summary>
        /// <returns>True if the field sort order is ascending; otherwise, false.</returns>
        public bool Ascending => _ascending;

        /// <summary>
        /// Gets the name of the portfolio field to sort by.
        /// </summary>
        /// <returns>The name of the portfolio field to sort by.</returns>
        public PdfName FieldKey => _fieldKey;

        /// <summary>
        /// Determines whether the specified <see cref="PdfPortfolioSortLevel"/> object is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="PdfPortfolioSortLevel"/> to compare with this instance.</param>
        /// <returns>True if the specified <see cref="PdfPortfolioSortLevel"/> is equal to this instance; otherwise, false.</returns>
        public bool Equals(PdfPortfolioSortLevel other)
        {
            // Both the field key and the direction must match, so two levels on the same field
            // with opposite directions are not equal.
            return FieldKey.Equals(other.FieldKey) && Ascending == other.Ascending;
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns>True if the specified object is equal to this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Null or any other type returns false, and a boxed sort level compares by value.
            if (obj is PdfPortfolioSortLevel)
            {
                var other = (PdfPortfolioSortLevel)obj;

                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes the same two members that Equals compares, so equal levels always produce
            // equal hash codes.
            return HashCombiner.Combine(new[] { FieldKey.GetHashCode(), Ascending.GetHashCode() });
        }

        /// <summary>
        /// Returns a string that represents the portfolio sorting.
        /// </summary>
        /// <returns>A string that represents the portfolio sorting.</returns>
        public override string ToString()
        {
            // Produces the field key text followed by " - ascending" or " - descending".
            return FieldKey.ToText() + " - " + (Ascending ? "ascending" : "descending");
        }

        /// <summary>
        /// Indicates whether two <see cref="PdfPortfolioSortLevel"/> are equal.
        /// </summary>
        /// <param name="first">The first <see cref="PdfPortfolioSortLevel"/> to compare.</param>
        /// <param name="second">The second <see cref="PdfPortfolioSortLevel"/> to compare.</param>
        /// <returns>True if <see cref="PdfPortfolioSortLevel"/> are equal; otherwise, false.</returns>
        public static bool operator ==(PdfPortfolioSortLevel first, PdfPortfolioSortLevel second)
        {
            // Both operators delegate to Equals, so they can never disagree with it.
            return first.Equals(second);
        }

        /// <summary>
        /// Indicates whether two <see cref="PdfPortfolioSortLevel"/> are different.
        /// </summary>
        /// <param name="first">The first <see cref="PdfPortfolioSortLevel"/> to compare.</param>
        /// <param name="second">The second <see cref="PdfPortfolioSortLevel"/> to compare.</param>
        /// <returns>True if <see cref="PdfPortfolioSortLevel"/> are different; otherwise, false.</returns>
        public static bool operator !=(PdfPortfolioSortLevel first, PdfPortfolioSortLevel second)
        {
            return !first.Equals(second);
        }
    }
}
