using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	public sealed partial class PdfFilterCollection
	{
		/// <summary>
		/// The stream dictionary whose /Filter and /DecodeParms entries hold the filters.
		/// </summary>
		private readonly PdfDictionary dictionary;

		/// <summary>
		/// Raised by every change made through this collection, so that enumerations in progress
		/// notice it.
		/// </summary>
		private int version;

		private PdfFilterCollection(PdfDictionary dictionary)
		{
			this.dictionary = dictionary;
		}

		internal static PdfFilterCollection Z(PdfDictionary dictionary) => new PdfFilterCollection(dictionary);

		/// <summary>
		/// Gets the number of filters.
		/// </summary>
		public int Count
		{
			get
			{
				PdfBasicObject filter = DictionaryChain.GetEntryResolved(this.dictionary, PdfName.Filter, true, new PdfBasicObjectType[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
				if (filter == null)
					return 0;
				return filter is PdfArray array ? array.Count : 1;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only (always false).
		/// </summary>
		public bool IsReadOnly => false;

		/// <summary>
		/// Gets or sets the filter at the specified index.
		/// </summary>
		public PdfFilter this[int index]
		{
			get
			{
				if (index < 0 || index >= this.Count)
					throw new ArgumentOutOfRangeException(nameof(index));
				return this.EnumerateFilters().ElementAt(index);
			}
			set
			{
				List<PdfFilter> filters = this.ReadAll();
				if (index < 0 || index >= filters.Count)
					throw new ArgumentOutOfRangeException(nameof(index));
				filters[index] = value ?? throw new ArgumentNullException(nameof(value));
				this.WriteAll(filters);
			}
		}

		/// <summary>
		/// Appends a new filter of the specified type (with default parameters).
		/// </summary>
		/// <param name="filterType">The type of the filter.</param>
		/// <returns>The added filter.</returns>
		public PdfFilter AddFilter(PdfFilterType filterType)
		{
			PdfFilter filter = PdfFilter.Create(filterType);
			this.Add(filter);
			return filter;
		}

		/// <summary>
		/// Appends a filter.
		/// </summary>
		public void Add(PdfFilter item) => this.Insert(this.Count, item);

		/// <summary>
		/// Inserts a filter at the specified index.
		/// </summary>
		public void Insert(int index, PdfFilter item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			List<PdfFilter> filters = this.ReadAll();
			if (index < 0 || index > filters.Count)
				throw new ArgumentOutOfRangeException(nameof(index));
			filters.Insert(index, item);
			this.WriteAll(filters);
		}

		/// <summary>
		/// Removes all filters (the /Filter and /DecodeParms entries).
		/// </summary>
		public void Clear() => this.WriteAll(new List<PdfFilter>());

		/// <summary>
		/// Returns the index of the first filter with the same name as item, or -1.
		/// </summary>
		public int IndexOf(PdfFilter item)
		{
			if (item == null)
				return -1;
			int index = 0;
			foreach (PdfFilter filter in this.EnumerateFilters())
			{
				if (ReferenceEquals(filter, item) || filter.GetFilterName().Equals(item.GetFilterName()))
					return index;
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Tells whether a filter with the same name as item is in the collection.
		/// </summary>
		public bool Contains(PdfFilter item) => this.IndexOf(item) >= 0;

		/// <summary>
		/// Removes the first filter with the same name as item.
		/// </summary>
		public bool Remove(PdfFilter item)
		{
			int index = this.IndexOf(item);
			if (index < 0)
				return false;
			this.RemoveAt(index);
			return true;
		}

		/// <summary>
		/// Removes the filter at the specified index.
		/// </summary>
		public void RemoveAt(int index)
		{
			List<PdfFilter> filters = this.ReadAll();
			if (index < 0 || index >= filters.Count)
				throw new ArgumentOutOfRangeException(nameof(index));
			filters.RemoveAt(index);
			this.WriteAll(filters);
		}

		/// <summary>
		/// Copies the filters to an array.
		/// </summary>
		public void CopyTo(PdfFilter[] array, int arrayIndex) => this.ReadAll().CopyTo(array, arrayIndex);

		/// <summary>
		/// Returns an enumerator over the filters, in the order they decode the data.
		/// </summary>
		public IEnumerator<PdfFilter> GetEnumerator() => this.EnumerateFilters().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

		private List<PdfFilter> ReadAll() => new List<PdfFilter>(this.EnumerateFilters());

		/// <summary>
		/// Writes /Filter as one name for a single filter and as an array for several, and
		/// /DecodeParms likewise when any filter has parameters (null stands for none); with no
		/// filters both entries are removed.
		/// </summary>
		private void WriteAll(List<PdfFilter> filters)
		{
			this.version++;
			if (filters.Count == 0)
			{
				this.dictionary.Remove(PdfName.Filter);
				this.dictionary.Remove(PdfName.DecodeParms);
				return;
			}
			bool hasParms = filters.Any(filter => filter.GetDecodeParms() != null);
			if (filters.Count == 1)
			{
				this.dictionary[PdfName.Filter] = filters[0].GetFilterName();
				if (hasParms)
					this.dictionary[PdfName.DecodeParms] = Detached(filters[0].GetDecodeParms());
				else
					this.dictionary.Remove(PdfName.DecodeParms);
				return;
			}
			PdfArray names = PdfArray.Create(filters.Count);
			PdfArray parms = PdfArray.Create(filters.Count);
			foreach (PdfFilter filter in filters)
			{
				names.Add(filter.GetFilterName());
				PdfDictionary filterParms = filter.GetDecodeParms();
				parms.Add(filterParms != null ? Detached(filterParms) : PdfBasicObject.Null);
			}
			this.dictionary[PdfName.Filter] = names;
			if (hasParms)
				this.dictionary[PdfName.DecodeParms] = parms;
			else
				this.dictionary.Remove(PdfName.DecodeParms);
		}

		/// <summary>
		/// A parameters dictionary that already sits in the stream dictionary is copied, so that it
		/// may be placed again.
		/// </summary>
		private static PdfDictionary Detached(PdfDictionary parms) => parms.GetParent() != null ? (PdfDictionary)parms.Clone(true) : parms;
	}
}
