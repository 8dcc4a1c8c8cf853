using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Annotations
{
    /// <summary>
    /// Represents a collection of annotations.
    /// </summary>
    public sealed class PdfAnnotationCollection : PdfOptionalCollection<PdfAnnotation>
    {
        /// <summary>
        /// The page whose Annots array holds the annotations.
        /// </summary>
        private readonly PdfPage Z;

        internal PdfAnnotationCollection(PdfPage page)
            : base(() => DictionaryChain.GetEntryResolved(page.GetDictionary(), PdfName.Annots, true, new[] { PdfBasicObjectType.Array }) as PdfArray,
                   () =>
                   {
                       var array = PdfArray.Create();
                       page.GetDictionary()[PdfName.Annots] = array;
                       return array;
                   })
        {
            this.Z = page;
        }

        /// <summary>
        /// Yields nothing when there is no annotation array.
        /// </summary>
        private protected override IEnumerable<PdfAnnotation> EnumerateItems()
        {
            var array = GetCollection() as PdfArray;
            if (array == null)
                yield break;
            // Captures dcj and the array length. If either changes between yields, the next step
            // throws rather than returning a shifted or stale item.
            int version = dcj;
            int count = array.Count;
            for (int index = 0; index < count; index++)
            {
                if (version != dcj || count != array.Count)
                    throw ExceptionFactory.hgn();
                yield return PdfAnnotation.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(array, index, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }));
            }
        }

        /// <summary>
        /// With no array, every index is out of range, including 0.
        /// </summary>
        private protected override PdfAnnotation GetItem(int index)
        {
            PdfArray array = PdfObjectExtensions.GetArray(this);
            if (array == null)
                throw new ArgumentOutOfRangeException(StringLookup.Z(-1718231445));
            return PdfAnnotation.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(array, index, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }));
        }

        private protected override void AddItem(PdfAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException(StringLookup.Z(-1718231440));
            // An annotation that already has a page cannot be added again, so one dictionary is
            // never listed in two annotation arrays.
            if (annotation.Page != null)
                throw ExceptionFactory.hge(new object[] { StringLookup.Z(-1718231427), StringLookup.Z(-1718231535) });
            PdfArray pdfArray = this.GetCollection() as PdfArray;
            if (pdfArray == null)
            {
                // The array is created only on the first add.
                pdfArray = (PdfArray)this.GetBasicCollection();
            }
            pdfArray.Add(annotation.GetDictionary().MakeIndirect(true));
            // The P back-reference is written only after the array has accepted the item, so a
            // failed add leaves P unset.
            annotation.GetDictionary()[PdfName.P] = this.Z.GetDictionary().MakeIndirect(true);
        }

        private protected override void InsertItem(int index, PdfAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException(StringLookup.Z(-1718231501));
            if (annotation.Page != null)
                throw ExceptionFactory.hge(new object[] { StringLookup.Z(-1718231427), StringLookup.Z(-1718231535) });
            PdfArray pdfArray = this.GetCollection() as PdfArray;
            if (pdfArray == null)
            {
                // With no array yet, the only valid insert position is 0.
                if (index != 0)
                    throw new ArgumentOutOfRangeException(StringLookup.Z(-1718231496));
                pdfArray = (PdfArray)this.GetBasicCollection();
            }
            pdfArray.Insert(index, annotation.GetDictionary().MakeIndirect(true));
            annotation.GetDictionary()[PdfName.P] = this.Z.GetDictionary().MakeIndirect(true);
        }

        private protected override void RemoveItemAt(int index)
        {
            // The annotation is fetched before removal, because the index no longer refers to it
            // afterwards.
            PdfAnnotation annotation = base[index];
            // Clears the P back-reference set on add, so the annotation can be added to a
            // collection again.
            annotation.GetDictionary().Remove(PdfName.P);
            PdfArray array = PdfObjectExtensions.GetArray(this);
            array.RemoveAt(index);
            // An empty Annots entry is dropped from the owner's dictionary; the next add creates
            // it again.
            if (array.Count == 0)
                this.Z.GetDictionary().Remove(PdfName.Annots);
            PdfField field;
            if ((field = annotation as PdfField) != null)
            {
                field.EnsureFieldEntries();
                if (field is PdfSignatureField)
                    this.Z.GetDictionary().GetDocument().Form.SetSignatureFlags(0);
            }
        }

        /// <summary>
        /// Appends a link annotation to the collection.
        /// </summary>
        /// <param name="left">X-coordinate of the lower-left corner of the annotation rectangle.</param>
        /// <param name="bottom">Y-coordinate of the lower-left corner of the annotation rectangle.</param>
        /// <param name="width">Width of the annotation rectangle.</param>
        /// <param name="height">Height of the annotation rectangle.</param>
        /// <returns>
        /// The appended link annotation.
        /// </returns>
        public PdfLinkAnnotation AddLink(double left, double bottom, double width, double height)
        {
            PdfRectangle bounds = PdfRectangle.FromOriginAndSize(left, bottom, new Content.PdfSize(width, height));
            PdfLinkAnnotation annotation = PdfLinkAnnotation.Create();
            // The annotation is added before its bounds and appearance are set.
            Add(annotation);
            annotation.Bounds = bounds;
            // A width of 0 draws no border; the blue colour and solid style are only recorded.
            annotation.Appearance.BorderWidth = 0;
            annotation.Appearance.BorderColor = Content.PdfColors.Blue;
            annotation.Appearance.BorderStyle = PdfBorderStyle.Solid;
            annotation.Appearance.Refresh();
            return annotation;
        }

        /// <summary>
        /// Appends an empty file attachment annotation to the collection, and opens it for writing.
        /// </summary>
        /// <param name="left">X-coordinate of the lower-left corner of the annotation rectangle.</param>
        /// <param name="bottom">Y-coordinate of the lower-left corner of the annotation rectangle.</param>
        /// <param name="fileSpecificationName">The file specification name, e.g. "Contract42.pdf"</param>
        /// <returns>
        /// The appended file attachment annotation.
        /// </returns>
        public PdfFileAttachmentAnnotation AddEmptyFileAttachment( double left, double bottom, string fileSpecificationName)
        {
            // The zero size is temporary. When the appearance is prepared, the bounds are resized
            // to the icon, keeping this lower-left corner.
            PdfRectangle bounds = PdfRectangle.FromOriginAndSize(left, bottom, new Content.PdfSize(0, 0));
            PdfFileAttachmentAnnotation annotation = PdfFileAttachmentAnnotation.CreateFileAttachment();
            annotation.Subject = StringLookup.Z(-1718231355);
            Add(annotation);
            annotation.SetFlag(true, 28);
            annotation.Bounds = bounds;
            annotation.SetFile(fileSpecificationName).SetEmbeddedFile();
            annotation.Appearance.Icon = PdfFileAttachmentIcon.Paperclip;
            // This colour becomes the icon fill. See OnPrepare for how it is scaled to 0–255.
            annotation.Appearance.Color = new Content.PdfColor(Content.Colors.PdfColorSpace.DeviceRGB, 0.25, 0.3333282470703125, 1);
            annotation.Appearance.Refresh();
            return annotation;
        }

        /// <summary>
        /// Adds a file attachment annotation to the collection.
        /// </summary>
        /// <param name="left">X-coordinate of the lower-left corner of the annotation rectangle.</param>
        /// <param name="bottom">Y-coordinate of the lower-left corner of the annotation rectangle.</param>
        /// <param name="filePath">The file to add to the PDF document as attachment</param>
        /// <returns>
        /// The appended file attachment annotation.
        /// </returns>
        public PdfFileAttachmentAnnotation AddFileAttachment( double left, double bottom, string filePath)
        {
            PdfRectangle bounds = PdfRectangle.FromOriginAndSize(left, bottom, new Content.PdfSize(0, 0));
            // The specification is created first, so if it fails for the given path, nothing has
            // been added to the collection.
            PdfFileSpecification specification = PdfFileSpecification.CreateFromFile(filePath);
            PdfFileAttachmentAnnotation annotation = PdfFileAttachmentAnnotation.CreateFileAttachment();
            annotation.Subject = StringLookup.Z(-1718231355);
            Add(annotation);
            annotation.SetFlag(true, 28);
            annotation.Bounds = bounds;
            annotation.AssignFileSpecification(specification);
            annotation.Appearance.Icon = PdfFileAttachmentIcon.Paperclip;
            annotation.Appearance.Color = new Content.PdfColor(Content.Colors.PdfColorSpace.DeviceRGB, 0.25, 0.3333282470703125, 1);
            annotation.Appearance.Refresh();
            return annotation;
        }
    }
}
