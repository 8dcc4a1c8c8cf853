/*
 * Exposes the icon, colour and opacity of a file attachment annotation by reading and writing
 * entries in the annotation's dictionary. Getters fall back to defaults when an entry is missing.
 * The Icon and Opacity setters call BeginInit on the annotation's appearance after each change
 * they store.
 */
namespace SautinSoft.Pdf.Annotations;

using System;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

public class PdfFileAttachmentAppearance : PdfAppearance
{
    internal PdfFileAttachmentAppearance(PdfAnnotation annotation) : base(annotation) { }

    public PdfFileAttachmentIcon Icon
    {
        get
        {
            var value = (PdfName?)DictionaryChain.GetEntryResolved(this.GetAnnotationDictionary(), PdfName.Name, true, new[] { PdfBasicObjectType.Name });
            // A missing Name entry and the Pushpin name both read as Attachment, which lets the
            // setter store Attachment by removing the entry. Any name not matched below reads as
            // Unknown.
            if (value is null || PdfName.Pushpin.Equals(value))
                return PdfFileAttachmentIcon.Attachment;
            if (PdfName.Graph.Equals(value))
                return PdfFileAttachmentIcon.Graph;
            if (PdfName.Paperclip.Equals(value))
                return PdfFileAttachmentIcon.Paperclip;
            if (PdfName.Tag.Equals(value))
                return PdfFileAttachmentIcon.Tag;
            return PdfFileAttachmentIcon.Unknown;
        }
        set
        {
            switch (value)
            {
                case PdfFileAttachmentIcon.Graph:
                    this.GetAnnotationDictionary()[PdfName.Name] = PdfName.Graph;
                    break;
                case PdfFileAttachmentIcon.Paperclip:
                    this.GetAnnotationDictionary()[PdfName.Name] = PdfName.Paperclip;
                    break;
                case PdfFileAttachmentIcon.Tag:
                    this.GetAnnotationDictionary()[PdfName.Name] = PdfName.Tag;
                    break;
                case PdfFileAttachmentIcon.Attachment:
                    this.GetAnnotationDictionary().Remove(PdfName.Name);
                    break;
                // Unknown, or any value outside the four listed cases, is rejected before anything
                // is written or BeginInit is called.
                default:
                    throw new NotSupportedException(nameof(value) + "=" + value);
            }
            this.Annotation().Appearance.BeginInit();
        }
    }

    public PdfColor? Color
    {
        get => this.GetColor();
        set => this.SetColor(value);
    }

    public double Opacity
    {
        get
        {
            // CA defaults to 1 when absent, so an annotation without the entry reads as fully
            // opaque.
            return DictionaryChain.GetEntryOrDefault<PdfNumber>(this.GetAnnotationDictionary(), PdfName.CA, PdfNumber.Create(1)).Value;
        }
        set
        {
            // Both ends are inclusive: 0 and 1 are stored, while 1.5 or -0.1 throws.
            if (value < 0 || value > 1)
                throw new ArgumentOutOfRangeException(paramName: nameof(value), actualValue: value, message: "The value must be a real number between 0 and 1.");
            this.GetAnnotationDictionary()[PdfName.CA] = PdfNumber.Create(value);
            this.Annotation().Appearance.BeginInit();
        }
    }
}
