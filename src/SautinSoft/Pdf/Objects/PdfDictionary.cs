using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Represents a PDF dictionary object that maps names to PDF objects.
	/// </summary>    
	public sealed class PdfDictionary : PdfBasicCollection, IDictionary, IEnumerable<PdfDictionaryEntry>, IDictionary<PdfName, PdfBasicObject>
	{
		/// <summary>
		/// Separate chaining: each slot holds a singly linked list of entries, and new entries are
		/// pushed onto the head of their slot's list.
		/// </summary>
		private BucketEntry[] buckets;

		/// <summary>
		/// When count has reached this value, the next new key triggers Resize before it is stored.
		/// It is always 75% of the bucket count, truncated.
		/// </summary>
		private int threshold;

		private int count;

		/// <summary>
		/// Bumped on every add, replace and remove. Enumerators capture it and throw on their next
		/// step once it differs, so the dictionary must not change while it is being enumerated.
		/// </summary>
		private int version;

		private KeyCollection keys;

		private ValueCollection values;

		/// <summary>
		/// A null document is ignored. Only container values receive the document; other values are
		/// skipped.
		/// </summary>
		internal override void SetDocument(PdfDocument document)
		{
			if (document == null)
			{
				return;
			}
			foreach (var value in Values.OfType<PdfBasicContainer>())
			{
				value.SetDocument(document);
			}
		}

		internal override bool ContainsIndirect()
		{
			foreach (var value in Values)
			{
				// Nested collections are searched recursively, so one indirect reference at any
				// depth makes this true.
				if (value is PdfIndirectObject || (value is PdfBasicCollection collection && collection.ContainsIndirect()))
				{
					return true;
				}
			}
			return false;
		}

		#region IDictionary
		/// <summary>
		/// Fixed size follows IsReadOnly.
		/// </summary>
		bool IDictionary.IsFixedSize => IsReadOnly;

		object IDictionary.this[object key]
		{
			get { return this[(PdfName)key]; }
			set { this[(PdfName)key] = (PdfBasicObject)value; }
		}

		void ICollection<KeyValuePair<PdfName, PdfBasicObject>>.Add(KeyValuePair<PdfName, PdfBasicObject> item)
		{
			Add(item.Key, item.Value);
		}

		bool ICollection<KeyValuePair<PdfName, PdfBasicObject>>.Contains(KeyValuePair<PdfName, PdfBasicObject> item)
		{
			return TryGetValue(item.Key, out PdfBasicObject value) && value == item.Value;
		}

		void ICollection<KeyValuePair<PdfName, PdfBasicObject>>.CopyTo(KeyValuePair<PdfName, PdfBasicObject>[] array, int arrayIndex)
		{
			foreach (KeyValuePair<PdfName, PdfBasicObject> item in (IEnumerable<KeyValuePair<PdfName, PdfBasicObject>>)this)
			{
				array[arrayIndex++] = item;
			}
		}

		bool ICollection<KeyValuePair<PdfName, PdfBasicObject>>.Remove(KeyValuePair<PdfName, PdfBasicObject> item)
		{
			// The key is removed only when both key and value match the pair.
			if (((ICollection<KeyValuePair<PdfName, PdfBasicObject>>)this).Contains(item))
			{
				Remove(item.Key);
				return true;
			}
			return false;
		}

		void IDictionary.Add(object key, object value)
		{
			Add((PdfName)key, (PdfBasicObject)value);
		}

		bool IDictionary.Contains(object key)
		{
			return ContainsKey((PdfName)key);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return new DictionaryEnumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new DictionaryEnumerator(this);
		}

		IEnumerator<KeyValuePair<PdfName, PdfBasicObject>> IEnumerable<KeyValuePair<PdfName, PdfBasicObject>>.GetEnumerator()
		{
			return new DictionaryEnumerator(this);
		}

		IEnumerator<PdfDictionaryEntry> IEnumerable<PdfDictionaryEntry>.GetEnumerator()
		{
			return new DictionaryEnumerator(this);
		}

		ICollection<PdfName> IDictionary<PdfName, PdfBasicObject>.Keys => Keys;

		ICollection<PdfBasicObject> IDictionary<PdfName, PdfBasicObject>.Values => Values;

		ICollection IDictionary.Keys => Keys;

		ICollection IDictionary.Values => Values;

		void IDictionary.Remove(object key)
		{
			Remove(key as PdfName);
		}
		#endregion

		private PdfDictionary(int capacity)
		{
			buckets = new BucketEntry[capacity];

			// Example: capacity 100 gives threshold 75, and capacity 1 gives threshold 0, so the
			// very first Add resizes to 3 buckets.
			threshold = (int)(capacity * 0.75);
		}

		/// <summary>
		/// Gets an object type.
		/// </summary>
		public sealed override PdfBasicObjectType ObjectType => PdfBasicObjectType.Dictionary;

		/// <summary>
		/// Gets a stream object of the dictionary.
		/// </summary>
		/// <returns>
		/// A stream object that is associated with the dictionary.
		/// </returns>
		public PdfStream Stream => GetParent() as PdfStream;

		/// <summary>
		/// Gets or sets the <see cref="PdfBasicObject"/> with the specified key.
		/// </summary>
		/// <returns>Returns <see cref="PdfBasicObject.Null" /> if key is not found.</returns>
		public PdfBasicObject this[PdfName key]
		{
			get
			{
				if (TryGetValue(key, out PdfBasicObject value))
				{
					return value;
				}
				// A missing key yields PdfBasicObject.Null rather than a null reference.
				return PdfBasicObject.Null;
			}
			set
			{
				if (key == null)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718249402));
				}
				if (value == null)
				{
					throw new ArgumentNullException(StringLookup.Z(-1718249389));
				}
				// add: false replaces any existing value for the key instead of throwing.
				Insert(new PdfDictionaryEntry(key, value), add: false);
			}
		}

		/// <summary>
		/// Gets the number of key/value pairs contained in the <see cref="PdfDictionary"/>.
		/// </summary>
		public override int Count => count;

		/// <summary>
		/// Gets an <see cref="ICollection"/> containing the names keys of the <see cref="PdfDictionary"/>.
		/// </summary>
		public KeyCollection Keys
		{
			get
			{
				// The view is created on first use and then reused. It reads the dictionary live
				// rather than holding a snapshot.
				if (keys == null)
				{
					keys = new KeyCollection(this);
				}
				return keys;
			}
		}

		/// <summary>
		/// Gets an <see cref="ICollection"/> containing the dictionary objects of the System.Collections.IDictionary.
		/// </summary>
		public ValueCollection Values
		{
			get
			{
				if (values == null)
				{
					values = new ValueCollection(this);
				}
				return values;
			}
		}

		private void Resize()
		{
			int oldSize = buckets.Length;
			// The size grows to 2n+1, which keeps it odd. Example: 100 buckets become 201, with
			// threshold (int)(201 * 0.75) = 150.
			int newSize = oldSize * 2 + 1;
			BucketEntry[] newBuckets = new BucketEntry[newSize];
			threshold = (int)(newSize * 0.75);

			BucketEntry[] oldBuckets = buckets;
			// Existing BucketEntry nodes are relinked rather than copied. Each node is pushed onto
			// the head of its new chain, so the order within a chain may change.
			for (int index = oldSize; index-- > 0;)
			{
				BucketEntry next;
				for (BucketEntry bucketEntry = oldBuckets[index]; bucketEntry != null; bucketEntry = next)
				{
					next = bucketEntry.Next;
					// The mask clears the sign bit so a negative hash still yields a non-negative
					// index.
					int newIndex = (bucketEntry.Entry.Key.GetHashCode() & 0x7FFFFFFF) % newSize;
					bucketEntry.Next = newBuckets[newIndex];
					newBuckets[newIndex] = bucketEntry;
				}
			}
			buckets = newBuckets;
		}

		private BucketEntry FindEntry(PdfName key)
		{
			int hashCode = key.GetHashCode();
			for (BucketEntry bucketEntry = buckets[(hashCode & 0x7FFFFFFF) % buckets.Length]; bucketEntry != null; bucketEntry = bucketEntry.Next)
			{
				if (bucketEntry.Entry.Key.GetHashCode() == hashCode && bucketEntry.Entry.Key.Equals(key))
				{
					return bucketEntry;
				}
			}
			return null;
		}

		private void Insert(PdfDictionaryEntry entry, bool add)
		{
			BucketEntry bucketEntry = FindEntry(entry.Key);
			if (bucketEntry != null)
			{
				if (add)
				{
					throw new ArgumentException(StringLookup.Z(-1718249384));
				}
				// Storing an equal value does nothing: the parent is not touched and the version
				// is not bumped, so open enumerators stay valid.
				if (bucketEntry.Entry.Value.Equals(entry.Value))
				{
					return;
				}

				EnsureWritable();
				// The new value is parented to this dictionary before it replaces the stored
				// entry.
				entry.Value.SetParent(this);
				bucketEntry.Entry.Value.SetParent(null);
				bucketEntry.Entry = entry;
			}
			else
			{
				EnsureWritable();
				entry.Value.SetParent(this);

				// This must run before the index is computed, because the index depends on
				// buckets.Length.
				if (count >= threshold)
				{
					Resize();
				}

				int index = (entry.Key.GetHashCode() & 0x7FFFFFFF) % buckets.Length;
				bucketEntry = new BucketEntry
				{
					Entry = entry,
					Next = buckets[index]
				};
				buckets[index] = bucketEntry;
				count++;
			}
			// Reached for both a replacement and a new key, so either one invalidates open
			// enumerators.
			version++;
		}

		/// <summary>
		/// Adds an item with the specified key and value into the <see cref="PdfDictionary"/>.
		/// </summary>
		/// <param name="key">The key of the item to add.</param>
		/// <param name="value">The value of the item to add.</param>
		public void Add(PdfName key, PdfBasicObject value)
		{
			if (key == null)
			{
				throw new ArgumentNullException(StringLookup.Z(-1718249438));
			}
			if (value == null)
			{
				throw new ArgumentNullException(StringLookup.Z(-1718249425));
			}

			// add: true makes a duplicate key throw ArgumentException.
			Insert(new PdfDictionaryEntry(key, value), add: true);
		}

		/// <summary>
		/// Removes all items from the <see cref="PdfDictionary"/>.
		/// </summary>
		public void Clear()
		{
			// Each pass takes the first key from a fresh enumeration and removes it. Removing
			// while an enumeration is still running would trip the version check. Every removed
			// value has its parent cleared.
			while (Count > 0)
			{
				Remove(Keys.First());
			}
		}

		/// <summary>
		/// Determines whether the <see cref="PdfDictionary"/> contains an item with the specified key.
		/// </summary>
		/// <param name="key">The key to locate in the <see cref="PdfDictionary"/>.</param>
		/// <returns>
		/// <see langword="true"/> if the <see cref="PdfDictionary"/> contains an item with the key; otherwise, <see langword="false"/>.
		/// </returns>
		public bool ContainsKey(PdfName key)
		{
			if (key == null)
			{
				throw new ArgumentNullException(StringLookup.Z(-1718249420));
			}
			return FindEntry(key) != null;
		}

		/// <summary>
		/// Removes the item with the specified key from the <see cref="PdfDictionary"/>.
		/// </summary>
		/// <param name="key">The key name of the item to remove.</param>
		/// <returns>
		/// <see langword="true" /> if the item was successfully removed from the <see cref="PdfDictionary"/>; otherwise, <see langword="false"/>. 
		/// </returns>
		public bool Remove(PdfName key)
		{
			if (key == null)
			{
				throw new ArgumentNullException(StringLookup.Z(-1718249279));
			}

			int hashCode = key.GetHashCode();
			int index = (hashCode & 0x7FFFFFFF) % buckets.Length;
			BucketEntry bucketEntry = buckets[index];
			BucketEntry previous = null;
			while (bucketEntry != null)
			{
				if (bucketEntry.Entry.Key.GetHashCode() == hashCode && bucketEntry.Entry.Key.Equals(key))
				{
					EnsureWritable();
					// Unlinks the node from its predecessor, or from the slot itself when it heads
					// the chain.
					if (previous != null)
					{
						previous.Next = bucketEntry.Next;
					}
					else
					{
						buckets[index] = bucketEntry.Next;
					}
					// A removed value no longer reports this dictionary as its parent.
					bucketEntry.Entry.Value.SetParent((PdfBasicContainer)null);
					version++;
					count--;
					return true;
				}
				previous = bucketEntry;
				bucketEntry = bucketEntry.Next;
			}
			return false;
		}

		/// <summary>
		/// Gets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The key of the item to get.</param>
		/// <param name="value">
		/// When this method returns, contains the object from the <see cref="PdfDictionary"/> that has the specified key,
		/// or <see cref="PdfBasicObject.Null"/> if the key is not found.
		/// This parameter is passed uninitialized.
		/// </param>
		/// <returns>
		/// <see langword="true" /> if the <see cref="PdfDictionary"/> contains an item with the specified key; otherwise, <see langword="false"/>. 
		/// </returns>
		public bool TryGetValue(PdfName key, out PdfBasicObject value)
		{
			if (key == null)
			{
				throw new ArgumentNullException(StringLookup.Z(-1718249266));
			}
			BucketEntry bucketEntry = FindEntry(key);
			if (bucketEntry == null)
			{
				value = PdfBasicObject.Null;
				return false;
			}
			value = bucketEntry.Entry.Value;
			return true;
		}

		internal override PdfBasicObject CloneWithResolver(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone)
		{
			PdfDictionary clone = Create();
			// Container values are cloned recursively with the same callback, while other values
			// are added to the clone as they are. The clone starts with the default capacity.
			foreach (PdfDictionaryEntry item in from entry in (IEnumerable<PdfDictionaryEntry>)this
												select (!(entry.Value is PdfBasicContainer container)) ? entry : new PdfDictionaryEntry(entry.Key, container.CloneWithResolver(indirectObjectClone)))
			{
				clone.Add(item.Key, item.Value);
			}
			return clone;
		}

		/// <summary>
		/// Creates a shallow or deep copy of the PDF object.
		/// </summary>
		/// <param name="shallowIndirect">
		/// Pass in <see langword="true"/> for a shallow copy or <see langword="false"/> for a deep copy. Deep copy would reproduce all indirect objects.
		/// </param>
		/// <returns>A cloned PdfDictionary.</returns>
		public new PdfDictionary Clone(bool shallowIndirect)
		{
			return (PdfDictionary)base.Clone(shallowIndirect);
		}

		/// <summary>
		/// Creates a shallow or deep copy of the PDF object.
		/// </summary>
		/// <param name="indirectObjectClone">
		/// Custom handling of indirect objects through the function.
		/// </param>
		/// <returns>A cloned PdfDictionary.</returns>
		public new PdfDictionary Clone(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone)
		{
			return (PdfDictionary)base.Clone(indirectObjectClone);
		}

		/// <summary>
		/// Returns a string that represents PDF dictionary.
		/// </summary>
		/// <returns>A string that represents PDF dictionary.</returns>
		public override string ToString()
		{
			return string.Format(StringLookup.Z(-1718249253), (object)Count);
		}

		/// <summary>
		/// Returns an enumerator that iterates through the dictionary.
		/// </summary>
		/// <returns>
		/// An <see cref="IEnumerator{T}"/> that can be used to iterate through the dictionary.
		/// </returns>
		public IEnumerator<PdfDictionaryEntry> GetEnumerator()
		{
			return new DictionaryEnumerator(this);
		}

		internal override void WriteTo(ByteSink writer)
		{
			writer.u();
			// Entries are written in bucket order, not insertion order.
			foreach (PdfDictionaryEntry item in this)
			{
				item.Key.WriteTo(writer);
				// Z is called only when the value does not begin with a delimiter.
				if (!item.Value.IsIndirectTarget())
				{
					writer.Z();
				}
				item.Value.WriteTo(writer);
			}
			writer.C();
		}

		/// <summary>
		/// Creates an empty PDF dictionary.
		/// </summary>
		public static PdfDictionary Create()
		{
			return Create(100);
		}

		/// <summary>
		/// Creates an empty PDF dictionary with a specified size.
		/// </summary>
		/// <param name="capacity">Capacity.</param>
		public static PdfDictionary Create(int capacity)
		{
			if (capacity < 0)
			{
				throw ExceptionFactory.b(new object[] { StringLookup.Z(-1718249243), capacity, 0 });
			}
			// Zero falls back to the default of 100 buckets, and negative values are rejected.
			return new PdfDictionary((capacity == 0) ? 100 : capacity);
		}

		/// <summary>
		/// Creates a <see cref="PdfDictionary"/> from the specified entries.
		/// </summary>
		/// <param name="collection">The entries to fill the dictionary with.</param>
		public static PdfDictionary Create(IEnumerable<PdfDictionaryEntry> collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException(StringLookup.Z(-1718249226));
			}

			PdfDictionary dictionary = Create();
			foreach (PdfDictionaryEntry item in collection)
			{
				// A value that already has a parent is shallow-cloned so it is not claimed by two
				// containers. A parentless value is added directly and becomes owned by the new
				// dictionary.
				dictionary.Add(item.Key, (!(item.Value is PdfBasicContainer container && container.GetParent() != null)) ? item.Value : container.Clone(shallowIndirect: true));
			}
			return dictionary;
		}

		/// <summary>
		/// Creates a <see cref="PdfDictionary"/> from the specified entries.
		/// </summary>
		/// <param name="collection">The entries to fill the dictionary with.</param>
		public static PdfDictionary Create(params PdfDictionaryEntry[] collection)
		{
			return Create((IEnumerable<PdfDictionaryEntry>)collection);
		}

		private sealed class BucketEntry
		{
			public PdfDictionaryEntry Entry;

			public BucketEntry Next;
		}

		/// <summary>
		/// Represents the collection of names keys in the <see cref="PdfDictionary"/>.
		/// </summary>
		public sealed class KeyCollection : ICollection, IEnumerable, ICollection<PdfName>, IEnumerable<PdfName>
		{
			private readonly PdfDictionary dictionary;

			internal KeyCollection(PdfDictionary dictionary)
			{
				this.dictionary = dictionary;
			}

			/// <summary>
			/// Gets the number of key elements contained in the collection.
			/// </summary>
			public int Count => dictionary.Count;

			/// <summary>
			/// The key view is read-only: Add, Clear, Remove and Contains all throw
			/// NotSupportedException.
			/// </summary>
			bool ICollection<PdfName>.IsReadOnly => true;

			bool ICollection.IsSynchronized => false;

			object ICollection.SyncRoot => null;

			void ICollection<PdfName>.Add(PdfName item)
			{
				throw new NotSupportedException();
			}

			void ICollection<PdfName>.Clear()
			{
				throw new NotSupportedException();
			}

			bool ICollection<PdfName>.Contains(PdfName item)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Returns an enumerator that iterates through the collection.
			/// </summary>
			/// <returns>
			/// An <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.
			/// </returns>
			public IEnumerator<PdfName> GetEnumerator()
			{
				// The version is checked here as well as inside the entry enumerator's MoveNext.
				int version = dictionary.version;
				using (IEnumerator<PdfDictionaryEntry> enumerator = dictionary.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PdfDictionaryEntry current = enumerator.Current;
						if (dictionary.version != version)
						{
							throw ExceptionFactory.hgn();
						}
						yield return current.Key;
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			bool ICollection<PdfName>.Remove(PdfName item)
			{
				throw new NotSupportedException();
			}

			void ICollection.CopyTo(Array array, int index)
			{
				// The explicit cast throws InvalidCastException unless the array is a PdfName[].
				CopyTo((PdfName[])array, index);
			}

			/// <summary>
			/// Copies the elements of the <see cref="ICollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
			/// </summary>
			/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from <see cref="ICollection"/>. The <see cref="Array"/> must have zero-based indexing.</param>
			/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
			public void CopyTo(PdfName[] array, int arrayIndex)
			{
				foreach (PdfName item in this)
				{
					// There is no capacity check up front. A short array throws
					// IndexOutOfRangeException partway through, after some elements have been
					// written.
					array[arrayIndex++] = item;
				}
			}
		}

		/// <summary>
		/// Represents the collection of objects in the <see cref="PdfDictionary"/>.
		/// </summary>
		public sealed class ValueCollection : ICollection, IEnumerable, ICollection<PdfBasicObject>, IEnumerable<PdfBasicObject>
		{
			private readonly PdfDictionary dictionary;

			internal ValueCollection(PdfDictionary dictionary)
			{
				this.dictionary = dictionary;
			}

			/// <summary>
			/// Gets the number of value elements contained in the collection.
			/// </summary>
			public int Count => dictionary.Count;

			/// <summary>
			/// The value view is read-only: Add, Clear, Remove and Contains all throw
			/// NotSupportedException.
			/// </summary>
			bool ICollection<PdfBasicObject>.IsReadOnly => true;

			bool ICollection.IsSynchronized => false;

			object ICollection.SyncRoot => null;

			void ICollection<PdfBasicObject>.Add(PdfBasicObject item)
			{
				throw new NotSupportedException();
			}

			void ICollection<PdfBasicObject>.Clear()
			{
				throw new NotSupportedException();
			}

			bool ICollection<PdfBasicObject>.Contains(PdfBasicObject item)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Returns an enumerator that iterates through the collection.
			/// </summary>
			/// <returns>
			/// An <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.
			/// </returns>
			public IEnumerator<PdfBasicObject> GetEnumerator()
			{
				int version = dictionary.version;
				using (IEnumerator<PdfDictionaryEntry> enumerator = dictionary.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PdfDictionaryEntry current = enumerator.Current;
						if (dictionary.version != version)
						{
							throw ExceptionFactory.hgn();
						}
						yield return current.Value;
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			bool ICollection<PdfBasicObject>.Remove(PdfBasicObject item)
			{
				throw new NotSupportedException();
			}

			void ICollection.CopyTo(Array array, int index)
			{
				// The explicit cast throws InvalidCastException unless the array is a
				// PdfBasicObject[].
				CopyTo((PdfBasicObject[])array, index);
			}

			/// <summary>
			/// Copies the elements of the <see cref="ICollection"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
			/// </summary>
			/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from <see cref="ICollection"/>. The <see cref="Array"/> must have zero-based indexing.</param>
			/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
			public void CopyTo(PdfBasicObject[] array, int arrayIndex)
			{
				foreach (PdfBasicObject item in this)
				{
					array[arrayIndex++] = item;
				}
			}
		}

		/// <summary>
		/// Walks the buckets in index order and each chain from head to tail. Because it is a
		/// struct returned through interfaces, each GetEnumerator call boxes its own copy.
		/// </summary>
		private struct DictionaryEnumerator : IDictionaryEnumerator, IEnumerator, IEnumerator<PdfDictionaryEntry>, IDisposable, IEnumerator<PdfBasicObject>, IEnumerator<KeyValuePair<PdfName, PdfBasicObject>>
		{
			private PdfDictionary dictionary;

			private int bucketIndex;

			private BucketEntry current;

			private int version;

			internal DictionaryEnumerator(PdfDictionary dictionary)
			{
				this.dictionary = dictionary;
				// -1 means not started. MoveNext pre-increments before reading a bucket.
				bucketIndex = -1;
				current = null;
				version = dictionary.version;
			}

			public PdfDictionaryEntry Current => current.Entry;

			object IEnumerator.Current => current.Entry;

			PdfBasicObject IEnumerator<PdfBasicObject>.Current => Current.Key;

			KeyValuePair<PdfName, PdfBasicObject> IEnumerator<KeyValuePair<PdfName, PdfBasicObject>>.Current => new KeyValuePair<PdfName, PdfBasicObject>(Current.Key, Current.Value);

			DictionaryEntry IDictionaryEnumerator.Entry => new DictionaryEntry(Current.Key, Current.Value);

			object IDictionaryEnumerator.Key => Current.Key;

			object IDictionaryEnumerator.Value => Current.Value;

			public void Dispose()
			{
				// Drops the references to the dictionary and the current node.
				dictionary = null;
				current = null;
			}

			/// <summary>
			/// When no node is current, the loop steps to the next bucket, which skips empty ones.
			/// A node reached by stepping to a bucket is returned without advancing. Otherwise the
			/// loop moves once along the chain and re-checks.
			/// </summary>
			public bool MoveNext()
			{
				bool advance = true;
				while (true)
				{
					if (version != dictionary.version)
					{
						throw ExceptionFactory.hgn();
					}
					if (current == null)
					{
						// Once the last bucket is used up this keeps returning false on later
						// calls.
						if (bucketIndex >= dictionary.buckets.Length - 1)
						{
							return false;
						}
						current = dictionary.buckets[++bucketIndex];
						advance = false;
						continue;
					}
					if (!advance)
					{
						break;
					}
					current = current.Next;
					advance = false;
				}
				return true;
			}

			void IEnumerator.Reset()
			{
				bucketIndex = -1;
				current = null;
				// Reset recaptures the version, so changes made before the reset are accepted
				// afterwards.
				version = dictionary.version;
			}
		}
	}
}
