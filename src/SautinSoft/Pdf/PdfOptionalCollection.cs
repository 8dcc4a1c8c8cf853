using System;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
	// Base class for the Pdf collections that appear optionally in a PDF object.
	// If the object does not exist, then the Count property returns 0
	// and the IsReadOnly property returns false.
	public abstract partial class PdfOptionalCollection<T> : PdfCollection<T>
	{
		private readonly Func<PdfBasicCollection> collectionGetter;

		private readonly Func<PdfBasicCollection> collectionCreator;

		/// <summary>
		/// The getter returns null while the PDF object is absent. The creator builds that object
		/// on first change.
		/// </summary>
		private protected PdfOptionalCollection(Func<PdfBasicCollection> collectionGetter, Func<PdfBasicCollection> collectionCreator)
		{
			this.collectionGetter = collectionGetter;
            this.collectionCreator = collectionCreator;
        }

        internal override PdfBasicCollection GetCollection()
		{
			return collectionGetter();
		}

		internal override PdfBasicCollection GetBasicCollection()
        {
            return collectionCreator();
        }

		private protected override bool IsReadOnlyCore()
		{
			PdfBasicCollection pdfBasicCollection = collectionGetter();
			if (pdfBasicCollection != null)
			{
				return pdfBasicCollection.IsReadOnly;
			}
			// A missing object counts as writable so that the first insert can create it.
			return false;
		}

		private protected override int GetCount()
		{
			PdfBasicCollection pdfBasicCollection = collectionGetter();
			if (pdfBasicCollection == null)
			{
				return 0;
			}
			return pdfBasicCollection.Count;
		}

		private protected override void RemoveItemAt(int index)
		{
			PdfArray array = PdfObjectExtensions.GetArray(this);
			if (array == null)
			{
				throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718246906));
			}
			array.RemoveAt(index);
		}
	}
}
