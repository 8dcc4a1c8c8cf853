/*
 * Presents a portfolio's sort levels as an editable list that lives only in the PDF objects.
 * Nothing is cached, so each count, enumeration, insert and removal first rereads the levels from
 * the Sort dictionary. ReadLevels pairs each field-key name in S with the boolean at the same
 * position in A. WriteLevels stores a changed list back as two parallel arrays, or drops the Sort
 * entry when the list is empty, so inserts and removals rewrite the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Portfolios
{
    /// <summary>
    /// Represents the sort levels of a portfolio.
    /// </summary>
    /// <remarks>The levels are stored in the portfolio's Sort dictionary: S holds the field keys and A the ascending flags.</remarks>
    public sealed class PdfPortfolioSortLevelCollection : PdfCollection<PdfPortfolioSortLevel>
    {
        /// <summary>
        /// The owner whose dictionary holds the Sort entry; every read and write goes through it.
        /// </summary>
        private readonly PdfPortfolio portfolio;

        internal PdfPortfolioSortLevelCollection(PdfPortfolio portfolio)
        {
            this.portfolio = portfolio;
        }

        /// <summary>
        /// The as-cast turns any entry that is not a dictionary into null, which ReadLevels treats
        /// as no levels.
        /// </summary>
        internal override PdfBasicCollection GetCollection() => DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Sort, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;

        private protected override int GetCount() => this.ReadLevels().Count;

        private protected override bool IsReadOnlyCore() => false;

        /// <summary>
        /// S may be a single name or an array of names; A a single boolean or an array. A missing
        /// flag means ascending.
        /// </summary>
        private List<PdfPortfolioSortLevel> ReadLevels()
        {
            var levels = new List<PdfPortfolioSortLevel>();
            var sort = this.GetCollection() as PdfDictionary;
            if (sort == null)
                return levels;

            var keys = DictionaryChain.GetEntryResolved(sort, PdfName.S, true, new[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
            var flags = DictionaryChain.GetEntryResolved(sort, PdfName.A, true, new[] { PdfBasicObjectType.Boolean, PdfBasicObjectType.Array });
            // Entries of S that are not names are dropped, and a single name counts as one level.
            // Example: S [/Size /Name] with A [false] gives Size descending and Name ascending,
            // because the missing second flag defaults to true.
            var names = keys is PdfArray keyArray ? keyArray.OfType<PdfName>().ToList() : keys is PdfName key ? new List<PdfName> { key } : new List<PdfName>();
            var ascending = flags is PdfArray flagArray ? flagArray.OfType<PdfBoolean>().Select(b => b.Value).ToList() : flags is PdfBoolean flag ? new List<bool> { flag.Value } : new List<bool>();
            for (int i = 0; i < names.Count; i++)
                levels.Add(new PdfPortfolioSortLevel(names[i], i < ascending.Count ? ascending[i] : true));
            return levels;
        }

        /// <summary>
        /// Writes the levels back as arrays; no levels remove the Sort entry.
        /// </summary>
        private void WriteLevels(List<PdfPortfolioSortLevel> levels)
        {
            var dictionary = this.portfolio.GetDictionary();
            if (levels.Count == 0)
            {
                dictionary.Remove(PdfName.Sort);
                return;
            }

            var sort = this.GetCollection() as PdfDictionary;
            if (sort == null)
            {
                sort = PdfDictionary.Create();
                dictionary[PdfName.Sort] = sort;
            }
            // Both arrays are rewritten whole, so a single-name S or single-boolean A becomes a
            // one-element array after any edit.
            sort[PdfName.S] = PdfArray.Create(levels.Select(l => l.FieldKey));
            sort[PdfName.A] = PdfArray.Create(levels.Select(l => l.Ascending ? PdfBoolean.True : PdfBoolean.False));
        }

        private protected override IEnumerable<PdfPortfolioSortLevel> EnumerateItems() => this.ReadLevels();

        private protected override void InsertItem(int index, PdfPortfolioSortLevel value)
        {
            // A level without a field key is refused before anything is read or written.
            if (value.FieldKey == null)
                throw new ArgumentNullException(nameof(value));

            var levels = this.ReadLevels();
            levels.Insert(index, value);
            this.WriteLevels(levels);
        }

        private protected override void RemoveItemAt(int index)
        {
            var levels = this.ReadLevels();
            levels.RemoveAt(index);
            this.WriteLevels(levels);
        }

        /// <summary>
        /// Removes the whole Sort entry, the same end state WriteLevels reaches for an empty list.
        /// </summary>
        private protected override void ClearItems() => this.portfolio.GetDictionary().Remove(PdfName.Sort);
    }
}
