using System;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Security;

/// <summary>
/// Represents the PDF encryption standard.
/// </summary>
public class PdfEncryption : PdfObject
{
	private readonly PdfDictionary data;

	/// <summary>
	/// Initializes a new instance of the <see cref="PdfEncryption" /> class.
	/// </summary>
	/// <param name="source">The source encryption dictionary.</param>
	protected PdfEncryption(PdfDictionary source)
	{
		// The dictionary is set to be owned by this encryption object, and GetCollection returns
		// this same instance.
		this.data = source;
		this.data.SetOwner(this);
	}

	internal override PdfBasicCollection GetCollection()
	{
		return this.data;
	}

	internal virtual void Reset()
	{
	}

	/// <summary>
	/// The base type performs no cryptography: Decrypt, Encrypt and SetObjectIdentifier throw
	/// unless a derived handler overrides them.
	/// </summary>
	internal virtual byte[] Decrypt(byte[] data)
	{
		throw new NotSupportedException();
	}

	internal virtual byte[] Encrypt(byte[] data)
	{
		throw new NotSupportedException();
	}

	internal virtual void SetObjectIdentifier(PdfIndirectObjectIdentifier identifier)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Determines whether the specified PDF dictionary is encrypted, and returns its appropriate PDF encryption.
	/// </summary>
	/// <param name="source">The PDF dictionary.</param>
	/// <param name="options">The PDF loading options.</param>
	/// <param name="identifier">The PDF document identity.</param>
	/// <returns>
	/// Returns PDF encryption, if the PDF dictionary is encrypted, or <c>null</c>, otherwise.
	/// </returns>
	internal static PdfEncryption Create(PdfDictionary source, PdfLoadOptions options, byte[] identifier)
	{
		// A missing Filter reads as the empty name, so only the Standard filter yields a handler
		// and anything else returns null.
		if (DictionaryChain.GetEntryOrDefault<PdfName>(source, PdfName.Filter, PdfName.Empty).Equals(PdfName.Standard))
		{
			return PdfPasswordEncryption.Create(source, options, identifier);
		}

		return null;
	}
}
