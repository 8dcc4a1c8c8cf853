/*
 * Masks[n] has the lowest n bits set, for n from 0 to 16, so Masks[4] is 15.
 */
using System;

internal static class BitMasks
{
	internal readonly static Int32[] Masks = new Int32[]		// mask = {0,1,3,7,15, ..., 65535} -- не отрицательные числа
			{ 0, 1, 3, 7, 15, 31, 63, 127, 255,
			  511, 1023, 2047, 4095, 8191, 16383, 32767, 65535
			};
}
