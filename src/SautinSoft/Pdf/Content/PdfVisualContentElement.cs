using System;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// Base class for the content elements that are drawn: groups, text, paths, images, forms and
/// shadings. Each one carries its own graphics state (<see cref="Format"/>) and a transform relative
/// to the group that contains it.
/// </summary>
public abstract class PdfVisualContentElement : PdfContentElement
{
	private ContentScope scope;

	private readonly PdfContentFormat format;

	private protected PdfVisualContentElement(PdfDocument document, ContentScope scope)
		: base(document)
	{
		this.scope = scope ?? new ContentScope();
		format = new PdfContentFormat(this);
	}

	/// <summary>
	/// Gets the element's bounds, in the coordinate system of the enclosing group.
	/// </summary>
	public abstract PdfQuad Bounds { get; }

	/// <summary>
	/// Gets or sets the graphics state of the element. Setting it copies the fill, stroke, clip
	/// and text settings of the given format.
	/// </summary>
	public PdfContentFormat Format
	{
		get
		{
			return format;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(Format));
			}
			format.Fill = value.Fill;
			format.Stroke = value.Stroke;
			format.Clip = value.Clip;
			format.Text = value.Text;
		}
	}

	/// <summary>
	/// Gets or sets the transformation matrix of the element, relative to the enclosing group.
	/// </summary>
	public PdfMatrix Transform
	{
		get
		{
			return scope.I;
		}
		set
		{
			NotifyChanged();
			scope.I = value;
		}
	}

	internal ContentScope Z()
	{
		return scope;
	}

	internal void Z(ContentScope value)
	{
		scope = value;
	}

	internal ContentScope GetFormat()
	{
		return scope;
	}

	internal ContentScope GetScope()
	{
		return scope;
	}

	internal ContentScope GetContentScope()
	{
		return scope;
	}

	/// <summary>
	/// Runs the action on this element's scope. A group passes the change on to every visual
	/// element nested in it, so the group's setting reaches what the group draws. When notify is
	/// set, the owning content is told about the change first.
	/// </summary>
	internal void ApplyFormat(Action<PdfVisualContentElement, ContentScope> action, bool notify)
	{
		if (notify)
		{
			NotifyChanged();
		}
		action(this, scope);
		if (this is PdfContentGroup group)
		{
			foreach (PdfContentElement element in group.Elements.All())
			{
				if (element is PdfVisualContentElement visual)
				{
					action(visual, visual.scope);
				}
			}
		}
	}

	internal void UpdateContentScope(Action<PdfVisualContentElement, ContentScope> action, bool forceSetSource)
	{
		ApplyFormat(action, forceSetSource);
	}

	/// <summary>
	/// Hands the element to the renderer with the transform from element space to device space.
	/// </summary>
	internal abstract void Accept(IContentRenderer renderer, PdfMatrix transform);

	internal void Render(IContentRenderer renderer, PdfMatrix transform)
	{
		Accept(renderer, transform);
	}
}
