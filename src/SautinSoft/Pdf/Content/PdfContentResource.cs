using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

/// <summary>
/// Base class for the objects that a content stream names through the resources dictionary
/// (colour spaces, patterns, shadings, XObjects and marked-content properties).
/// </summary>
public abstract class PdfContentResource : PdfObject
{
	private readonly PdfBasicCollection baseObject;

	/// <summary>
	/// The wrapper registers itself as the owner of its collection, so the GetOrCreate factories
	/// return this same instance for the same collection. A collection owned by the document
	/// keeps that owner, since its document is found through it.
	/// </summary>
	private protected PdfContentResource(PdfBasicCollection baseObject)
	{
		this.baseObject = baseObject;
		if (baseObject != null && !(baseObject.GetOwner() is PdfDocument))
		{
			baseObject.SetOwner(this);
		}
	}

	internal PdfBasicCollection GetBaseObject()
	{
		return baseObject;
	}

	internal PdfBasicCollection GetUnderlyingObject()
	{
		return baseObject;
	}

	internal override PdfBasicCollection GetCollection()
	{
		return baseObject;
	}

	internal override PdfBasicCollection GetBasicCollection()
	{
		return baseObject;
	}

	/// <summary>
	/// Null when the resource is backed by an array.
	/// </summary>
	internal PdfDictionary GetDictionary()
	{
		return baseObject as PdfDictionary;
	}

	/// <summary>
	/// Null when the resource is backed by a dictionary.
	/// </summary>
	internal PdfArray GetArray()
	{
		return baseObject as PdfArray;
	}
}
