using System.Security.Cryptography;

/// <summary>
/// Makes random bytes for document identifiers, salts, keys and initialization vectors.
/// </summary>
internal static class IdGenerator
{
	internal static byte[] GenerateBytes(int count)
	{
		byte[] bytes = new byte[count];
		RandomNumberGenerator.Fill(bytes);
		return bytes;
	}

	internal static byte[] Z(int count) => GenerateBytes(count);
}
