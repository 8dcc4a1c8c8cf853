using System;

namespace SautinSoft.Pdf.Security;

/// <summary>
/// Provides information for the event raised when an encrypted PDF document is loaded.
/// </summary>
public sealed class PdfLoadingEncryptedEventArgs : EventArgs
{
	private readonly PdfEncryption encryption;

	internal PdfLoadingEncryptedEventArgs(PdfEncryption encryption)
	{
		this.encryption = encryption;
	}

	/// <summary>
	/// Gets the PDF encryption. 
	/// </summary>
	public PdfEncryption Encryption => this.encryption;

	/// <summary>
	/// Sets a <paramref name="password" /> to decrypt the data.
	/// </summary>
	/// <param name="password">The decryption password.</param>
	/// <returns>
	/// Result is <c>true</c> if provided <paramref name="password" /> matches,
	/// <c>false</c> otherwise.
	/// </returns>
	/// <exception cref="T:System.ArgumentNullException">
	/// Thrown if <paramref name="password" /> is <c>null</c>.
	/// </exception>
	public bool SetPassword(string password)
	{
		// Null is rejected even when the encryption is not password-based. An empty string is
		// passed on to authentication.
		if (password == null)
		{
			throw new ArgumentNullException();
		}

		// Returns false without trying the password when the encryption is not a password handler,
		// so false does not always mean a wrong password.
		return Encryption is PdfPasswordEncryption passwordEncryption && passwordEncryption.TryAuthenticate(password);
	}
}
