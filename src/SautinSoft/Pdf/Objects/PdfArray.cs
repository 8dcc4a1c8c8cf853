using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Common;

namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// A generic PDF array object.  An array is a collection of multiple <see cref="PdfBasicObject"/>.
	/// </summary>
	public sealed class PdfArray : PdfBasicCollection, IList<PdfBasicObject>, IList
	{
		private readonly List<PdfBasicObject> items;

		/// <summary>
		/// Shared empty array that the static constructor marks read-only before publishing, so no
		/// caller can grow it.
		/// </summary>
		internal static readonly PdfArray Empty2;

		#region Constructor
		private PdfArray(int capacity)
		{
			items = new List<PdfBasicObject>(capacity);
		}

		static PdfArray()
		{
			PdfArray empty = new PdfArray(0);
			empty.IsReadOnly = true;
			Empty2 = empty;
		}
		#endregion

		#region Public Properties and Methods

		public override PdfBasicObjectType ObjectType => PdfBasicObjectType.Array;

		public override int Count => items.Count;

		/// <summary>
		/// A null document is ignored. Only container items receive the document; primitive values
		/// are skipped.
		/// </summary>
		internal override void SetDocument(PdfDocument document)
		{
			if (document == null)
			{
				return;
			}

			foreach (PdfBasicContainer container in this.OfType<PdfBasicContainer>())
			{
				container.SetDocument(document);
			}
		}

		/// <summary>
		/// True when any item is indirect, or any nested collection reports true. An empty array
		/// gives false.
		/// </summary>
		internal override bool ContainsIndirect()
		{
			foreach (PdfBasicObject item in this)
			{
				if (item is PdfIndirectObject || (item is PdfBasicCollection collection && collection.ContainsIndirect()))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Whether this <see cref="PdfArray"/> has a fixed size.
		/// </summary>
		bool IList.IsFixedSize => IsReadOnly;

		/// <summary>
		/// Gets or sets the <see cref="PdfBasicObject"/> at the specified zero-based index.
		/// </summary>
		/// <value>
		/// PDF object at zero-based <paramref name="index"/> from the array.
		/// </value>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is out of range.</exception>
		object IList.this[int index] { get => items[index]; set => this[index] = value as PdfBasicObject; }

		/// <summary>
		/// Gets or sets the <see cref="PdfBasicObject"/> at the specified zero-based index.
		/// </summary>
		/// <value>
		/// PDF object at zero-based <paramref name="index"/> from the array.
		/// </value>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is out of range.</exception>
		public PdfBasicObject this[int index]
		{
			get => items[index];
			set
			{
				// Null and range are checked before EnsureWritable, so a bad argument never
				// reaches the write check.
				if (value == null)
				{
					throw new ArgumentNullException(Errors.SetArrayItemToNullErrorText);
				}
				else if (index < 0 || index >= Count)
				{
					throw new ArgumentOutOfRangeException(nameof(index), index, GetIncorrectIndexExceptionErrorText(index));
				}

				EnsureWritable();
				// The new value is attached before the old one is detached. If SetParent rejects
				// the value because it already has a parent or would form a loop, the array is
				// unchanged. Assigning a collection back to the slot it already occupies throws,
				// because that collection still has this array as parent.
				value.SetParent(this);
				items[index].SetParent(null);
				items[index] = value;
			}
		}

		/// <summary>
		/// Adds an object to the end of this <see cref="PdfArray"/> object.
		/// </summary>
		/// <param name="item">An object to add to the <see cref="PdfArray"/> object.</param>
		/// <exception cref="InvalidOperationException" />
		public void Add(PdfBasicObject item)
        {
			EnsureWritable();
			// The parent is set before the list grows, so a rejected item leaves the array
			// unchanged.
			item.SetParent(this);
			items.Add(item);
        }

		/// <summary>
		/// Removes all the PDF objects from this <see cref="PdfArray"/> object.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		public void Clear()
		{
			// Items are removed one at a time through RemoveAt so that each item's parent is
			// reset. On an empty array the loop never runs and EnsureWritable is not called.
			while (Count > 0)
			{
				RemoveAt(0);
			}
		}

        internal override PdfBasicObject CloneWithResolver(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone)
        {
			PdfArray result = Create(Count);
			// Containers are cloned through the resolver. Non-container items are added as the
			// same instances, not copies.
			foreach (PdfBasicObject item in from it in this select (it is PdfBasicContainer container) ? container.CloneWithResolver(indirectObjectClone) : it)
			{
				result.Add(item);
			}

			return result;
        }

        /// <summary>
        /// Creates a deep copy of a current typed PDF object.
        /// </summary>
        /// <returns>
        /// A new deep copy.
        /// </returns>
        /// <remarks>
        /// The cloned object does not belong to the same <see cref="PdfDocument" /> as the original object.
        /// </remarks>
        /// <exception cref="PdfException">
        /// Unable to copy an indirectly referenced object.
        /// </exception>
        public PdfArray Clone(bool shallowIndirect) => (PdfArray)base.Clone(shallowIndirect);

		public PdfArray Clone(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone) => (PdfArray)base.Clone(indirectObjectClone);

		/// <summary>
		/// Determines whether the specified PDF object is in this <see cref="PdfArray"/> array.
		/// </summary>
		/// <param name="item">
		/// The <see cref="PdfBasicObject"/> to locate in this <see cref="PdfArray"/> array.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="item"/> is found in this <see cref="PdfArray"/> array;
		/// otherwise <see langword="false"/>.
		/// </returns>
		public bool Contains(PdfBasicObject item) => items.Contains(item);

		public void CopyTo(PdfBasicObject[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

		/// <summary>
		/// Searches for the specified <see cref="PdfBasicObject"/> and returns the zero-based index of the first
		/// occurrence within the entire <see cref="PdfArray"/> array.
		/// </summary>
		/// <param name="item">
		/// The <see cref="PdfBasicObject"/> to locate in this <see cref="PdfArray"/> array.
		/// </param>
		/// <returns>
		/// The zero-based index of the first occurrence of <paramref name="item"/> within the entire <see cref="PdfArray"/> array,
		/// if found; otherwise -1.
		/// </returns>
		public int IndexOf(PdfBasicObject item) => items.IndexOf(item);

		/// <summary>
		/// Inserts a PDF object to this <see cref="PdfArray"/> array at the specified index.
		/// </summary>
		/// <param name="index">
		/// The zeroBased index at which <paramref name="item"/> should be inserted.
		/// </param>
		/// <param name="item"><see cref="PdfBasicObject"/> to insert.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than 0.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is greater than <see cref="PdfArray.Count"/>.</para>
		/// </exception>
		/// <exception cref="InvalidOperationException" />
		public void Insert(int index, PdfBasicObject item)
		{
			// An index equal to Count is allowed and appends. IList.Add relies on this.
			if (index < 0 || index > Count)
            {
				throw new ArgumentOutOfRangeException(Errors.InsertIncorrectIndexErrorText);
			}

			EnsureWritable();
			item.SetParent(this);
			items.Insert(index, item);
		}

		/// <summary>
		/// Removes the first occurrence of a specific <see cref="PdfBasicObject"/> from this <see cref="PdfArray"/> array.
		/// </summary>
		/// <param name="item"><see cref="PdfBasicObject"/> to remove from this <see cref="PdfArray"/> array.</param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="item"/> was successfully removed from this <see cref="PdfArray"/> array;
		/// otherwise <see langword="false"/>.
		/// This method also returns <see langword="false"/> if <paramref name="item"/> is not found in this <see cref="PdfArray"/> array.
		/// </returns>
		/// <exception cref="InvalidOperationException" />
		public bool Remove(PdfBasicObject item)
		{
			// Only the first match found by List.IndexOf is removed.
			int index = IndexOf(item);
			if (index == -1)
            {
				return false;
            }
			RemoveAt(index);

			return true;
		}

		/// <summary>
		/// Removes the PDF object at the specified index of this <see cref="PdfArray"/> array.
		/// </summary>
		/// <param name="index">The index of the element to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is less than 0 or greater or equal to size of the collection <see cref="Count"/>.
		/// </exception>
		/// <exception cref="InvalidOperationException" />
		public void RemoveAt(int index)
		{
			if (index < 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException(GetIncorrectIndexExceptionErrorText(index));
			}

			EnsureWritable();
			// The removed item is detached so it can later be given a new parent.
			items[index].SetParent(null);
			items.RemoveAt(index);
		}

		public override string ToString()
		{
			// The type shown comes from the first item only. For example, an array of two names
			// and a number reports the name type with count 3.
			string type = (Count == 0) ? string.Empty : items.First().ObjectType.ToString();
			return string.Format(Strings.ArrayToStringFormat, type, Count.ToString());
		}
		#endregion

		#region Private Properties and Methods
		public IEnumerator<PdfBasicObject> GetEnumerator() => items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

		int IList.Add(object value)
		{
			// A value that is not a PdfBasicObject becomes null. The returned index is that of the
			// appended item.
			Insert(Count, value as PdfBasicObject);
			return Count - 1;
		}

		bool IList.Contains(object value) => Contains(value as PdfBasicObject);

		int IList.IndexOf(object value) => IndexOf(value as PdfBasicObject);

		void IList.Insert(int index, object value) => Insert(index, value as PdfBasicObject);

		void IList.Remove(object value) => Remove(value as PdfBasicObject);

		internal override void WriteTo(ByteSink stream)
		{
			stream.RefreshPosition();

			// A space goes before every item after the first, unless the item starts with a
			// delimiter or the previous item's IsRaw returns true (it ends with one). For example,
			// three numbers are written with two spaces.
			for (int i = 0; i < items.Count; ++i)
			{
				var current = items[i];
				if (i > 0 && !current.IsIndirectTarget() && !items[i - 1].IsRaw())
				{
					stream.Space();
				}
				current.WriteTo(stream);
			}

			stream.WriteHead();
		}

		private static string GetIncorrectIndexExceptionErrorText(int index) => string.Format(Errors.IncorrectIndexErrorTextFormat, index);

		public static PdfArray Create() => new PdfArray(0);

		public static PdfArray Create(int capacity) => new PdfArray(capacity);

		public static PdfArray Create<T>(IEnumerable<T> collection)
			where T : PdfBasicObject
		{
			if (collection == null)
			{
				throw new ArgumentNullException(Errors.CreateArrayWithNullCollectionErrorText);
			}

			PdfArray result = Create();
			foreach (T item in collection)
			{
				// A container that already has a parent would be rejected by SetParent, so it is
				// cloned. Unparented items are adopted as they are.
				result.Add((item is PdfBasicContainer container && container.GetParent() != null) ? container.Clone(true) : item);
			}

			return result;
		}

		public static PdfArray Create<T>(params T[] collection)
			where T : PdfBasicObject
		{
			return Create<T>((IEnumerable<T>)collection);
		}
		#endregion
	}
}
