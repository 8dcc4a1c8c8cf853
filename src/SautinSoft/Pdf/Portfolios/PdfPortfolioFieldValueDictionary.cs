using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Portfolios
{
    /// <summary>
    /// Represents the portfolio field values of a file or a folder, keyed by field key.
    /// </summary>
    /// <remarks>The values are stored in the CI dictionary of the file specification or folder. A value with a prefix is stored as a subitem dictionary with D and P entries.</remarks>
    public sealed class PdfPortfolioFieldValueDictionary : PdfCollection<KeyValuePair<PdfName, PdfPortfolioFieldValue>>
    {
        private static readonly PdfName collectionSubitem = PdfName.Create("CollectionSubitem");

        private readonly PdfDictionary owner;

        internal PdfPortfolioFieldValueDictionary(PdfDictionary owner)
        {
            this.owner = owner;
        }

        internal override PdfBasicCollection GetCollection() => DictionaryChain.GetEntryResolved(this.owner, PdfName.CI, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;

        private protected override int GetCount() => this.EnumerateItems().Count();

        private protected override bool IsReadOnlyCore() => false;

        /// <summary>
        /// Strings of the form "D:..." that parse as dates read as dates; other strings as text.
        /// </summary>
        private static bool TryRead(PdfBasicObject entry, out PdfPortfolioFieldValue value)
        {
            string prefix = null;
            var data = entry;
            if (entry is PdfDictionary subitem)
            {
                data = DictionaryChain.GetEntryResolved(subitem, PdfName.D, true, new[] { PdfBasicObjectType.String, PdfBasicObjectType.Number });
                prefix = (DictionaryChain.GetEntryResolved(subitem, PdfName.P, true, new[] { PdfBasicObjectType.String }) as PdfString)?.ToString();
            }

            switch (data)
            {
                case PdfNumber number:
                    value = new PdfPortfolioFieldValue(number.Value, prefix);
                    return true;
                case PdfString text:
                    var date = text.ToString().StartsWith("D:") ? text.ToDateTimeOffset() : null;
                    value = date.HasValue ? new PdfPortfolioFieldValue(date.Value, prefix) : new PdfPortfolioFieldValue(text.ToString(), prefix);
                    return true;
                default:
                    value = default;
                    return false;
            }
        }

        /// <summary>
        /// Gets or sets the value with the specified key. Getting a missing key gives the default
        /// value; setting the default value removes the key.
        /// </summary>
        /// <param name="key">The field key.</param>
        public PdfPortfolioFieldValue this[PdfName key]
        {
            get => this.TryGetValue(key, out var value) ? value : default;
            set
            {
                if (key == null)
                    throw new ArgumentNullException(nameof(key));
                if (value.Data == null)
                {
                    this.Remove(key);
                    return;
                }

                PdfBasicObject data;
                if (value.Data is double number)
                    data = PdfNumber.Create(number);
                else if (value.Data is DateTimeOffset date)
                    data = PdfString.Create("D:" + PdfString.Create(date).ToString());
                else
                    data = PdfString.Create((string)value.Data);

                if (value.Prefix != null)
                {
                    var subitem = PdfDictionary.Create();
                    subitem[PdfName.Type] = collectionSubitem;
                    subitem[PdfName.D] = data;
                    subitem[PdfName.P] = PdfString.Create(value.Prefix);
                    data = subitem;
                }

                var ci = this.GetCollection() as PdfDictionary;
                if (ci == null)
                {
                    ci = PdfDictionary.Create();
                    this.owner[PdfName.CI] = ci;
                }
                ci[key] = data;
                this.dcj++;
            }
        }

        /// <summary>
        /// Determines whether a value with the specified key exists.
        /// </summary>
        /// <param name="key">The field key.</param>
        /// <returns>true if the value exists; otherwise, false.</returns>
        public bool ContainsKey(PdfName key) => this.TryGetValue(key, out _);

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="key">The field key.</param>
        /// <param name="value">The value, or the default value when there is none.</param>
        /// <returns>true if the value exists; otherwise, false.</returns>
        public bool TryGetValue(PdfName key, out PdfPortfolioFieldValue value)
        {
            value = default;
            return key != null && this.GetCollection() is PdfDictionary ci && DictionaryChain.GetEntryResolved(ci, key, true, new[] { PdfBasicObjectType.String, PdfBasicObjectType.Number, PdfBasicObjectType.Dictionary }) is PdfBasicObject entry && TryRead(entry, out value);
        }

        /// <summary>
        /// Removes the value with the specified key.
        /// </summary>
        /// <param name="key">The field key.</param>
        /// <returns>true if the value was removed; otherwise, false.</returns>
        public bool Remove(PdfName key)
        {
            if (key != null && this.GetCollection() is PdfDictionary ci && ci.Remove(key))
            {
                this.dcj++;
                return true;
            }
            return false;
        }

        private protected override IEnumerable<KeyValuePair<PdfName, PdfPortfolioFieldValue>> EnumerateItems()
        {
            if (!(this.GetCollection() is PdfDictionary ci))
                return Array.Empty<KeyValuePair<PdfName, PdfPortfolioFieldValue>>();

            return ci.Keys.Where(key => !PdfName.Type.Equals(key)).ToList()
                .Where(key => this.ContainsKey(key))
                .Select(key => new KeyValuePair<PdfName, PdfPortfolioFieldValue>(key, this[key]));
        }

        /// <summary>
        /// The dictionary has no order, so the pair is stored by its key and the index is not kept.
        /// </summary>
        private protected override void InsertItem(int index, KeyValuePair<PdfName, PdfPortfolioFieldValue> value)
        {
            if (value.Key == null)
                throw new ArgumentNullException(nameof(value));
            if (this.ContainsKey(value.Key))
                throw new ArgumentException(null, nameof(value));

            this[value.Key] = value.Value;
        }

        private protected override void RemoveItemAt(int index)
        {
            var pair = this.EnumerateItems().ElementAtOrDefault(index);
            if (index < 0 || pair.Key == null)
                throw new ArgumentOutOfRangeException(nameof(index));

            this.Remove(pair.Key);
        }

        private protected override void ClearItems() => this.owner.Remove(PdfName.CI);
    }
}
