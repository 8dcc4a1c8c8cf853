using System;

/// <summary>
/// Byte array comparison.
/// </summary>
internal static class ByteArrayHelper
{
	/// <summary>
	/// True when both arrays are null, or both hold the same bytes.
	/// </summary>
	internal static bool AreEqual(byte[] first, byte[] second)
	{
		if (first == null || second == null)
		{
			return first == second;
		}
		return first.AsSpan().SequenceEqual(second);
	}
}
