using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Portfolios
{
    /// <summary>
    /// Represents the files of a portfolio folder.
    /// </summary>
    /// <remarks>The files are the document's embedded files whose key starts with the folder ID in angle brackets, for example "&lt;3&gt;report.pdf". The files of the root folder have keys without such a prefix.</remarks>
    public sealed class PdfPortfolioFileCollection : PdfCollection<PdfFileSpecification>
    {
        private readonly Func<bool, PdfPortfolioFolder> getFolder;

        /// <summary>
        /// The accessor is called with false to read and with true when a change needs the folder
        /// to exist.
        /// </summary>
        internal PdfPortfolioFileCollection(Func<bool, PdfPortfolioFolder> getFolder)
        {
            this.getFolder = getFolder;
        }

        internal override PdfBasicCollection GetCollection() => this.getFolder(false)?.GetDictionary();

        private protected override int GetCount() => this.EnumerateEntries().Count();

        private protected override bool IsReadOnlyCore() => false;

        /// <summary>
        /// Returns the folder ID that a key names, or null when the key has no "&lt;n&gt;" prefix.
        /// </summary>
        private static int? GetKeyFolderId(PdfString key)
        {
            var text = key.ToString();
            int end = text.IndexOf('>');
            if (text.StartsWith("<") && end > 1 && int.TryParse(text.Substring(1, end - 1), out int id))
                return id;
            return null;
        }

        private IEnumerable<KeyValuePair<PdfString, PdfFileSpecification>> EnumerateEntries()
        {
            var folder = this.getFolder(false);
            var document = folder?.GetDictionary().GetDocument();
            if (document == null)
                return Array.Empty<KeyValuePair<PdfString, PdfFileSpecification>>();

            // The root folder holds the files whose keys carry no folder prefix.
            int? id = folder.IsPortfolioRoot() ? null : folder.GetId();
            if (!id.HasValue && !folder.IsPortfolioRoot())
                return Array.Empty<KeyValuePair<PdfString, PdfFileSpecification>>();

            return document.EmbeddedFiles.Where(pair => GetKeyFolderId(pair.Key) == id);
        }

        /// <summary>
        /// Embeds the file at the specified path and adds it to the folder.
        /// </summary>
        /// <param name="filePath">The path of the file to embed.</param>
        /// <returns>The file specification of the embedded file.</returns>
        public PdfFileSpecification Add(string filePath)
        {
            var file = PdfFileSpecification.CreateFromFile(filePath);
            this.Add(file);
            return file;
        }

        private protected override IEnumerable<PdfFileSpecification> EnumerateItems() => this.EnumerateEntries().Select(pair => pair.Value);

        /// <summary>
        /// Adds the file to the document's embedded files under a key made of the folder prefix
        /// and the file name. The embedded files are kept in key order, so the index is not kept.
        /// </summary>
        private protected override void InsertItem(int index, PdfFileSpecification value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            if (index < 0 || index > this.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            var folder = this.getFolder(true);
            var document = folder.GetDictionary().GetDocument();
            if (document == null)
                throw new InvalidOperationException();

            var prefix = folder.IsPortfolioRoot() ? string.Empty : "<" + folder.GetId() + ">";
            var name = prefix + value.Name;
            var key = PdfString.Create(name, PdfEncoding.UTF16BE, PdfStringForm.Literal);
            // A name that is taken gets a number appended: "a.pdf", then "a.pdf1", "a.pdf2".
            for (int n = 1; document.EmbeddedFiles.ContainsKey(key); n++)
                key = PdfString.Create(name + n, PdfEncoding.UTF16BE, PdfStringForm.Literal);

            document.EmbeddedFiles.Add(key, value);
        }

        /// <summary>
        /// Removes the file from the document's embedded files.
        /// </summary>
        private protected override void RemoveItemAt(int index)
        {
            var entry = this.EnumerateEntries().ElementAtOrDefault(index);
            if (index < 0 || entry.Key == null)
                throw new ArgumentOutOfRangeException(nameof(index));

            this.getFolder(false).GetDictionary().GetDocument().EmbeddedFiles.Remove(entry.Key);
        }
    }
}
