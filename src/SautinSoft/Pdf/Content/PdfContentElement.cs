/*
 * Base type for content elements: each keeps its document, its owning collection and its previous
 * and next neighbours, which the collection sets through the internal setters. Change
 * notifications pass up to the owning group, and EnumerateElements walks lazily from this element.
 */
using System.Collections.Generic;

namespace SautinSoft.Pdf.Content;

public abstract partial class PdfContentElement
{
	private readonly PdfDocument document;

	private PdfContentElementCollection collection;

	private PdfContentElement previous;

	private PdfContentElement next;

	public abstract PdfContentElementType ElementType { get; }

	public PdfContentGroup Parent => Collection?.GetOwner();

	public PdfContentElementCollection Collection => collection;

	public PdfContentElement Previous => previous;

	public PdfContentElement Next => next;

	internal PdfDocument GetDocument()
	{
		return document;
	}

	internal abstract PdfContentElement CloneElement(PdfDocument document);

	private protected PdfContentElement(PdfDocument document)
	{
		this.document = document;
	}

	internal void SetCollection(PdfContentElementCollection value)
	{
		collection = value;
	}

	internal void SetPrevious(PdfContentElement value)
	{
		previous = value;
	}

	internal void SetNext(PdfContentElement value)
	{
		next = value;
	}

	internal virtual void NotifyChanged()
	{
		// An element outside any collection passes no notification on.
		Collection?.GetOwner().NotifyChanged();
	}

	internal IEnumerable<PdfContentElement> EnumerateElements(bool includeSelf)
	{
		// includeSelf decides whether this element starts the sequence.
		return new ElementIterator(-2)
		{
			b = this,
			U = includeSelf
		};
	}
}
