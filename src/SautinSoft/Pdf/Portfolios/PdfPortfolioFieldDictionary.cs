using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Portfolios
{
    /// <summary>
    /// Represents the fields (columns) of a portfolio, keyed by field name.
    /// </summary>
    /// <remarks>The fields are stored in the portfolio's Schema dictionary.</remarks>
    public sealed class PdfPortfolioFieldDictionary : PdfCollection<KeyValuePair<PdfName, PdfPortfolioField>>
    {
        private readonly PdfPortfolio portfolio;

        internal PdfPortfolioFieldDictionary(PdfPortfolio portfolio)
        {
            this.portfolio = portfolio;
        }

        internal override PdfBasicCollection GetCollection() => DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Schema, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;

        private protected override int GetCount() => (this.GetCollection() as PdfDictionary)?.Count ?? 0;

        private protected override bool IsReadOnlyCore() => false;

        private PdfDictionary GetOrAddSchema()
        {
            if (this.GetCollection() is PdfDictionary schema)
                return schema;

            schema = PdfDictionary.Create();
            this.portfolio.GetDictionary()[PdfName.Schema] = schema;
            return schema;
        }

        /// <summary>
        /// Gets the field with the specified key, or null when there is none.
        /// </summary>
        /// <param name="key">The field key.</param>
        public PdfPortfolioField this[PdfName key] => this.TryGetValue(key, out var field) ? field : null;

        /// <summary>
        /// Determines whether the portfolio has a field with the specified key.
        /// </summary>
        /// <param name="key">The field key.</param>
        /// <returns>true if the field exists; otherwise, false.</returns>
        public bool ContainsKey(PdfName key) => this.TryGetValue(key, out _);

        /// <summary>
        /// Gets the field with the specified key.
        /// </summary>
        /// <param name="key">The field key.</param>
        /// <param name="value">The field, or null when there is none.</param>
        /// <returns>true if the field exists; otherwise, false.</returns>
        public bool TryGetValue(PdfName key, out PdfPortfolioField value)
        {
            value = null;
            if (key != null && this.GetCollection() is PdfDictionary schema && DictionaryChain.GetEntryResolved(schema, key, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary field)
                value = PdfPortfolioField.FromDictionary(field);
            return value != null;
        }

        /// <summary>
        /// Adds a new field of the specified data type and name. The key is made from the name
        /// without spaces; when it is taken, 1, 2, … is appended.
        /// </summary>
        /// <param name="dataType">The data type of the field.</param>
        /// <param name="name">The name of the field.</param>
        /// <returns>The key and the new field.</returns>
        public KeyValuePair<PdfName, PdfPortfolioField> Add(PdfPortfolioFieldDataType dataType, string name)
        {
            var field = PdfPortfolioField.Create(dataType, name);
            var schema = this.GetOrAddSchema();
            var text = name.Replace(" ", string.Empty);
            var key = PdfName.Create(text);
            for (int n = 1; schema.ContainsKey(key); n++)
                key = PdfName.Create(text + n);

            schema[key] = field.GetDictionary();
            this.dcj++;
            return new KeyValuePair<PdfName, PdfPortfolioField>(key, field);
        }

        /// <summary>
        /// Removes the field with the specified key.
        /// </summary>
        /// <param name="key">The field key.</param>
        /// <returns>true if the field was removed; otherwise, false.</returns>
        public bool Remove(PdfName key)
        {
            if (key != null && this.GetCollection() is PdfDictionary schema && schema.Remove(key))
            {
                this.dcj++;
                return true;
            }
            return false;
        }

        private protected override IEnumerable<KeyValuePair<PdfName, PdfPortfolioField>> EnumerateItems()
        {
            if (!(this.GetCollection() is PdfDictionary schema))
                return Array.Empty<KeyValuePair<PdfName, PdfPortfolioField>>();

            return schema.Keys.ToList()
                .Select(key => new KeyValuePair<PdfName, PdfPortfolioField>(key, this[key]))
                .Where(pair => pair.Value != null);
        }

        /// <summary>
        /// The schema has no order, so the pair is stored by its key and the index is not kept.
        /// </summary>
        private protected override void InsertItem(int index, KeyValuePair<PdfName, PdfPortfolioField> value)
        {
            if (value.Key == null || value.Value == null)
                throw new ArgumentNullException(nameof(value));
            var schema = this.GetOrAddSchema();
            if (schema.ContainsKey(value.Key))
                throw new ArgumentException(null, nameof(value));

            schema[value.Key] = value.Value.GetDictionary();
        }

        private protected override void RemoveItemAt(int index)
        {
            var pair = this.EnumerateItems().ElementAtOrDefault(index);
            if (index < 0 || pair.Key == null)
                throw new ArgumentOutOfRangeException(nameof(index));

            ((PdfDictionary)this.GetCollection()).Remove(pair.Key);
        }

        private protected override void ClearItems() => this.portfolio.GetDictionary().Remove(PdfName.Schema);
    }
}
