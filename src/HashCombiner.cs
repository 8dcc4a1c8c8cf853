using System.Collections.Generic;
using System.IO;

/// <summary>
/// Combines hash codes into one. Each step is one-to-one in both inputs, so sequences that differ
/// in a single value never combine to the same result.
/// </summary>
internal static class HashCombiner
{
	internal static int Combine(params int[] values) => Combine((IEnumerable<int>)values);

	internal static int Combine(IEnumerable<int> values)
	{
		int hash = 17;
		foreach (int value in values)
		{
			hash = Step(hash, value);
		}
		return hash;
	}

	internal static int Z(params int[] values) => Combine(values);

	/// <summary>
	/// Hashes the bytes that remain in the stream. The buffer is used for reading when given.
	/// </summary>
	internal static int ComputeHash(Stream stream, byte[] buffer)
	{
		if (buffer == null || buffer.Length == 0)
		{
			buffer = new byte[4096];
		}
		int hash = 17;
		int read;
		while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
		{
			for (int i = 0; i < read; i++)
			{
				hash = Step(hash, buffer[i]);
			}
		}
		return hash;
	}

	private static int Step(int hash, int value)
	{
		unchecked
		{
			uint h = (uint)hash * 0x9E3779B1u ^ (uint)value;
			h = (h << 13) | (h >> 19);
			return (int)(h * 5u + 0x6B43A9B5u);
		}
	}
}
