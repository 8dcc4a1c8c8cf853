using System;
using SautinSoft.Pdf.Objects;

using SautinSoft.Pdf.Filters;

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents a PDF form XObject.
    /// </summary>
    public sealed class PdfForm : PdfExternalObject
    {
        /// <summary>
        /// Cached content. It is rebuilt when the form's Resources dictionary is no longer the one
        /// it was built from.
        /// </summary>
        private PdfContent _content;

        /// <summary>
        /// Creates a new instance of the <see cref="PdfForm"/> class wrapping the specified PDF object.
        /// </summary>
        /// <param name="baseObject">The PDF object used as a base.</param>
        private PdfForm(PdfDictionary baseObject)
            : base(baseObject)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="PdfForm"/> class.
        /// </summary>
        /// <param name="document">The PDF document which will contain the form.</param>
        /// <param name="size">The size of the form. This value translates to the <see cref="BoundingBox"/> property.</param>
        public PdfForm(PdfDocument document, PdfSize size)
            : this(PdfStream.Create().Dictionary)
        {
            // The chained constructor has already created the base stream before this check runs.
            if (document == null)
                throw new ArgumentNullException("document");

            ((PdfDictionary)GetBaseObject()).Stream.ToIndirect(true).SetDocument(document);

            var baseDictionary = this.GetDictionary();
            // FlateDecode is added to the stream's filter list, so content written to this form is
            // stored compressed.
            baseDictionary.Stream.Filters.AddFilter(PdfFilterType.FlateDecode);
            baseDictionary[PdfName.Type] = PdfName.XObject;
            baseDictionary[PdfName.Subtype] = PdfName.Form;
            // An empty Resources dictionary is set so that the Content property returns content
            // instead of null for a new form.
            baseDictionary[PdfName.Resources] = PdfDictionary.Create();

            // The box starts at the origin. For example, a size of 200 x 100 gives the BBox array
            // [0 0 200 100].
            SetBoundingBox(0, 0, size.Width, size.Height);
        }

        /// <summary>
        /// Gets or sets the coordinates of the form's bounding box, limiting drawing.
        /// </summary>
        public PdfRectangle BoundingBox
        {
            get
            {
                return PdfRectangle.FromArray(
                    (PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.BBox, new[] { PdfBasicObjectType.Array }));
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("BoundingBox");

                this.GetDictionary()[PdfName.BBox] = PdfObjectExtensions2.AdoptContainer(
                    value.GetCollection(),
                    ((PdfBasicContainer)GetBaseObject()).GetDocument()).MakeIndirect(false);
            }
        }

        /// <summary>
        /// Sets the <see cref="BoundingBox"/> value.
        /// </summary>
        /// <param name="left">The X coordinate of the box's left edge.</param>
        /// <param name="bottom">The Y coordinate of the box's bottom edge.</param>
        /// <param name="right">The X coordinate of the box's right edge.</param>
        /// <param name="top">The Y coordinate of the box's top edge.</param>
        public void SetBoundingBox(double left, double bottom, double right, double top)
        {
            // The four values are two corners, not an origin and a size. For example, (10, 20,
            // 110, 70) describes a box 100 wide and 50 high.
            this.GetDictionary()[PdfName.BBox] = PdfArray.Create(
                PdfNumber.Create(left),
                PdfNumber.Create(bottom),
                PdfNumber.Create(right),
                PdfNumber.Create(top));
        }

        /// <summary>
        /// Gets or sets a transform which maps form coordinates to the coordinate system of the printed content.
        /// </summary>
        public PdfMatrix Transform
        {
            get
            {
                // A missing or non-array Matrix entry is read as the identity transform.
                if (DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Matrix, true, new[] { PdfBasicObjectType.Array }) is PdfArray transformArray)
                    return PdfMatrix.FromArray(transformArray);

                return PdfMatrix.Identity;
            }
            set
            {
                // Identity is stored by removing the entry rather than writing it. The getter
                // returns identity when the entry is missing, so reading the value back still
                // gives identity.
                if (value == PdfMatrix.Identity)
                {
                    this.GetDictionary().Remove(PdfName.Matrix);
                    return;
                }

                // The entries are written in the order M11 M12 M21 M22 OffsetX OffsetY.
                this.GetDictionary()[PdfName.Matrix] = PdfArray.Create(
                    PdfNumber.Create(value.M11),
                    PdfNumber.Create(value.M12),
                    PdfNumber.Create(value.M21),
                    PdfNumber.Create(value.M22),
                    PdfNumber.Create(value.OffsetX),
                    PdfNumber.Create(value.OffsetY));
            }
        }

        /// <summary>
        /// Copies the <see cref="PdfResources"/> dictionary from another PDF element.
        /// </summary>
        /// <param name="resourcesProvider">The element which provides the resources.</param>
        public void SetResources(PdfContent resourcesProvider)
        {
            // The provider's resources are cloned, not shared, so later edits on either side do
            // not reach the other.
            this.GetDictionary()[PdfName.Resources] = resourcesProvider.GetContext().GetDictionary().Clone(true);
        }

        internal PdfResources GetResources()
        {
            // Returns null when the form has no Resources dictionary.
            if (DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Resources, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary valueDictionary)
            {
                return PdfResources.FromDictionary(valueDictionary);
            }

            return null;
        }

        /// <summary>
        /// Gets the size of the form, as defined by the <see cref="BoundingBox"/> property.
        /// </summary>
        public PdfSize Size => new PdfSize(BoundingBox.Width, BoundingBox.Height);

        /// <summary>
        /// Gets the content assigned to the form.
        /// </summary>
        public PdfContent Content
        {
            get
            {
                var resources = this.GetResources();
                // Without resources the cache is cleared as well, so stale content is never
                // returned.
                if (resources == null)
                    return _content = null;

                // Content is rebuilt when a different resources dictionary is in place, for
                // example after SetResources.
                if (_content == null || _content.GetContext() != resources)
                    _content = PdfContent.CreateFromForm(this, new ContentScope(), false, resources);

                return _content;
            }
        }

        public PdfContent GetContent(PdfContent resourcesProvider)
        {
            // Resources are taken from the provider first, then from the form, then an empty set
            // is used. The result is never cached, so each call builds new content.
            PdfResources resources = resourcesProvider?.GetContext() ?? GetResources() ?? PdfResources.Empty;
            return PdfContent.CreateFromForm(this, new ContentScope(), true, resources);
        }

        /// <summary>
        /// Returns an instance of the PdfForm class wrapping the specifed stream object.
        /// </summary>
        internal static PdfForm FromStream(PdfStream baseStream)
        {
            return PdfObjectExtensions.GetOrCreate(baseStream.Dictionary, () => new PdfForm(baseStream.Dictionary));
        }
    }
}
