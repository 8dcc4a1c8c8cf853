/*
 * Static conversion helpers: chars to two bytes each, strings to one byte per char, and int to and
 * from hex text built on BitConverter's machine byte order. Five static byte arrays are also built
 * from strings from StringLookup.Z when the class is first used.
 */
using System;

internal sealed class BytesHelper
{
    public static byte[] CharsToBytes(char[] chars)
    {
        // Each char becomes two bytes, high byte first; e.g. 'A' (0x0041) gives 0x00 then 0x41.
        var array = new byte[chars.Length * 2];
        for (var i = 0; i < chars.Length; i++)
        {
            array[2 * i] = (byte)(chars[i] / 256);
            array[2 * i + 1] = (byte)(chars[i] % 256);
        }

        return array;
    }

    public static byte[] StringToAsciiBytes(string text)
    {
        // Each char is cast to byte, so any char above 255 keeps only its low byte; null input
        // returns null.
        return text == null ? null : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(text, value => (byte)value));
    }

    private BytesHelper()
    {
    }

    public static string IntToHex(int value)
			{
				// Bytes come in BitConverter's machine order, low byte first on little-endian, and
				// each is formatted with the same format string from StringLookup.Z and appended.
				var bytes = BitConverter.GetBytes(value);
				var text = string.Empty;
				byte[] array = bytes;
				foreach (var b in array)
				{
					text += b.ToString(StringLookup.Z(-1718130881));
				}

				return text;
			}

    public static int HexToInt(string text)
    {
        int parsed;
        // A failed parse leaves parsed at 0; the loop then folds the first (length+1)/2
        // BitConverter bytes, so on little-endian "1234" parses to 0x1234, gives bytes 34 12, and
        // yields 0x3412.
        int.TryParse(text, System.Globalization.NumberStyles.HexNumber, null, out parsed);
        var bytes = BitConverter.GetBytes(parsed);
        int result = 0;
        var count = (text.Length + 1) / 2;
        for (var i = 0; i < count; i++)
        {
            result = (result << 8) + bytes[i];
        }

        return result;
    }

    private static readonly byte[] markerBytes1 = StringToAsciiBytes(StringLookup.Z(-1718276927));
    private static readonly byte[] markerBytes2 = StringToAsciiBytes(StringLookup.Z(-1718276920));
    private static readonly byte[] markerBytes3 = StringToAsciiBytes(StringLookup.Z(-1718282410));
    private static readonly byte[] markerBytes4 = StringToAsciiBytes(StringLookup.Z(-1718276905));

    private static readonly byte[] markerBytes5 = StringToAsciiBytes(StringLookup.Z(-1718273294));
}
