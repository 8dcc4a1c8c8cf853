using System;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Operators;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// A view over one element's text state (font, spacing, scaling, leading, rise and rendering
/// mode). Getters read the element's scope and fall back to the defaults; setters write the scope
/// of the element and, for a group, of everything nested in it.
/// </summary>
public sealed class PdfTextFormat
{
	private readonly PdfVisualContentElement element;

	internal PdfTextFormat(PdfVisualContentElement element)
	{
		this.element = element;
	}

	internal PdfVisualContentElement Z()
	{
		return element;
	}

	private int GetMode()
	{
		return (element.Z().M ?? ContentScope.etr.M).Value;
	}

	/// <summary>
	/// Gets or sets whether the glyphs are filled.
	/// </summary>
	public bool IsFilled
	{
		get { return TextRenderingMode.Fills(GetMode()); }
		set { SetMode(value, null, null); }
	}

	/// <summary>
	/// Gets or sets whether the glyph outlines are stroked.
	/// </summary>
	public bool IsStroked
	{
		get { return TextRenderingMode.Strokes(GetMode()); }
		set { SetMode(null, value, null); }
	}

	/// <summary>
	/// Gets or sets whether the glyph outlines are added to the clipping path.
	/// </summary>
	public bool IsClipped
	{
		get { return TextRenderingMode.Clips(GetMode()); }
		set { SetMode(null, null, value); }
	}

	/// <summary>
	/// Only the given flags change; each target keeps its other flags.
	/// </summary>
	private void SetMode(bool? fill, bool? stroke, bool? clip)
	{
		element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
		{
			int mode = (scope.M ?? ContentScope.etr.M).Value;
			scope.M = PdfInteger.Create(TextRenderingMode.Compose(fill ?? TextRenderingMode.Fills(mode), stroke ?? TextRenderingMode.Strokes(mode), clip ?? TextRenderingMode.Clips(mode)));
		}, true);
	}

	/// <summary>
	/// Gets or sets the extra space added after each glyph, in unscaled text units.
	/// </summary>
	public double CharacterSpacing
	{
		get { return (element.Z().U ?? ContentScope.etr.U).Value; }
		set
		{
			PdfNumber number = PdfNumber.Create(value);
			element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
			{
				scope.U = number;
			}, true);
		}
	}

	/// <summary>
	/// Gets or sets the extra space added after each single-byte space character.
	/// </summary>
	public double WordSpacing
	{
		get { return (element.Z().b ?? ContentScope.etr.b).Value; }
		set
		{
			PdfNumber number = PdfNumber.Create(value);
			element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
			{
				scope.b = number;
			}, true);
		}
	}

	/// <summary>
	/// Gets or sets the horizontal scaling as a factor, where 1 is normal width.
	/// </summary>
	public double HorizontalScaling
	{
		get { return (element.Z().D ?? ContentScope.etr.D).Value; }
		set
		{
			PdfNumber number = PdfNumber.Create(value);
			element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
			{
				scope.D = number;
			}, true);
		}
	}

	/// <summary>
	/// Returns the font and its size, or null (and size 0) when no font is set.
	/// </summary>
	internal PdfBasicFont GetFont(out double size)
	{
		PdfArray font = element.Z().u.cld;
		if (font == null)
		{
			size = 0.0;
			return null;
		}
		size = ((PdfNumber)ObjectEnumerations.GetResolvedItem(font, 1, new[] { PdfBasicObjectType.Number })).Value;
		return PdfBasicFont.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(font, 0, new[] { PdfBasicObjectType.Dictionary }));
	}

	/// <summary>
	/// Sets the font and size; a null font clears the font.
	/// </summary>
	internal void SetFont(PdfBasicFont font, double size)
	{
		PdfArray value = null;
		if (font != null)
		{
			value = PdfArray.Create();
			value.Add(font.GetCollection().MakeIndirect(true));
			value.Add(PdfNumber.Create(size));
		}
		element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
		{
			scope.u.cld = value;
		}, true);
	}
}
