using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
    /// <summary>
    /// Provides base functionality for typed and not typed collections in scope of PDF document.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    [DebuggerDisplay("Count = {Count}")]
    public abstract class PdfCollection : PdfObject, IList
    {
        /// <summary>
        /// Collection version.
        /// </summary>
        private protected int dcj = 0;

        /// <summary>
        /// The collection version under its other name.
        /// </summary>
        private protected int version { get => dcj; set => dcj = value; }

        /// <summary>
        /// External lock object.
        /// </summary>
        private protected readonly object syncRoot;

        /// <summary>
        /// Exposed only through ICollection.SyncRoot. Nothing here locks on it, and IsSynchronized
        /// is false.
        /// </summary>
        private protected PdfCollection() => syncRoot = new object();

        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => syncRoot;

        /// <summary>
        /// PdfCollection&lt;T&gt; re-implements IEnumerable. The foreach loops in CopyTo and
        /// IndexOf below enumerate through this interface.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => null;
        void ICollection.CopyTo(Array array, int index)
        {
            foreach (var item in this)
                array.SetValue(item, index++);
        }

        bool IList.IsReadOnly => IsReadOnlyCore();
        bool IList.IsFixedSize => IsReadOnlyCore();
        /// <summary>
        /// PdfCollection&lt;T&gt; re-implements IList, so typed collections replace these no-op
        /// bodies.
        /// </summary>
        object IList.this[int index] { get => null; set { } }
        void IList.Insert(int index, object value) { }
        int IList.Add(object value)
        {
            // The value goes in at the current end, and that position is returned.
            int index = Count;
            // Whether real value is inserted or not in any collection depends on its type
            ((IList)this).Insert(index, value);
            return index;
        }

        bool IList.Contains(object value) => ((IList)this).IndexOf(value) == -1 ? false : true;

        /// <summary>
        /// Linear scan using object.Equals, so a null value matches a null item.
        /// </summary>
        int IList.IndexOf(object value)
        {
            int index = 0;
            foreach (var year in this)
            {
                if (Equals(year, value))
                    return index;
                index++;
            }

            return -1;
        }

        /// <summary>
        /// A value that is not found is ignored.
        /// </summary>
        void IList.Remove(object value)
        {
            int index = ((IList)this).IndexOf(value);
            if (index > -1)
                RemoveAt(index);
        }

        private protected abstract int GetCount();

        private protected abstract void RemoveItemAt(int index);

        private protected virtual bool IsReadOnlyCore() => GetCollection().IsReadOnly;

        /// <summary>
        /// Each removal here leaves the version alone. Clear increments it once afterwards.
        /// </summary>
        private protected virtual void ClearItems()
        {
            // This is not the best solution in some cases (especially for arrays), but it's the common one
            while (Count > 0)
                RemoveItemAt(0);
        }

        /// <summary>
        /// Gets number of items in the collection.
        /// </summary>
        public int Count => GetCount();

        /// <summary>
        /// Removes all items from the collection. This method cannot be used if the <see cref="IsReadOnly"/> is <see langword="true"/>.
        /// </summary>
        public void Clear()
        {
            // The version is incremented only after ClearItems returns. If it throws, enumerations
            // are not invalidated.
            ClearItems();
            dcj++;
        }

        /// <summary>
        /// Removes the item at the specified index. This method cannot be used if the <see cref="IsReadOnly"/> is <see langword="true"/>.
        /// </summary>
        /// <param name="index">The zero-based index for item to remove.</param>
        public void RemoveAt(int index)
        {
            RemoveItemAt(index);
            dcj++;
        }
    }

    /// <summary>
    /// Provides base functionality for typed collections in scope of PDF document.
    /// </summary>
    /// <typeparam name="T">The type of collection's items.</typeparam>
    /// <threadsafety static="false" instance="false"/>
    public abstract class PdfCollection<T> : PdfCollection, IList, IList<T>
    {
        private protected PdfCollection() : base()
        {
        }

        object IList.this[int index]
        {
            get => GetItem(index);
            // A value of the wrong type throws InvalidCastException before anything changes.
            set => SetItem(index, (T)value);
        }

        private protected abstract IEnumerable<T> EnumerateItems();

        private protected abstract void InsertItem(int index, T value);

        private protected virtual T GetItem(int index)
        {
            // Walks items from the start, so index 2 returns the third item. Negative indexes and
            // indexes past the end throw.
            if (index >= 0)
            {
                foreach (var item in EnumerateItems())
                {
                    if (index-- == 0)
                        return item;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(index));
        }

        private protected virtual void SetItem(int index, T value)
        {
            // Null is rejected before the removal, so a failed set leaves the item in place.
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            // Replacement is a remove followed by an insert at the same index, counted as one
            // version change.
            RemoveItemAt(index);
            InsertItem(index, value);
            dcj++;
        }

        /// <summary>
        /// The index accessor.
        /// </summary>
        /// <param name="index">The index to get item at.</param>
        /// <returns>The item from collection.</returns>
        public T this[int index]
        {
            get => GetItem(index);
            set => SetItem(index, value);
        }

        bool ICollection<T>.IsReadOnly => IsReadOnlyCore();

        private protected override int GetCount() => GetCollection().Count;

        private protected virtual void AddItem(T value)
        {
            // By default, Add inserts at position Count.
            InsertItem(Count, value);
        }

        void IList.Insert(int index, object value) => Insert(index, (T)value);

        #region Methods

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">The object to add to the collection.</param>
        public void Add(T item)
        {
            AddItem(item);
            dcj++;
        }

        /// <summary>
        /// Inserts an item to the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert into the collection.</param>
        public void Insert(int index, T item)
        {
            InsertItem(index, item);
            dcj++;
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>true if item is found in the collection; otherwise, false.</returns>
        public bool Contains(T item) => ((IList)this).IndexOf(item) == -1 ? false : true;

        /// <summary>
        /// Copies the elements of the collection to an Array, starting at a particular array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from collection.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex) => ((ICollection)this).CopyTo(array, arrayIndex);

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<T> GetEnumerator() => EnumerateItems().GetEnumerator();
        /// <summary>
        /// Replaces the null enumerator from the base class for the non-generic interface.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => EnumerateItems().GetEnumerator();

        /// <summary>
        /// Determines the index of a specific item in the collection.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>The index of item if found in the collection; otherwise, -1.</returns>
        public int IndexOf(T item) => ((IList)this).IndexOf(item);

        /// <summary>
        /// Removes the first occurrence of a specific item from the collection. This method cannot be used if the <see cref="IsReadOnly"/> is <see langword="true"/>.
        /// </summary>
        /// <param name="item">The object to remove from the collection.</param>
        public bool Remove(T item)
        {
            // Returns false and changes nothing when the item is absent.
            int index = ((IList)this).IndexOf(item);
            if (index > -1)
            {
                RemoveAt(index);
                return true;
            }
            return false;
        }

        #endregion
    }
}
