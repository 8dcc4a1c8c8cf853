using System;
using System.Collections.Generic;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// Represents a group of content elements drawn in their own graphics state, as written between
/// the q and Q operators.
/// </summary>
public class PdfContentGroup : PdfVisualContentElement
{
	private readonly PdfContentElementCollection elements;

	internal PdfContentGroup(PdfDocument document, ContentScope scope)
		: base(document, scope)
	{
		elements = new PdfContentElementCollection(this);
	}

	/// <summary>
	/// Gets the type of this element.
	/// </summary>
	public override PdfContentElementType ElementType => PdfContentElementType.Group;

	/// <summary>
	/// Gets the elements contained in the group.
	/// </summary>
	public PdfContentElementCollection Elements => elements;

	/// <summary>
	/// Gets the bounds enclosing every visual element of the group, mapped by the group's
	/// transform. An empty group has default bounds.
	/// </summary>
	public override PdfQuad Bounds
	{
		get
		{
			double left = double.PositiveInfinity;
			double bottom = double.PositiveInfinity;
			double right = double.NegativeInfinity;
			double top = double.NegativeInfinity;
			for (PdfContentElement element = elements.First; element != null; element = element.Next)
			{
				if (element is PdfVisualContentElement visual)
				{
					PdfQuad quad = visual.Bounds;
					left = Math.Min(left, quad.Left);
					bottom = Math.Min(bottom, quad.Bottom);
					right = Math.Max(right, quad.Right);
					top = Math.Max(top, quad.Top);
				}
			}
			if (left > right)
			{
				return default(PdfQuad);
			}
			return Transform.Transform(new PdfQuad(left, bottom, right, top));
		}
	}

	/// <summary>
	/// Draws the formatted text with its first line's baseline origin at the given position
	/// (bottom-left of the text block).
	/// </summary>
	public void DrawText(PdfFormattedText text, PdfPoint origin)
	{
		if (text == null)
		{
			throw new ArgumentNullException(nameof(text));
		}
		text.DrawTo(this, origin);
	}

	internal void DrawText(PdfFormattedTextLine line, PdfPoint origin)
	{
		if (line == null)
		{
			throw new ArgumentNullException(nameof(line));
		}
		line.DrawTo(this, origin);
	}

	/// <summary>
	/// The group and its enclosing groups, innermost first, up to the root content.
	/// </summary>
	internal IEnumerable<PdfContentElement> GetAncestors(bool includeSelf)
	{
		return EnumerateElements(includeSelf);
	}

	internal override void Accept(IContentRenderer renderer, PdfMatrix transform)
	{
		transform = PdfMatrix.Multiply(Transform, transform);
		renderer.Visit(this);
		for (PdfContentElement element = elements.First; element != null; element = element.Next)
		{
			(element as PdfVisualContentElement)?.Accept(renderer, transform);
		}
		renderer.Visit();
	}

	internal override PdfContentElement CloneElement(PdfDocument document)
	{
		// The scope copy keeps every state value; the format copy adopts colours and dash arrays
		// into the target document.
		PdfContentGroup group = new PdfContentGroup(document, Z().Z());
		group.Format = Format;
		for (PdfContentElement element = elements.First; element != null; element = element.Next)
		{
			group.Elements.AddClone(element);
		}
		return group;
	}
}
