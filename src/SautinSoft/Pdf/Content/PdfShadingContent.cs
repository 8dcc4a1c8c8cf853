/*
 * A content element that paints a shading. Its bounds are the shading's own bounding box carried
 * through the element's Transform. Assigning Shading moves the shading's container into this
 * element's document and marks the element changed. The stored shading is rebuilt from the moved
 * container's dictionary. Rendering combines the element's transform with the one passed down by
 * its parent before visiting the renderer.
 */
using System;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

public sealed class PdfShadingContent : PdfVisualContentElement
{
    private PdfShading shading;

    public override PdfContentElementType ElementType => PdfContentElementType.Shading;

    public override PdfQuad Bounds
    {
        get
        {
            PdfRectangle pdfRectangle = Shading.GetBoundingBox();
            // A shading with no bounding box yields the default quad, all four corners at the
            // origin, so Width and Height read as zero.
            if (pdfRectangle == null)
            {
                return default(PdfQuad);
            }
            return Transform.Transform(PdfQuad.FromRectangle(pdfRectangle));
        }
    }

    public PdfShading Shading
    {
        get
        {
            return shading;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(StringLookup.Get(-1718233405));
            }
            PdfDictionary dictionary = value.GetDictionary();
            PdfBasicContainer pdfBasicContainer;
            // Shadings stored as streams are adopted through their stream, so the stream data
            // travels with the dictionary. Shadings stored as a bare dictionary are adopted as the
            // dictionary itself.
            if (!(dictionary.Stream is PdfBasicContainer pdfBasicContainer2))
            {
                PdfBasicContainer pdfBasicContainer3 = dictionary;
                pdfBasicContainer = pdfBasicContainer3;
            }
            else
            {
                pdfBasicContainer = pdfBasicContainer2;
            }
            pdfBasicContainer = PdfObjectExtensions2.AdoptContainer(pdfBasicContainer, ((PdfContentElement)this).GetDocument());
            NotifyChanged();
            // The stored shading is rebuilt from the adopted container, not from the passed value.
            // After the assignment, Shading can return a different object from the one that was
            // set.
            shading = PdfShading.FromDictionary((pdfBasicContainer as PdfStream)?.Dictionary ?? ((PdfDictionary)pdfBasicContainer));
        }
    }

    internal PdfShadingContent(PdfDocument document, PdfShading shading = null)
        : base(document, null)
    {
        this.shading = shading;
    }

    internal override void Accept(IContentRenderer renderer, PdfMatrix transform)
    {
        // The element's own transform is combined with the inherited one before the renderer sees
        // it, so the renderer gets the full transform for this element.
        transform = PdfMatrix.Multiply(Transform, transform);
        renderer.Visit(this, transform);
    }

    internal override PdfContentElement CloneElement(PdfDocument document)
    {
        // Cloning assigns Shading through its setter, which adopts the shading into the target
        // document rather than sharing the source document's objects.
        return new PdfShadingContent(document)
        {
            Format = Format,
            Transform = Transform,
            Shading = Shading
        };
    }
}
