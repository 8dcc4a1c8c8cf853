using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Common;

namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Basic object for PDF collections (array and dictionary).
	/// </summary>
	public abstract class PdfBasicCollection : PdfBasicContainer, ICollection
	{
		private PdfBasicContainer _parent;

		private PdfObject _owner;

		protected PdfBasicCollection()
		{
		}

		#region Public Properties and Methods
		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public abstract int Count { get; }

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly { get; internal set; }

		/// <summary>
		/// True when an indirect reference is held here or in any nested direct collection.
		/// </summary>
		internal abstract bool ContainsIndirect();

		/// <summary>
		/// Called before every change: a read-only collection refuses it, otherwise the holding
		/// indirect object is marked as modified.
		/// </summary>
		private protected void EnsureWritable()
		{
			if (IsReadOnly)
			{
				throw new InvalidOperationException(Errors.ReadOnlyCollectionErrorText);
			}
			Invalidate();
		}

		internal override PdfBasicContainer GetParent()
		{
			return _parent;
		}

		/// <summary>
		/// Passing null detaches the object without any checks and leaves the assigned document in
		/// place.
		/// </summary>
		internal override void SetParent(PdfBasicContainer newParent)
		{
			if (newParent != null)
			{
				// A collection must be detached before it can be re-parented. A collection owned
				// directly by the document cannot be re-parented.
				if (GetParent() != null || GetOwner() is PdfDocument)
                {
					throw new ArgumentException(Errors.ChangeParentingObjectErrorText);
                }

				// If this collection appears in the trail of the new parent, including the new
				// parent itself, attaching it would create a cycle.
				if (newParent.GetTrail(true).Any(_IsMySelf))
				{
					throw new ArgumentException(Errors.ReferencingLoopErrorText);
				}
				// This runs before the parent is stored, so if it fails the old parent remains.
				SetDocument(newParent.GetDocument());
			}

			// Save new parent.
			_parent = newParent;
		}

		internal override PdfDocument GetDocument()
        {
			// The root of the tree resolves to its owner, but only when that owner is a
			// PdfDocument; otherwise the result is null.
			if (GetParent() == null)
            {
				return (GetOwner() as PdfDocument);
			}

			return GetParent().GetDocument();
        }

        internal PdfObject GetOwner()
		{
			return _owner;
		}

		internal void SetOwner(PdfObject owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Gets an indirect reference to the current container
		/// and creates a new indirect container if no indirect reference is available yet.
		/// </summary>
		internal override PdfBasicContainer MakeIndirect(bool create)
		{
			if (Indirect != null)
            {
				return Indirect;
            }

			if (GetParent() is PdfDictionary parentDictionary)
			{
				// The entry is removed first so this collection has no parent and the indirect
				// wrapper can adopt it. The key is then reused.
				var dictionaryEntry = ((IEnumerable<PdfDictionaryEntry>)parentDictionary).First(_IsMySelf);
				parentDictionary.Remove(dictionaryEntry.Key);
				var indirect = PdfIndirectObject.Create(this);
				parentDictionary.Add(dictionaryEntry.Key, indirect);
				return indirect;
			}
			else if (GetParent() is PdfArray parentArray)
			{
				var index = parentArray.IndexOf(this);
				// Putting Null in the slot detaches this collection while keeping its index for
				// the wrapper.
				parentArray[index] = PdfBasicObject.Null;
				var indirect = PdfIndirectObject.Create(this);
				parentArray[index] = indirect;
				return indirect;
			}
			else if (GetParent() is PdfStream parentStream)
			{
				return parentStream.MakeIndirect(true);
			}

			// With no parent and create false, the collection itself is returned.
			return (create ? PdfIndirectObject.Create(this) : (PdfBasicContainer)this);
		}

		bool ICollection.IsSynchronized => false;

		object ICollection.SyncRoot => null;

		void ICollection.CopyTo(Array array, int index) => throw new NotSupportedException();
		#endregion

		#region Private Properties and Methods
		IEnumerator IEnumerable.GetEnumerator() => throw new NotSupportedException();

		private bool _IsMySelf(PdfBasicContainer item) => item == this;

		private bool _IsMySelf(PdfDictionaryEntry item) => item.Value == this;
		#endregion
	}
}
