using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// The encoded operand of a text-showing operator: a single string (Tj) or an array of strings
/// and position adjustments (TJ). The bytes are in the encoding of the font that shows them.
/// </summary>
public sealed class PdfEncodedContentString
{
	private readonly PdfBasicObject value;

	private PdfEncodedContentString(PdfBasicObject value)
	{
		this.value = value;
	}

	internal static PdfEncodedContentString Create(PdfString value)
	{
		return new PdfEncodedContentString(value);
	}

	internal static PdfEncodedContentString Create(PdfArray value)
	{
		return new PdfEncodedContentString(value);
	}

	/// <summary>
	/// A <see cref="PdfString"/> or a <see cref="PdfArray"/>.
	/// </summary>
	internal PdfBasicObject GetStringOrArray()
	{
		return value;
	}

	public override string ToString()
	{
		return value.ToString();
	}
}
