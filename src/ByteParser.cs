using System.Collections.Generic;

/// <summary>
/// Conversions between packed CMap values, UTF-16 characters and Unicode code points.
/// </summary>
internal static class ByteParser
{
	/// <summary>
	/// Unpacks a CMap destination value into UTF-16 units, high unit first. Leading zero units are
	/// dropped, so &lt;00660069&gt; gives "fi" and &lt;0041&gt; gives "A"; a zero value gives one '\0'.
	/// </summary>
	public static IEnumerable<char> ToChars(long value)
	{
		int shift = 48;
		while (shift > 0 && ((value >> shift) & 0xFFFF) == 0)
			shift -= 16;
		for (; shift >= 0; shift -= 16)
			yield return (char)((value >> shift) & 0xFFFF);
	}

	public static IEnumerable<char> hxb(long value)
	{
		return ToChars(value);
	}

	/// <summary>
	/// Code points of the characters from start on; a surrogate pair gives one code point and a
	/// lone surrogate stays as it is.
	/// </summary>
	public static IEnumerable<int> ToCodePoints(char[] chars, int start)
	{
		for (int i = start; i < chars.Length; i++)
		{
			if (char.IsHighSurrogate(chars[i]) && i + 1 < chars.Length && char.IsLowSurrogate(chars[i + 1]))
			{
				yield return char.ConvertToUtf32(chars[i], chars[i + 1]);
				i++;
			}
			else
				yield return chars[i];
		}
	}

	public static IEnumerable<int> Z(char[] chars, int start)
	{
		return ToCodePoints(chars, start);
	}

	/// <summary>
	/// UTF-16 characters of code points; those above U+FFFF become surrogate pairs.
	/// </summary>
	public static IEnumerable<char> Z(int[] codePoints)
	{
		foreach (int codePoint in codePoints)
		{
			if (codePoint > 0xFFFF && codePoint <= 0x10FFFF)
			{
				string pair = char.ConvertFromUtf32(codePoint);
				yield return pair[0];
				yield return pair[1];
			}
			else
				yield return (char)codePoint;
		}
	}

	/// <summary>
	/// True for characters that separate words: white space and punctuation.
	/// </summary>
	public static bool D(char value)
	{
		return char.IsWhiteSpace(value) || char.IsPunctuation(value) || char.IsSeparator(value);
	}
}
