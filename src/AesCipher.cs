using System.Security.Cryptography;

/// <summary>
/// AES in CBC mode without padding, as the revision 5 and 6 security handler uses it: the IV is
/// all zero unless given (so a single block is plain ECB), and data must be whole 16-byte blocks.
/// </summary>
internal sealed class AesCipher
{
	private readonly bool encrypt;

	private readonly byte[] key;

	private readonly byte[] iv;

	internal AesCipher(bool encrypt, byte[] key) : this(encrypt, key, new byte[16])
	{
	}

	internal AesCipher(bool encrypt, byte[] key, byte[] iv)
	{
		this.encrypt = encrypt;
		this.key = key;
		this.iv = iv;
	}

	internal byte[] Z(byte[] data, int offset, int length)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = this.key;
			return this.encrypt
				? aes.EncryptCbc(new System.ReadOnlySpan<byte>(data, offset, length), this.iv, PaddingMode.None)
				: aes.DecryptCbc(new System.ReadOnlySpan<byte>(data, offset, length), this.iv, PaddingMode.None);
		}
	}
}
