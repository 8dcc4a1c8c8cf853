using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Content.Text;

using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents form content on a PDF page.
    /// </summary>
    public sealed class PdfFormContent : PdfVisualContentElement
    {
        private PdfExternalObject _form;
        private PdfContent _contents;
        /// <summary>
        /// Hash of the form stream's encoded bytes, used to detect edits made since _contents was
        /// built.
        /// </summary>
        private int _contentsChecksum;

        internal PdfFormContent(PdfDocument document, PdfExternalObject form = null)
            : base(document, null)
        {
            _form = form;
        }

        /// <summary>
        /// Gets the type of this element.
        /// </summary>
        public override PdfContentElementType ElementType => PdfContentElementType.Form;

        /// <summary>
        /// Gets the element's bounds.
        /// </summary>
        public override PdfQuad Bounds => (Form.Transform * Transform).Transform(PdfQuad.FromRectangle(Form.BoundingBox));

        /// <summary>
        /// Gets or sets the form assigned to the content object.
        /// </summary>
        public PdfForm Form
        {
            get
            {
                // Null when the assigned external object is not a form.
                return _form as PdfForm;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Form");

                NotifyChanged();

                // The stream is adopted into this element's document, so a form from another
                // document can be assigned.
                _form = PdfForm.FromStream((PdfStream)PdfObjectExtensions2.AdoptContainer(value.GetDictionary().Stream, GetDocument()));
            }
        }

        /// <summary>
        /// Gets the content define within the contained <see cref="Form"/> instance.
        /// </summary>
        public PdfContent Content
        {
            get
            {
                if (Form == null)
                {
                    _contents = null;
                }
                else
                {
                    int checksum;
                    // The encoded bytes are hashed, so the stream is not decoded. Any change to
                    // the bytes forces a rebuild.
                    using (var stream = Form.GetDictionary().Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Encoded))
                    {
                        checksum = HashCombiner.ComputeHash(stream, null);
                    }
                    {
                        // When the form has no resources, those of the enclosing content are used.
                        // Last() throws if EnumerateElements yields nothing.
                        PdfResources resources = Form.GetResources() ?? ((PdfContent)EnumerateElements(false).Last()).GetContext();

                        // A rebuild happens on the first read, or when the stream bytes, this
                        // element's format, or the resources instance has changed.
                        if (_contents == null ||
                            checksum != _contentsChecksum ||
                            GetFormat().Equals(_contents.GetFormat()) == false ||
                            _contents.GetContext() != resources)
                        {
                            var format = GetFormat().GetPathFormat();
                            // The transform is reset so the form's content is not also moved by
                            // this element's transform. Execute applies that transform separately.
                            format.Transform = PdfMatrix.Identity;
                            _contents = PdfContent.CreateFromForm(Form, format, true, resources);
                            _contentsChecksum = checksum;
                        }
                    }
                }
                return _contents;
            }
        }

        private void FlattenGroup(PdfContentElementCollection srcCollection,
            PdfContentElementCollection dstCollection,
            PdfMatrix formMatrix, 
            bool flattenForms,
            Action<PdfTextContent, PdfTextContent> visualTextEdit)
        {
            // Loop through elements of the original contents collection
            foreach (var element in srcCollection)
            {
                if (element is PdfContentGroup sourceGroup)
                {
                    PdfContentGroup dstGroup = dstCollection.AddClone(sourceGroup) as PdfContentGroup;
                    // The clone brings copies of the group's elements; the call below copies them
                    // again one by one, so the clone starts empty.
                    dstGroup.Elements.Clear();

                    // Since we are copying a group of other elements, we need to
                    // combine this group's transform matrix with the form's one 
                    // for proper positioning on the page, hence Transform = Transform * matrix.
                    dstGroup.Transform = dstGroup.Transform * formMatrix;

                    // Recursively call this routine to process nested elements
                    FlattenGroup(sourceGroup.Elements, dstGroup.Elements, PdfMatrix.Identity, flattenForms, visualTextEdit);
                }
                else if (element is PdfFormContent nestedForm && flattenForms)
                {
                    // When flattenForms is set, a nested form becomes a group clipped to its
                    // bounding box, with its content copied inside.
                    PdfContentGroup dstGroup = dstCollection.AddGroup();
                    dstGroup.Format = nestedForm.Format;

                    // The nested form's content is clipped by its own bounding box.
                    dstGroup.Transform = nestedForm.Transform * formMatrix;
                    PdfPathContent rect = dstGroup.Elements.AddPath();
                    var bbox = nestedForm.Form.BoundingBox;
                    rect.AddRectangle(bbox.Left, bbox.Bottom, bbox.Width, bbox.Height);
                    rect.Format.Clip.IsApplied = true;
                    rect.Transform = nestedForm.Form.Transform;

                    PdfContent nestedFormContent = nestedForm.Content;
                    if (nestedFormContent != null)
                    {
                        FlattenGroup(nestedFormContent.Elements, dstGroup.Elements, nestedForm.Form.Transform, flattenForms, visualTextEdit);
                    }
                }
                else
                {
                    // Clones that are not visual elements come back as null and get no transform.
                    PdfVisualContentElement copiedElement = dstCollection.AddClone(element) as PdfVisualContentElement;
                    if (copiedElement != null)
                    {
                        copiedElement.Transform = copiedElement.Transform * formMatrix;

                        // Handle text edits
                        if (copiedElement is PdfTextContent copiedText)
                        {
                            var sourceText = (PdfTextContent)element;

                            // The font and size are set again explicitly, so the copy keeps the
                            // source font in its new collection.
                            var sourceFont = sourceText.Format.Text.GetFont(out double size);
                            if (sourceFont != null)
                                copiedText.Format.Text.SetFont(sourceFont, size);

                            // The callback runs after the font is set, so it sees the copy's final
                            // font.
                            visualTextEdit?.Invoke(sourceText, copiedText);
                        }
                    }
                }
            }
        }

        internal PdfContentGroup BuildFlattenedGroup(bool recursive, Action<PdfTextContent, PdfTextContent> visualTextEdit)
        {
            // Flattening needs a parent collection to insert the group into and remove this
            // element from.
            if (Collection == null)
                throw new InvalidOperationException(Resources.Strings.PdfFormContent_FlattenOrphan);

            PdfContent parentContent = null;

            if (EnumerateElements(false).LastOrDefault() is PdfContent lastContent)
            {
                parentContent = lastContent;
                // Edit mode stays open through the whole flatten. At the end it is closed only
                // when the holder is not a page.
                parentContent.BeginEdit();
            }

            // Create the group which will hold all flattened elements.
            PdfContentGroup group = Collection.AddGroup(this);
            group.Format = this.Format;
            group.Transform = this.Transform;

            // Take the form's bounding box into account.
            PdfPathContent area = group.Elements.AddPath();
            var bbox = this.Form.BoundingBox;
            area.AddRectangle(bbox.Left, bbox.Bottom, bbox.Width, bbox.Height);
            area.Format.Clip.IsApplied = true;

            // The clip box gets the form matrix, which is the same matrix passed to FlattenGroup
            // for the content. This keeps the clip aligned with the copied elements.
            area.Transform = Form.Transform;

            // Process the form's contents and write everything into our new group.
            PdfContent formContent = Content;
            if (formContent != null)
            {
                // When recursive is false, nested forms are copied as form elements and not
                // unfolded.
                FlattenGroup(formContent.Elements, group.Elements, Form.Transform, recursive, visualTextEdit);
            }

            // Finally, remove this item.
            Collection.Remove(this);

            // Page content is left in edit mode here.
            if (parentContent != null && !(parentContent.GetHolder() is PdfPage))
                parentContent.EndEdit(false);

            return group;
        }

        /// <summary>
        /// Flattens the form's contents into a single <see cref="PdfContentGroup"/>, and returns this group.
        /// </summary>
        /// <returns>The new group which contains the form's contents.</returns>
        public PdfContentGroup Flatten(bool recursive = true) => BuildFlattenedGroup(recursive, null);

        internal override void Accept(IContentRenderer processor, PdfMatrix matrix)
        {
            // The element's own transform is applied before the incoming matrix.
            matrix = PdfMatrix.Multiply(Transform, matrix);
            processor.Visit(this, matrix);
        }

        internal override PdfContentElement CloneElement(PdfDocument document)
        {
            // The form stream is adopted into the target document. The clone shares that stream;
            // only the format and transform are copied below.
            var clippedForm = PdfExternalObject.Create((PdfStream)PdfObjectExtensions2.AdoptContainer(_form.GetDictionary().Stream, document));
            var formClone = new PdfFormContent(document, clippedForm);

            formClone.Format = this.Format;
            formClone.Transform = this.Transform;

            return formClone;
        }
    }
}
