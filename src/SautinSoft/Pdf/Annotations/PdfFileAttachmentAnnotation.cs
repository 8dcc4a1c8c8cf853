using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SautinSoft.Common;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Annotations
{
    /// <summary>
    /// Represents an annotation that associates an arbitrary digital object with a point in a document.
    /// </summary>
    /// <remarks>
    /// The annotation can hold files in its <c>File</c> field. Each file specification has the <c>Name</c> field.
    /// The <c>Name</c> doesn't necessarily point to a path-file in file system. It can be an arbitrary name.
    /// To link a file from OS file system, use the <see cref="P:SautinSoft.Pdf.Annotations.PdfFileAttachmentAnnotation.FilePath" /> property.
    /// <para>Associated file is like a file specification object, but allows you to include
    /// additional descriptive text (Contents).
    /// For example, you can determine a purpose for the associated file (Graph, Push Pin, Paperclip, Tag, Attachment).</para>
    /// </remarks>
    public sealed class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
    {
        private PdfFileAttachmentAnnotation(PdfDictionary dictionary)
            : base(dictionary)
        {
            appearance2 = new PdfFileAttachmentAppearance(this);
        }

        /// <summary>
        /// Gets the annotation type.
        /// </summary>
        /// <value>
        /// The type of the annotation, that is defined as <c>FileAttachment</c>.
        /// </value>
        public override PdfAnnotationType AnnotationType
        {
            get
            {
                return PdfAnnotationType.FileAttachment;
            }
        }

        /// <summary>
        /// Gets the file attachment annotation appearance.
        /// </summary>
        /// <value>
        /// The file attachment annotation appearance.
        /// </value>
        public PdfFileAttachmentAppearance Appearance
        {
            get
            {
                return (PdfFileAttachmentAppearance)appearance2;
            }
        }

        /// <summary>
        /// Gets or sets the description of the associated file. Normally, this is a plain-text string.
        /// </summary>
        /// <value>
        /// The description of the associated file.
        /// </value>
        /// <remarks>
        /// This property is synonym of the <see cref="P:SautinSoft.Pdf.Annotations.PdfMarkupAnnotation.Contents" /> property.
        /// </remarks>
        public string Description
        {
            get
            {
                PdfString @string = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Contents, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (@string == null)
                    return null;
                return @string.ToString();
            }
            set
            {
                // Null or empty removes Contents instead of storing an empty string.
                if (string.IsNullOrEmpty(value))
                    this.GetDictionary().Remove(PdfName.Contents);
                else
                    this.GetDictionary()[PdfName.Contents] = PdfString.Create(value);
            }
        }

        /// <summary>
        /// Gets the file specification. You can access it for reading or editing.
        /// </summary>
        /// <value>
        /// The file specification.
        /// </value>
        public PdfFileSpecification File
        {
            get
            {
                // Returns null when FS is a plain string, as FilePath's setter writes; only a
                // dictionary entry gives a specification.
                PdfDictionary dictionary = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.FS, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.String }) as PdfDictionary;
                if (dictionary == null)
                    return null;
                return PdfFileSpecification.FromDictionary(dictionary);
            }
        }

        internal void AssignFileSpecification(PdfFileSpecification specification)
        {
            if (specification == null)
                throw new ArgumentNullException(StringLookup.Z(-1718231418));
            // Replaces any previous FS entry and stores it as an indirect reference.
            this.GetDictionary()[PdfName.FS] = specification.GetDictionary().MakeIndirect(true);
        }

        /// <summary>
        /// Sets the file specification. You can edit its content.
        /// </summary>
        /// <param name="fileSpecificationName">Name of the file specification. Any file-like name can be set here.</param>
        /// <returns>
        /// File specification.
        /// </returns>
        public PdfFileSpecification SetFile(string fileSpecificationName)
        {
            PdfFileSpecification specification = PdfFileSpecification.CreateEmpty();
            specification.Name = fileSpecificationName;
            // Replaces any existing FS entry, whether it was a string or a dictionary.
            this.GetDictionary()[PdfName.FS] = specification.GetDictionary().MakeIndirect(true);
            appearance2.BeginInit();
            return specification;
        }

        /// <summary>
        /// Gets the full file path of the file described by this annotation.
        /// </summary>
        /// <value>
        /// The full path of the file, if it can be determined; <c>null</c>, if it can not (may be because of the embedded file).
        /// </value>
        public string FilePath
        {
            get
            {
                PdfBasicObject pdfBasicObject = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.FS, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.String });
                PdfString path = pdfBasicObject as PdfString;
                PdfDictionary dictionary;
                // A plain-string FS is the path itself; a dictionary FS gives its Name, which need
                // not be a real file path.
                if (path != null)
                {
                    return path.ToString();
                }
                else if ((dictionary = pdfBasicObject as PdfDictionary) != null)
                {
                    PdfFileSpecification specification = PdfFileSpecification.FromDictionary(dictionary);
                    return specification.Name;
                }
                return null;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(StringLookup.Z(-1718231405));
                }
                // Stores a plain string, replacing any specification dictionary, so File returns
                // null afterwards.
                this.GetDictionary()[PdfName.FS] = PdfString.Create(value);
            }
        }

        /// <summary>
        /// Builds the normal appearance from Icon, Color and Opacity. The icon forms are cached per
        /// document and shared between annotations with the same icon and colour.
        /// </summary>
        internal override void OnPrepare()
        {
            PdfDocument document1 = this.GetCollection().GetDocument();
            double quyh;
            double quyi;
            double quyj;
            // No colour means white, and a colour with no RGB form also falls back to white (1, 1,
            // 1).
            if (!this.Appearance.Color.GetValueOrDefault(PdfColors.White).TryGetRgb(out quyh, out quyi, out quyj))
                quyh = quyi = quyj = 1;
            PdfString name;
            string text;
            PdfSize size;
            int startElementInclusive;
            int endElementExclusive;
            switch (this.Appearance.Icon)
            {
                case PdfFileAttachmentIcon.Paperclip:
                    // The cache key holds each channel times 255, truncated. For example, 0.25,
                    // 0.3333282470703125, 1 gives 63, 84, 255.
                    name = PdfString.Create(string.Format(StringLookup.Z(-1718231400), (int)(quyh * byte.MaxValue), (int)(quyi * byte.MaxValue), (int)(quyj * byte.MaxValue)), PdfEncoding.UTF16BE, PdfStringForm.Literal);
                    // Each icon has a fixed size that replaces the annotation's width and height
                    // below.
                    size = new PdfSize(7, 17);
                    text = StringLookup.Z(-1718231744);
                    startElementInclusive = 0;
                    endElementExclusive = int.MaxValue;
                    break;
                case PdfFileAttachmentIcon.Attachment:
                    name = PdfString.Create(string.Format(StringLookup.Z(-1718231724), (int)(quyh * byte.MaxValue), (int)(quyi * byte.MaxValue), (int)(quyj * byte.MaxValue)), PdfEncoding.UTF16BE, PdfStringForm.Literal);
                    size = new PdfSize(14, 20);
                    text = StringLookup.Z(-1718231682);
                    startElementInclusive = 0;
                    endElementExclusive = int.MaxValue;
                    break;
                case PdfFileAttachmentIcon.Tag:
                    name = PdfString.Create(string.Format(StringLookup.Z(-1718231791), (int)(quyh * byte.MaxValue), (int)(quyi * byte.MaxValue), (int)(quyj * byte.MaxValue)), PdfEncoding.UTF16BE, PdfStringForm.Literal);
                    size = new PdfSize(20, 16);
                    text = StringLookup.Z(-1718231753);
                    startElementInclusive = 0;
                    endElementExclusive = 2;
                    break;
                case PdfFileAttachmentIcon.Graph:
                    name = PdfString.Create(string.Format(StringLookup.Z(-1718231615), (int)(quyh * byte.MaxValue), (int)(quyi * byte.MaxValue), (int)(quyj * byte.MaxValue)), PdfEncoding.UTF16BE, PdfStringForm.Literal);
                    size = new PdfSize(20, 20);
                    text = StringLookup.Z(-1718231579);
                    startElementInclusive = 5;
                    endElementExclusive = 4;
                    break;
                default:
                    // An unknown icon only clears the normal appearance; Bounds keep their current
                    // value.
                    this.Appearance.Set(PdfAppearanceTrigger.Normal, (ICollection<KeyValuePair<PdfAppearanceState, PdfForm>>)null);
                    return;
            }
            PdfRectangle bounds = this.Bounds;
            // The lower-left corner is kept and the size always comes from the icon.
            this.Bounds = PdfRectangle.FromOriginAndSize(bounds.Left, bounds.Bottom, size);
            PdfStream stream;
            PdfForm pdfForm;
            // A cached form is used as stored. Recolouring happens only when the form is first
            // created, so one key must always give one colour.
            if (document1.Names.Z().TryGetValue(name, out stream))
            {
                pdfForm = PdfForm.FromStream(stream);
            }
            else
            {
                pdfForm = new PdfForm(document1, size);
                stream = pdfForm.GetDictionary().Stream;
                // The resource bytes are copied as already-encoded stream data, without
                // re-encoding.
                using (Stream stream1 = stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Encoded))
                {
                    using (Stream manifestResource = ResourceUtils.Z(text))
                        manifestResource.CopyTo(stream1);
                }
                // The cached entry is this form's own stream, which the edit below recolours.
                document1.Names.Z()[name] = stream;
                pdfForm.Content.BeginEdit();
                // Take receives endElementExclusive as a count after Skip, so Graph (5, 4)
                // recolours elements 5 to 8. The other icons start at 0, so there the value works
                // as an end index.
                foreach (PdfPathContent content in pdfForm.Content.Elements.All().Skip(startElementInclusive).Take(endElementExclusive).OfType<PdfPathContent>())
                    content.Format.Fill.Color = new PdfColor(PdfColorSpace.DeviceRGB, quyh, quyi, quyj);
                pdfForm.Content.EndEdit(false);
            }
            PdfForm pdfForm1;
            // Opacity exactly 1 uses the shared form directly. Any other value wraps it, so the
            // shared form itself is never changed.
            if (this.Appearance.Opacity == 1)
            {
                pdfForm1 = pdfForm;
            }
            else
            {
                PdfForm ellipseForm1 = new PdfForm(document1, size);
                PdfDictionary ellipseForm2 = PdfDictionary.Create();
                // Grouping the icon first makes the opacity apply to it as a whole, so overlapping
                // shapes don't darken where they overlap.
                ellipseForm2[PdfName.S] = PdfName.Transparency;
                ellipseForm1.GetDictionary()[PdfName.Group] = ellipseForm2;
                ellipseForm1.Content.BeginEdit();
                ellipseForm1.Content.Elements.AddForm(pdfForm, null);
                ellipseForm1.Content.EndEdit(false);
                pdfForm1 = new PdfForm(document1, size);
                pdfForm1.Content.BeginEdit();
                PdfFormContent pdfFormContent = pdfForm1.Content.Elements.AddForm(ellipseForm1, null);
                // Both fill and stroke opacity are set, so outlined and filled parts fade alike.
                pdfFormContent.Format.Fill.Opacity = this.Appearance.Opacity;
                pdfFormContent.Format.Stroke.Opacity = this.Appearance.Opacity;
                pdfForm1.Content.EndEdit(false);
            }
            // Existing normal states are cleared first, so exactly one state remains.
            this.Appearance.Set(PdfAppearanceTrigger.Normal, (ICollection<KeyValuePair<PdfAppearanceState, PdfForm>>)null);
            this.Appearance.Set(PdfAppearanceTrigger.Normal, new PdfAppearanceState(), pdfForm1);
        }

        internal static PdfFileAttachmentAnnotation FromDictionary(PdfDictionary dictionary)
        {
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfFileAttachmentAnnotation(dictionary));
        }

        internal static PdfFileAttachmentAnnotation CreateFileAttachment()
        {
            PdfDictionary dictionary = PdfDictionary.Create();
            dictionary.MakeIndirect(true);
            // Type and Subtype make the dictionary a FileAttachment annotation.
            dictionary[PdfName.Type] = PdfName.Annot;
            dictionary[PdfName.Subtype] = PdfName.FileAttachment;
            return PdfFileAttachmentAnnotation.FromDictionary(dictionary);
        }
    }
}
