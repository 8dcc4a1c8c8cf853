using System;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// A view over one element's fill state. Getters read the element's scope and fall back to the
/// defaults; setters write the scope of the element and, for a group, of everything nested in it.
/// </summary>
public sealed class PdfFillFormat
{
	private readonly PdfVisualContentElement element;

	internal PdfFillFormat(PdfVisualContentElement element)
	{
		this.element = element;
	}

	internal PdfVisualContentElement Z()
	{
		return element;
	}

	/// <summary>
	/// Gets or sets whether the element is filled. A group also counts as filled when its text
	/// format fills.
	/// </summary>
	public bool IsApplied
	{
		get
		{
			if (!element.Z().m.Value)
			{
				if (element is PdfContentGroup)
				{
					return element.Format.Text.IsFilled;
				}
				return false;
			}
			return true;
		}
		set
		{
			element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
			{
				scope.m = PdfBoolean.FromValue(value);
				if (target is PdfTextContent)
				{
					target.Format.Text.IsFilled = value;
				}
			}, true);
		}
	}

	/// <summary>
	/// Gets or sets the fill colour.
	/// </summary>
	public PdfColor Color
	{
		get
		{
			return element.Z().y ?? ContentScope.etr.y.Value;
		}
		set
		{
			PdfColor color = PdfObjectExtensions2.AdoptColor(value, element.GetDocument());
			element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
			{
				scope.y = color;
			}, true);
		}
	}

	/// <summary>
	/// Gets or sets the fill opacity, from 0 to 1.
	/// </summary>
	public double Opacity
	{
		get
		{
			return (element.Z().u.FillAlpha ?? ExtGStateSnapshot.Default.FillAlpha).Value;
		}
		set
		{
			if (value < 0.0 || value > 1.0)
			{
				throw ExceptionFactory.ArgumentOutOfRange(new object[] { StringLookup.Get(-1718217828), value, 0, 1 });
			}
			PdfNumber alpha = PdfNumber.Create(value);
			element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
			{
				scope.u.FillAlpha = alpha;
			}, true);
		}
	}

	/// <summary>
	/// Gets or sets the rule that decides which areas are inside the path.
	/// </summary>
	public PdfFillRule Rule
	{
		get
		{
			return element.Z().O.Value ? PdfFillRule.EvenOdd : PdfFillRule.NonzeroWindingNumber;
		}
		set
		{
			if ((int)value < 0 || (int)value > 1)
			{
				throw new ArgumentOutOfRangeException(nameof(value));
			}
			element.ApplyFormat(delegate(PdfVisualContentElement target, ContentScope scope)
			{
				scope.O = PdfBoolean.FromValue(value == PdfFillRule.EvenOdd);
			}, true);
		}
	}
}
