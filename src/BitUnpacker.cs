/*
 * Unpack splits the low nine bits of an int into three 3-bit values, highest first: 350 gives 5,
 * 3, 6.
 */
using System.Collections.Generic;

internal class BitUnpacker : ByteSink
{
	#region Methods

	internal BitUnpacker(System.IO.Stream stream) : base(stream)
	{
	}

	internal static IEnumerable<byte> Unpack(int value)
	{
		yield return (byte)(value >> 6 & 7);
		yield return (byte)(value >> 3 & 7);
		yield return (byte)(value & 7);
	}

	#endregion
}
