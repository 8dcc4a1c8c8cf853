using System;
using System.Collections;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
    /// <summary>
    /// Defines a collection of associated files.
    /// </summary>
    public sealed class PdfAssociatedFileCollection : PdfOptionalCollection<PdfFileSpecification>
    {
        /// <summary>
        /// Called when Clear runs and when a removal leaves the array empty. ClearItems does
        /// nothing else.
        /// </summary>
        private readonly Action onEmptyArray;

        private readonly Func<PdfArray> collectionGetter;

        internal PdfAssociatedFileCollection(Func<PdfArray> getter,
                                             Func<PdfBasicCollection> get,
                                             Action onEmptyArray) :
            base(getter, get)
        {
            this.collectionGetter = getter;
            this.onEmptyArray = onEmptyArray;
        }

        /// <summary>
        /// Not supported for this collection.
        /// </summary>
        internal override PdfBasicCollection GetCollection() => throw new NotSupportedException();

        /// <summary>
        /// Snapshots the version and the array count. A change made through this collection, or
        /// directly to the array, fails the next step instead of yielding shifted items.
        /// </summary>
        private protected override IEnumerable<PdfFileSpecification> EnumerateItems()
        {
            // With no array present, enumeration yields nothing.
            if (collectionGetter() is PdfArray array)
            {
                int startVersion = version;
                int startCount = array.Count;
                for (int i = 0; i < startCount; i++)
                {
                    if (startVersion != version || startCount != array.Count)
                        throw ExceptionFactory.CollectionModified();
                    // Each entry must resolve to a dictionary.
                    yield return PdfFileSpecification.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(array, i, new[] { PdfBasicObjectType.Dictionary }));
                }
            }
        }

        private protected override PdfFileSpecification GetItem(int index)
        {
            // With no array, every index is out of range.
            if (collectionGetter() is not PdfArray array)
                throw new ArgumentOutOfRangeException(nameof(index));

            return PdfFileSpecification.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(array, index, new[] { PdfBasicObjectType.Dictionary }));
        }

        private protected override void AddItem(PdfFileSpecification value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            // When no array exists yet, GetBasicCollection supplies one before the first item is
            // added.
            if (collectionGetter() is not PdfArray array)
                array = (PdfArray)GetBasicCollection();

            // The array stores the dictionary's indirect reference, not the dictionary itself.
            array.Add(value.GetDictionary().Indirect);
        }

        private protected override void InsertItem(int index, PdfFileSpecification value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            if (collectionGetter() is not PdfArray array)
            {
                // Without an array, only index 0 is a valid insertion point.
                if (index != 0)
                    throw new ArgumentOutOfRangeException(nameof(index));

                array = (PdfArray)GetBasicCollection();
            }

            array.Insert(index, value.GetDictionary().Indirect);
        }

        private protected override void RemoveItemAt(int index)
        {
            PdfArray array = (PdfArray)collectionGetter();
            if (array == null)
                throw new ArgumentOutOfRangeException(nameof(index));

            array.RemoveAt(index);
            // An emptied array goes to onEmptyArray rather than being kept.
            if (array.Count == 0)
                onEmptyArray.Invoke();
        }

        private protected override void ClearItems() => onEmptyArray.Invoke();

        #region Methods

        /// <summary>
        /// Creates empty embedded file with <see cref="PdfAssociatedFileRelationshipType"/> and name given and adds it to the current collection.
        /// </summary>
        /// <param name="associatedRelationshipType">The relationship type of the new file.</param>
        /// <param name="fileSpecificationName">The name of the new file.</param>
        /// <param name="mediaType">The IANA media type of the embedded file's content.</param>
        /// <param name="embeddedFiles">Collection into which the new file would be added in sorted order as a new named key-value pair.</param>
        /// <returns></returns>
        public PdfFileSpecification AddEmpty(PdfAssociatedFileRelationshipType associatedRelationshipType, string fileSpecificationName, string mediaType = null, PdfEmbeddedFileSpecificationTree embeddedFiles = null)
        {
            PdfFileSpecification fileSpecification;

            // When a tree is given, its AddEmpty handles naming, and the name check below is
            // skipped.
            if (embeddedFiles != null)
                fileSpecification = embeddedFiles.AddEmpty(fileSpecificationName).Value;
            else
            {
                if (string.IsNullOrEmpty(fileSpecificationName))
                    throw new ArgumentNullException(nameof(fileSpecificationName));

                fileSpecification = PdfFileSpecification.CreateEmpty();
                fileSpecification.SetEmbeddedFile();
                fileSpecification.Name = fileSpecificationName;
            }

            fileSpecification.AssociatedRelationshipType = associatedRelationshipType;
            if (mediaType != null) // We do not need to set the Subtype property to the file, if users do not ask to
                fileSpecification.EmbeddedFile.MediaType = mediaType;

            // Add also increments the version, which invalidates running enumerations.
            Add(fileSpecification);

            return fileSpecification;
        }

        /// <summary>
        /// Creates embedded file with <see cref="PdfAssociatedFileRelationshipType"/> and from file with path given and adds it to the current collection.
        /// </summary>
        /// <param name="associatedRelationshipType">The relationship type of the new file.</param>
        /// <param name="filePath">Path to the new file.</param>
        /// <param name="mediaType">The IANA media type of the embedded file's content.</param>
        /// <param name="embeddedFiles">Collection into which the new file would be added in sorted order as a new named key-value pair.</param> 
        /// <returns></returns>
        public PdfFileSpecification Add(PdfAssociatedFileRelationshipType associatedRelationshipType, string filePath, string mediaType = null, PdfEmbeddedFileSpecificationTree embeddedFiles = null)
        {
            PdfFileSpecification fileSpecification;

            // Passing a tree creates the specification through that tree. Either way it is added
            // to this collection.
            if (embeddedFiles != null)
                fileSpecification = embeddedFiles.Add(filePath).Value;
            else
                fileSpecification = PdfFileSpecification.CreateFromFile(filePath);

            fileSpecification.AssociatedRelationshipType = associatedRelationshipType;
            if (mediaType != null) // We do not need to set the Subtype property to the file, if users do not ask to
                fileSpecification.EmbeddedFile.MediaType = mediaType;

            Add(fileSpecification);

            return fileSpecification;
        }

        #endregion
    }
}
