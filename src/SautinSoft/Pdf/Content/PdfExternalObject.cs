using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Objects.XObjects;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// Base class for the external objects (XObjects) that content draws with the Do operator:
/// images and forms.
/// </summary>
public abstract class PdfExternalObject : PdfContentResource
{
	private protected PdfExternalObject(PdfBasicCollection baseObject)
		: base(baseObject)
	{
	}

	/// <summary>
	/// Wraps an XObject stream: an image when its Subtype is Image, a form otherwise.
	/// </summary>
	internal static PdfExternalObject Create(PdfStream stream)
	{
		return XObjectFactory.Create(stream);
	}

	internal static PdfExternalObject Z(PdfStream stream)
	{
		return XObjectFactory.Create(stream);
	}
}
