using System;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// Represents text shown by one text-showing operator (Tj or TJ).
/// </summary>
public sealed class PdfTextContent : PdfVisualContentElement
{
	private PdfEncodedContentString encodedText;

	private PdfMatrix textTransform;

	internal PdfTextContent(PdfDocument document)
		: base(document, null)
	{
		textTransform = PdfMatrix.Identity;
	}

	internal PdfTextContent(PdfDocument document, PdfEncodedContentString encodedText)
		: this(document)
	{
		this.encodedText = encodedText;
	}

	/// <summary>
	/// Gets the type of this element.
	/// </summary>
	public override PdfContentElementType ElementType => PdfContentElementType.Text;

	/// <summary>
	/// Gets or sets the encoded text that the element shows.
	/// </summary>
	public PdfEncodedContentString EncodedText
	{
		get
		{
			return encodedText;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(EncodedText));
			}
			NotifyChanged();
			encodedText = value;
		}
	}

	/// <summary>
	/// Gets or sets the text matrix at which the text starts.
	/// </summary>
	public PdfMatrix TextTransform
	{
		get
		{
			return textTransform;
		}
		set
		{
			NotifyChanged();
			textTransform = value;
		}
	}

	/// <summary>
	/// Gets the box from the text origin to the end of its advance, one font size high, mapped by
	/// the text matrix and the element's transform.
	/// </summary>
	public override PdfQuad Bounds
	{
		get
		{
			PdfBasicFont font = Format.Text.GetFont(out double fontSize);
			double width = 0.0;
			if (font != null && encodedText != null)
			{
				PdfTextFormat textFormat = Format.Text;
				PdfBasicObject value = encodedText.GetStringOrArray();
				if (value is PdfString str)
				{
					width = GetAdvance(font, str, fontSize, textFormat);
				}
				else if (value is PdfArray array)
				{
					foreach (PdfBasicObject item in array)
					{
						if (item is PdfString itemString)
						{
							width += GetAdvance(font, itemString, fontSize, textFormat);
						}
						else if (item is PdfNumber number)
						{
							width += -number.Value / 1000.0 * fontSize * textFormat.HorizontalScaling;
						}
					}
				}
			}
			PdfMatrix matrix = PdfMatrix.Multiply(textTransform, Transform);
			return matrix.Transform(new PdfQuad(Math.Min(0.0, width), 0.0, Math.Max(0.0, width), fontSize));
		}
	}

	private static double GetAdvance(PdfBasicFont font, PdfString text, double fontSize, PdfTextFormat textFormat)
	{
		double advance = 0.0;
		foreach (GlyphInfo glyph in font.__n109981cf169c718777c91422(text))
		{
			double wordSpacing = glyph.jon() ? textFormat.WordSpacing : 0.0;
			advance += (glyph.jom() * fontSize + textFormat.CharacterSpacing + wordSpacing) * textFormat.HorizontalScaling;
		}
		return advance;
	}

	internal override void Accept(IContentRenderer renderer, PdfMatrix transform)
	{
		// The text matrix comes first, then the element's transform, then the incoming matrix.
		renderer.Visit(this, PdfMatrix.Multiply(textTransform, PdfMatrix.Multiply(Transform, transform)));
	}

	internal override PdfContentElement CloneElement(PdfDocument document)
	{
		PdfTextContent text = new PdfTextContent(document, encodedText)
		{
			textTransform = textTransform
		};
		text.Format = Format;
		text.Transform = Transform;
		return text;
	}
}
