/*
 * Wraps a PDF annotation dictionary and exposes its Rect, flag bits, page link, appearance and
 * associated files. All reads and writes go through the shared container dictionary, which the
 * constructor ties to this object as owner. FromDictionary chooses the concrete wrapper from the
 * Subtype name, and CopyFrom is how derived types carry common entries over from an annotation
 * owned by another document.
 */
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;
using System;
using System.Runtime.CompilerServices;

namespace SautinSoft.Pdf.Annotations
{
    public abstract partial class PdfAnnotation : PdfObject
    {
        public abstract PdfAnnotationType AnnotationType { get; }

        private protected PdfAppearance appearance2;

        /// <summary>
        /// The annotation dictionary itself. Every property reads from it and writes to it
        /// directly, with no cached copies.
        /// </summary>
        private protected readonly PdfDictionary container;

        private readonly PdfAssociatedFileCollection associatedFiles;

        private protected PdfAnnotation(PdfDictionary dictionary)
        {
            this.container = dictionary;
            this.container.SetOwner((PdfObject)this);
            // The collection receives three callbacks instead of the array itself: one reads the
            // current AF array, one creates and stores a new empty AF array, and one removes the
            // AF entry.
            this.associatedFiles = new PdfAssociatedFileCollection(new Func<PdfArray>(this.GetAssociatedFilesArray), new Func<PdfBasicCollection>(this.AddAssociatedFilesArray), new Action(this.RemoveAssociatedFilesArray));
        }

        [SpecialName]
        internal override PdfBasicCollection GetCollection()
        {
            return (PdfBasicCollection)this.container;
        }

        public PdfAppearance Appearance => this.appearance2;

        public PdfAssociatedFileCollection AssociatedFiles => this.associatedFiles;

        public PdfRectangle Bounds
        {
            get
            {
                // The Rect array is converted to a rectangle each time this is read, so later
                // edits to the dictionary show up here.
                return PdfRectangle.FromArray((PdfArray)DictionaryChain.GetEntryResolved(this.container, PdfName.Rect, new PdfBasicObjectType[] { PdfBasicObjectType.Array }));
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(StringLookup.Get(-1718231458));
                }
                // The rectangle's array is adopted into this annotation's document before it is
                // stored under Rect. The appearance's BeginInit is called only after the new Rect
                // is in place.
                this.container[PdfName.Rect] = PdfObjectExtensions2.AdoptContainer(value.GetCollection(), this.GetCollection().GetDocument()).MakeIndirect(false);
                this.appearance2.BeginInit();
            }
        }

        public bool Locked
        {
            get
            {
                // Bit 128 of the F flags is the PDF Locked flag. A missing F counts as
                // PdfInteger.Zero2.
                return (DictionaryChain.GetEntryOrDefault<PdfInteger>(this.container, PdfName.F, PdfInteger.Zero2).Value & 128) != 0;
            }
            set
            {
                int val = DictionaryChain.GetEntryOrDefault<PdfInteger>(this.container, PdfName.F, PdfInteger.Zero2).Value;
                // Only bit 128 changes: -129 is ~128, so the other flag bits stay as they were.
                // Unlike SetFlag, this writes F even when the result is 0.
                this.container[PdfName.F] = SautinSoft.Pdf.Objects.PdfInteger.Create(value ? val | 128 : val & -129);
            }
        }

