/// <summary>
/// The Adler-32 checksum of zlib streams (RFC 1950).
/// </summary>
internal static class Adler32
{
	/// <summary>
	/// Continues adler over len bytes of buf from index. A null buf gives the start value 1.
	/// </summary>
	internal static uint Compute(uint adler, byte[] buf, int index, int len)
	{
		if (buf == null)
		{
			return 1u;
		}
		uint s1 = adler & 0xFFFF;
		uint s2 = adler >> 16;
		while (len > 0)
		{
			// 5552 bytes is the most that can be summed before s2 may overflow 32 bits.
			int n = len < 5552 ? len : 5552;
			len -= n;
			while (n-- > 0)
			{
				s1 += buf[index++];
				s2 += s1;
			}
			s1 %= 65521;
			s2 %= 65521;
		}
		return (s2 << 16) | s1;
	}
}
