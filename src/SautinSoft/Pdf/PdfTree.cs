using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// Represents a name tree of the document: a collection of values sorted by their keys, stored
	/// under an entry of the document's /Names dictionary.
	/// </summary>
	/// <typeparam name="TKey">The type of keys.</typeparam>
	/// <typeparam name="TValue">The type of values.</typeparam>
	public abstract class PdfTree<TKey, TValue> : PdfObject, IEnumerable<KeyValuePair<TKey, TValue>>, IList
		where TKey : PdfBasicObject
	{
		private readonly PdfDocument document;

		private readonly PdfName treeName;

		/// <summary>Changes with every change of the tree, so that running enumerations can detect it.</summary>
		internal int dcj;

		private protected PdfTree(PdfDocument document, PdfName treeName)
		{
			this.document = document;
			this.treeName = treeName;
		}

		private protected int version => this.dcj;

		/// <summary>The (key, value) pairs in stored order.</summary>
		private protected abstract IEnumerable<KeyValuePair<TKey, TValue>> EnumerateEntries();

		/// <summary>Removes the pair with the key; false when there is none.</summary>
		private protected abstract bool RemoveKey(TKey key);

		/// <summary>Stores a new pair, keeping the keys sorted.</summary>
		private protected abstract void InsertEntry(TKey key, TValue value);

		/// <summary>The tree's root dictionary, or null when the document has none.</summary>
		internal override PdfBasicCollection GetCollection()
		{
			PdfDictionary names = DictionaryChain.GetEntryResolved(this.document.GetCatalog(), PdfName.Names, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
			if (names == null)
			{
				return null;
			}
			return DictionaryChain.GetEntryResolved(names, this.treeName, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
		}

		/// <summary>Creates an empty root dictionary (and the /Names dictionary when missing).</summary>
		internal override PdfBasicCollection GetBasicCollection()
		{
			PdfDictionary catalog = this.document.GetCatalog();
			PdfDictionary names = DictionaryChain.GetEntryResolved(catalog, PdfName.Names, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
			if (names == null)
			{
				names = PdfDictionary.Create();
				catalog[PdfName.Names] = names;
			}
			PdfDictionary root = PdfDictionary.Create();
			names[this.treeName] = root.MakeIndirect(true);
			return root;
		}

		/// <summary>Gets the number of entries in the tree.</summary>
		public int Count => this.EnumerateEntries().Count();

		/// <summary>Gets or sets the value with the specified key.</summary>
		/// <exception cref="KeyNotFoundException">The key is not in the tree (on get).</exception>
		public TValue this[TKey key]
		{
			get
			{
				TValue value;
				if (!this.TryGetValue(key, out value))
				{
					throw new KeyNotFoundException();
				}
				return value;
			}
			set
			{
				if (key == null)
				{
					throw new ArgumentNullException(nameof(key));
				}
				this.RemoveKey(key);
				this.InsertEntry(key, value);
				this.dcj++;
			}
		}

		/// <summary>Adds an entry with the specified key and value.</summary>
		/// <exception cref="ArgumentException">An entry with the same key already exists.</exception>
		public void Add(TKey key, TValue value)
		{
			if (key == null)
			{
				throw new ArgumentNullException(nameof(key));
			}
			if (this.ContainsKey(key))
			{
				throw new ArgumentException("An entry with the same key already exists.", nameof(key));
			}
			this.InsertEntry(key, value);
			this.dcj++;
		}

		/// <summary>Removes the entry with the specified key.</summary>
		/// <returns>True if the entry was removed; false if the key was not found.</returns>
		public bool Remove(TKey key)
		{
			if (key == null || this.GetCollection() == null || !this.RemoveKey(key))
			{
				return false;
			}
			this.dcj++;
			return true;
		}

		/// <summary>Removes all entries.</summary>
		public void Clear()
		{
			PdfDictionary names = DictionaryChain.GetEntryResolved(this.document.GetCatalog(), PdfName.Names, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
			if (names != null && names.Remove(this.treeName))
			{
				this.dcj++;
			}
		}

		/// <summary>Determines whether the tree contains the specified key.</summary>
		public bool ContainsKey(TKey key)
		{
			TValue value;
			return this.TryGetValue(key, out value);
		}

		/// <summary>Gets the value with the specified key.</summary>
		/// <returns>True if the key was found; otherwise, false.</returns>
		public bool TryGetValue(TKey key, out TValue value)
		{
			if (key != null)
			{
				foreach (KeyValuePair<TKey, TValue> entry in this.EnumerateEntries())
				{
					if (key.Equals(entry.Key))
					{
						value = entry.Value;
						return true;
					}
				}
			}
			value = default(TValue);
			return false;
		}

		/// <summary>Returns an enumerator that iterates through the entries in key order.</summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => this.EnumerateEntries().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

		object IList.this[int index]
		{
			get => this.EnumerateEntries().ElementAt(index);
			set => throw new NotSupportedException();
		}

		bool IList.IsFixedSize => false;

		bool IList.IsReadOnly => false;

		int ICollection.Count => this.Count;

		bool ICollection.IsSynchronized => false;

		object ICollection.SyncRoot => this;

		int IList.Add(object value)
		{
			KeyValuePair<TKey, TValue> entry = (KeyValuePair<TKey, TValue>)value;
			this.Add(entry.Key, entry.Value);
			return ((IList)this).IndexOf(value);
		}

		bool IList.Contains(object value) => ((IList)this).IndexOf(value) >= 0;

		int IList.IndexOf(object value)
		{
			if (value is KeyValuePair<TKey, TValue> entry)
			{
				int index = 0;
				foreach (KeyValuePair<TKey, TValue> item in this.EnumerateEntries())
				{
					if (entry.Key.Equals(item.Key) && Equals(entry.Value, item.Value))
					{
						return index;
					}
					index++;
				}
			}
			return -1;
		}

		void IList.Insert(int index, object value) => throw new NotSupportedException();

		void IList.Remove(object value)
		{
			if (((IList)this).Contains(value))
			{
				this.Remove(((KeyValuePair<TKey, TValue>)value).Key);
			}
		}

		void IList.RemoveAt(int index) => this.Remove(this.EnumerateEntries().ElementAt(index).Key);

		void IList.Clear() => this.Clear();

		void ICollection.CopyTo(Array array, int index)
		{
			foreach (KeyValuePair<TKey, TValue> entry in this.EnumerateEntries())
			{
				array.SetValue(entry, index++);
			}
		}
	}
}
