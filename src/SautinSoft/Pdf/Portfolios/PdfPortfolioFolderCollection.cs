using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Portfolios
{
    /// <summary>
    /// Represents the subfolders of a portfolio folder.
    /// </summary>
    /// <remarks>The subfolders are chained through the folder's Child entry and each subfolder's Next entry.</remarks>
    public sealed class PdfPortfolioFolderCollection : PdfCollection<PdfPortfolioFolder>
    {
        private readonly Func<bool, PdfPortfolioFolder> getFolder;

        /// <summary>
        /// The accessor is called with false to read and with true when a change needs the folder
        /// to exist.
        /// </summary>
        internal PdfPortfolioFolderCollection(Func<bool, PdfPortfolioFolder> getFolder)
        {
            this.getFolder = getFolder;
        }

        internal override PdfBasicCollection GetCollection() => this.getFolder(false)?.GetDictionary();

        private protected override int GetCount() => this.EnumerateDictionaries().Count();

        private protected override bool IsReadOnlyCore() => false;

        private IEnumerable<PdfDictionary> EnumerateDictionaries()
        {
            var parent = this.GetCollection() as PdfDictionary;
            if (parent == null)
                yield break;

            var child = DictionaryChain.GetEntryResolved(parent, PdfName.Child, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
            var version = this.dcj;
            while (child != null)
            {
                // A change made while enumerating ends the enumeration with an exception.
                if (version != this.dcj)
                    throw new InvalidOperationException();

                yield return child;
                child = DictionaryChain.GetEntryResolved(child, PdfName.Next, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
            }
        }

        /// <summary>
        /// Adds a new empty subfolder with the specified name at the end of the collection.
        /// </summary>
        /// <param name="name">The name of the new folder.</param>
        /// <returns>The new folder.</returns>
        public PdfPortfolioFolder Add(string name)
        {
            var folder = PdfPortfolioFolder.CreateEmpty();
            folder.Name = name;
            this.Add(folder);
            return folder;
        }

        private protected override IEnumerable<PdfPortfolioFolder> EnumerateItems() => this.EnumerateDictionaries().Select(PdfPortfolioFolder.FromDictionary);

        /// <summary>
        /// Links a folder that has no parent at the given position. A folder without an ID gets a
        /// free number from the portfolio.
        /// </summary>
        private protected override void InsertItem(int index, PdfPortfolioFolder value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var items = this.EnumerateDictionaries().ToList();
            if (index < 0 || index > items.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            var item = value.GetDictionary();
            if (item.ContainsKey(PdfName.Parent) || items.Any(d => ReferenceEquals(d, item)))
                throw new ArgumentException(null, nameof(value));

            var folder = this.getFolder(true);
            var parent = folder.GetDictionary();
            if (!value.GetId().HasValue)
            {
                var portfolio = folder.GetOwnerPortfolio();
                value.SetId(portfolio != null ? portfolio.TakeFreeNumber() : items.Select(d => PdfPortfolioFolder.FromDictionary(d).GetId() ?? 0).DefaultIfEmpty(folder.GetId() ?? 0).Max() + 1);
            }

            item[PdfName.Parent] = parent.MakeIndirect(true);
            if (index < items.Count)
                item[PdfName.Next] = items[index].MakeIndirect(true);
            else
                item.Remove(PdfName.Next);

            if (index == 0)
                parent[PdfName.Child] = item.MakeIndirect(true);
            else
                items[index - 1][PdfName.Next] = item.MakeIndirect(true);
        }

        /// <summary>
        /// Unlinks the folder; its ID goes back to the portfolio's free numbers.
        /// </summary>
        private protected override void RemoveItemAt(int index)
        {
            var items = this.EnumerateDictionaries().ToList();
            if (index < 0 || index >= items.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            var parent = (PdfDictionary)this.GetCollection();
            var item = items[index];
            var next = index + 1 < items.Count ? items[index + 1] : null;
            if (index == 0)
            {
                if (next != null)
                    parent[PdfName.Child] = next.MakeIndirect(true);
                else
                    parent.Remove(PdfName.Child);
            }
            else
            {
                if (next != null)
                    items[index - 1][PdfName.Next] = next.MakeIndirect(true);
                else
                    items[index - 1].Remove(PdfName.Next);
            }

            var removed = PdfPortfolioFolder.FromDictionary(item);
            var portfolio = removed.GetOwnerPortfolio();
            var id = removed.GetId();
            item.Remove(PdfName.Next);
            item.Remove(PdfName.Parent);
            if (portfolio != null && id.HasValue)
                portfolio.ReleaseFreeNumber(id.Value);
        }
    }
}