        public PdfPage Page
        {
            get
            {
                // Returns null when P is missing or resolves to something other than a dictionary.
                // Otherwise a page wrapper is built from the dictionary.
                PdfDictionary dictionary = DictionaryChain.GetResolvedEntry(this.container, PdfName.P, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                if (dictionary == null)
                {
                    return (PdfPage)null;
                }
                return PdfPage.CreateFromDictionary(dictionary);
            }
        }

        internal bool HasFlag(int flag)
        {
            // Example: with F = 132 (128 | 4), HasFlag(4) and HasFlag(128) are true and HasFlag(2)
            // is false.
            return (DictionaryChain.GetEntryOrDefault<PdfInteger>(this.container, PdfName.F, PdfInteger.Zero2).Value & flag) != 0;
        }

        internal void SetFlag(bool value, int flag)
        {
            int num = DictionaryChain.GetEntryOrDefault<PdfInteger>(this.container, PdfName.F, PdfInteger.Zero2).Value;
            // Sets or clears only the bits in flag. Example: F = 6, SetFlag(false, 2) gives 4.
            int flags = value ? num | flag : num & ~flag;
            if (flags == 0)
            {
                // A result of 0 removes the F entry, so an annotation with no flags set has no F
                // entry at all.
                this.container.Remove(PdfName.F);
                return;
            }
            this.container[PdfName.F] = SautinSoft.Pdf.Objects.PdfInteger.Create(flags);
        }

        internal virtual void OnPrepare()
        {
        }

        /// <summary>
        /// Copies Subtype, Rect, Contents, F, AP, AS, Border and C from oldAnnot, each only when
        /// present and of the expected kind. Arrays and dictionaries are first adopted into this
        /// annotation's document. Names, strings and integers are assigned as they are.
        /// </summary>
        private protected virtual void CopyFrom(
          PdfAnnotation oldAnnot)
        {
            PdfDocument pdfDocument = this.GetDictionary().GetDocument();
            PdfDictionary dictionary = oldAnnot.GetDictionary();
            PdfName pdfName = DictionaryChain.GetEntryResolved(dictionary, PdfName.Subtype, true, new PdfBasicObjectType[] { PdfBasicObjectType.Name }) as PdfName;
            if (pdfName != null)
                this.GetDictionary()[PdfName.Subtype] = pdfName;
            PdfArray pdfArray1 = DictionaryChain.GetEntryResolved(dictionary, PdfName.Rect, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
            if (pdfArray1 != null)
                this.GetDictionary()[PdfName.Rect] = PdfObjectExtensions2.AdoptContainer((PdfBasicContainer)pdfArray1, pdfDocument).MakeIndirect(false);
            PdfString pdfString = DictionaryChain.GetEntryResolved(dictionary, PdfName.Contents, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
            if (pdfString != null)
                this.GetDictionary()[PdfName.Contents] = pdfString;
            // The lookup allows any number, but the PdfInteger cast means only integer F values
            // are copied.
            PdfInteger pdfInteger = DictionaryChain.GetEntryResolved(dictionary, PdfName.F, true, new PdfBasicObjectType[] { PdfBasicObjectType.Number }) as PdfInteger;
            if (pdfInteger != null)
                this.GetDictionary()[PdfName.F] = pdfInteger;
            PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(dictionary, PdfName.AP, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
            if (pdfDictionary != null)
                this.GetDictionary()[PdfName.AP] = PdfObjectExtensions2.AdoptContainer((PdfBasicContainer)pdfDictionary, pdfDocument).MakeIndirect(false);
            PdfName pdfName1 = DictionaryChain.GetEntryResolved(dictionary, PdfName.AS, true, new PdfBasicObjectType[] { PdfBasicObjectType.Name }) as PdfName;
            if (pdfName1 != null)
                this.GetDictionary()[PdfName.AS] = pdfName1;
            PdfArray pdfArray2 = DictionaryChain.GetEntryResolved(dictionary, PdfName.Border, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
            if (pdfArray2 != null)
                this.GetDictionary()[PdfName.Border] = PdfObjectExtensions2.AdoptContainer((PdfBasicContainer)pdfArray2, pdfDocument).MakeIndirect(false);
            PdfArray pdfArray3 = DictionaryChain.GetEntryResolved(dictionary, PdfName.C, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
            if (pdfArray3 != null)
                this.GetDictionary()[PdfName.C] = PdfObjectExtensions2.AdoptContainer((PdfBasicContainer)pdfArray3, pdfDocument).MakeIndirect(false);
        }

        /// <summary>
        /// The base version returns null, so cloning to another document gives null unless a
        /// derived type overrides this.
        /// </summary>
        internal virtual PdfAnnotation CloneFor(
          PdfDocument document)
        {
            return (PdfAnnotation)null;
        }

        public void SetBounds(double width, double height)
        {
            // Both SetBounds overloads go through the Bounds setter, so they share its null check,
            // document adoption and appearance call.
            this.Bounds = PdfRectangle.FromSize(new PdfSize(width, height));
        }

        public void SetBounds(double left, double bottom, double right, double top)
        {
            this.Bounds = PdfRectangle.FromCoordinates(left, bottom, right, top);
        }

        private SautinSoft.Pdf.Objects.PdfArray GetAssociatedFilesArray()
        {
            return (SautinSoft.Pdf.Objects.PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.AF, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array });
        }

        /// <summary>
        /// Stores a new empty array under AF, replacing any existing entry, and returns it so the
        /// associated-files collection can add to it.
        /// </summary>
        private SautinSoft.Pdf.Objects.PdfBasicCollection AddAssociatedFilesArray()
        {
            PdfArray pdfArray = PdfArray.Create();
            this.GetDictionary()[PdfName.AF] = (PdfBasicContainer)pdfArray;
            return (PdfBasicCollection)pdfArray;
        }

        private void RemoveAssociatedFilesArray()
        {
            this.GetDictionary().Remove(PdfName.AF);
        }

        internal static PdfAnnotation FromDictionary(PdfDictionary dictionary)
        {
            // Checks run in order: Widget becomes a form field, then Link and FileAttachment. Any
            // other subtype is tried with SubtypedAnnotation, and if that returns null the
            // fallback factory is used.
            SautinSoft.Pdf.Objects.PdfName subtype = (SautinSoft.Pdf.Objects.PdfName)DictionaryChain.GetEntryResolved(dictionary, SautinSoft.Pdf.Objects.PdfName.Subtype, new SautinSoft.Pdf.Objects.PdfBasicObjectType[] { SautinSoft.Pdf.Objects.PdfBasicObjectType.Name });
            if (SautinSoft.Pdf.Objects.PdfName.Widget.Equals(subtype))
            {
                return SautinSoft.Pdf.Forms.PdfField.FromDictionary(dictionary);
            }
            if (SautinSoft.Pdf.Objects.PdfName.Link.Equals(subtype))
            {
                return SautinSoft.Pdf.Annotations.PdfLinkAnnotation.FromDictionary(dictionary);
            }
            if (SautinSoft.Pdf.Objects.PdfName.FileAttachment.Equals(subtype))
            {
                return SautinSoft.Pdf.Annotations.PdfFileAttachmentAnnotation.FromDictionary(dictionary);
            }
            SubtypedAnnotation subtypedAnnotation = SubtypedAnnotation.FromDictionary(dictionary);
            if (subtypedAnnotation != null)
            {
                return subtypedAnnotation;
            }
            return FallbackAnnotationFactory.FromDictionary(dictionary);
        }
    }
}
