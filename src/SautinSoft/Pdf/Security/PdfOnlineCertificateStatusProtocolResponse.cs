using System;

namespace SautinSoft.Pdf.Security;

/// <summary>
/// Represents an online certificate status protocol response.
/// </summary>
public sealed class PdfOnlineCertificateStatusProtocolResponse
{
	private byte[] data;

	/// <summary>
	/// Initializes a new instance of the <see cref="PdfOnlineCertificateStatusProtocolResponse" /> class.
	/// </summary>
	/// <param name="rawData">The response data.</param>
	/// <exception cref="System.ArgumentNullException"><paramref name="rawData" /> is <c>null</c>.</exception>
	public PdfOnlineCertificateStatusProtocolResponse(byte[] rawData)
	{
		if (rawData == null)
		{
			throw new ArgumentNullException("rawData");
		}

		// The array is stored as given, not copied.
		this.data = rawData;
	}

	/// <summary>
	/// Gets the response data.
	/// </summary>
	public byte[] GetRawData()
	{
		// A copy is returned so callers cannot change the stored response bytes.
		return (byte[])this.data.Clone();
	}
}
