/// <summary>
/// Byte array comparison used for key identifiers.
/// </summary>
internal static class ByteArrayComparer
{
	internal static bool AreEqual(byte[] first, byte[] second) => ByteArrayHelper.AreEqual(first, second);
}
