using System;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// Represents an image drawn on the page, either an image XObject or an inline image.
/// </summary>
public sealed class PdfImageContent : PdfVisualContentElement
{
	private readonly bool isInline;

	private PdfImage image;

	internal PdfImageContent(PdfDocument document, bool isInline, PdfImage image)
		: base(document, null)
	{
		this.isInline = isInline;
		this.image = image;
	}

	/// <summary>
	/// Gets the type of this element.
	/// </summary>
	public override PdfContentElementType ElementType => PdfContentElementType.Image;

	/// <summary>
	/// Gets the image's bounds: the unit square mapped by the element's transform.
	/// </summary>
	public override PdfQuad Bounds => Transform.Transform(new PdfQuad(0.0, 0.0, 1.0, 1.0));

	/// <summary>
	/// Gets whether the image data is written inside the content stream (BI ... ID ... EI).
	/// </summary>
	public bool IsInline => isInline;

	/// <summary>
	/// Gets or sets the image to display.
	/// </summary>
	public PdfImage Image
	{
		get
		{
			return image;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(Image));
			}
			NotifyChanged();
			image = AdoptImage(value, GetDocument());
		}
	}

	/// <summary>
	/// The image stream is adopted into the document, so an image of another document can be used.
	/// </summary>
	private static PdfImage AdoptImage(PdfImage value, PdfDocument document)
	{
		PdfDictionary dictionary = value.GetDictionary();
		if (dictionary == null || dictionary.Stream == null)
		{
			return value;
		}
		return PdfImage.FromStream((PdfStream)PdfObjectExtensions2.AdoptContainer(dictionary.Stream, document));
	}

	internal override void Accept(IContentRenderer renderer, PdfMatrix transform)
	{
		renderer.Visit(this, PdfMatrix.Multiply(Transform, transform));
	}

	internal override PdfContentElement CloneElement(PdfDocument document)
	{
		PdfImageContent clone = new PdfImageContent(document, isInline, image == null ? null : AdoptImage(image, document));
		clone.Format = Format;
		clone.Transform = Transform;
		return clone;
	}
}
