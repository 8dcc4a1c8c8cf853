/*
 * Moves PDF objects into a target document. Non-containers are returned unchanged. A container
 * with no document is simply assigned to the target. A container owned by another document is
 * cloned with a resolver that gives each indirect object one copy per target document, cached on
 * the source object. AdoptColor applies this to a colour's space and pattern.
 */
using System.Collections.Generic;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

internal static class PdfObjectExtensions2
{
	private readonly struct ObjectCloneMapper
	{
		private readonly PdfDocument document;

		public ObjectCloneMapper(PdfDocument document)
		{
			this.document = document;
		}

		public PdfBasicObject Resolve(PdfIndirectObject source)
		{
			PdfIndirectObject pdfIndirectObject;
			if (source.GetObjectsByDocument() != null)
			{
				if (source.GetObjectsByDocument().TryGetValue(document, out pdfIndirectObject))
				{
					return pdfIndirectObject;
				}
			}
			else
			{
				source.SetObjectsByDocument(new Dictionary<PdfDocument, PdfIndirectObject>());
			}
			pdfIndirectObject = PdfIndirectObject.Create();
			// The copy is cached before its value is cloned. Because of this, a reference that
			// leads back to this source during cloning gets the same new object instead of
			// recursing again.
			source.GetObjectsByDocument()[document] = pdfIndirectObject;
			PdfIndirectObject obj = pdfIndirectObject;
			PdfBasicContainer obj2 = source.Value as PdfBasicContainer;
			obj.Value = ((obj2 == null) ? source.Value : obj2.CloneWithResolver(Resolve));
			return pdfIndirectObject;
		}
	}

	internal static PdfBasicObject AdoptObject(this PdfBasicObject source, PdfDocument document)
	{
		PdfBasicContainer pdfBasicContainer = source as PdfBasicContainer;
		if (pdfBasicContainer == null)
		{
			return source;
		}
		return PdfObjectExtensions2.AdoptContainer(pdfBasicContainer, document);
	}

	internal static PdfBasicContainer AdoptContainer(this PdfBasicContainer source, PdfDocument document)
	{
		PdfDocument pdfDocument = source.GetDocument();
		if (pdfDocument == null)
		{
			// An unowned container is assigned to the target without being copied.
			source.SetDocument(document);
		}
		else if (pdfDocument != document)
		{
			ObjectCloneMapper mapper = new ObjectCloneMapper(document);
			source = source.Clone(mapper.Resolve);
			source.SetDocument(document);
		}
		return source;
	}

	internal static PdfColor AdoptColor(this PdfColor source, PdfDocument document)
	{
		// A colour space is re-adopted only when it has an underlying object. Otherwise the
		// original space is reused. A null pattern stays null.
		PdfColorSpace space = ((source.Space.GetUnderlyingObject() != null) ? PdfColorSpace.FromArray((PdfArray)PdfObjectExtensions2.AdoptContainer((PdfBasicContainer)source.Space.GetUnderlyingObject(), document)) : source.Space);
		PdfPattern pattern = ((source.Pattern == null) ? null : PdfPattern.FromDictionary((PdfDictionary)PdfObjectExtensions2.AdoptContainer((PdfBasicContainer)source.Pattern.GetUnderlyingObject(), document)));
		return new PdfColor(space, pattern, source.GetComponents());
	}
}
