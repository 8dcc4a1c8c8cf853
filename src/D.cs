/// <summary>
/// Byte sequence comparison used by the token readers.
/// </summary>
internal static class D
{
	/// <summary>True when both arrays hold the same bytes (two nulls count as equal).</summary>
	internal static bool Z(byte[] first, byte[] second)
	{
		if (first == second)
		{
			return true;
		}
		if (first == null || second == null || first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}
}
