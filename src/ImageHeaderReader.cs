using System;
using System.IO;

/// <summary>
/// Reads the resolution stored in PNG, BMP and JPEG headers. Each reader starts from the beginning
/// of the stream and gives 96 DPI when the header holds none.
/// </summary>
internal static class ImageHeaderReader
{
    private const int DefaultDpi = 96;

    private static int ReadBigEndian(byte[] data, int offset, int count)
    {
        int value = 0;
        for (int i = 0; i < count; i++)
            value = (value << 8) | data[offset + i];
        return value;
    }

    private static byte[] ReadAll(Stream stream)
    {
        stream.Seek(0, SeekOrigin.Begin);
        using (var memory = new MemoryStream())
        {
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }

    private static int ToDpi(double value)
    {
        return value > 0 ? (int)Math.Round(value) : DefaultDpi;
    }

    /// <summary>
    /// PNG: the pHYs chunk, when its unit is the metre.
    /// </summary>
    public static bool Z(Stream stream, out int resolutionX, out int resolutionY)
    {
        resolutionX = resolutionY = DefaultDpi;
        byte[] data = ReadAll(stream);
        // Chunks follow the 8-byte signature: length, type, data, CRC.
        for (int offset = 8; offset + 8 <= data.Length;)
        {
            int length = ReadBigEndian(data, offset, 4);
            if (length < 0 || offset + 12 + length > data.Length)
                break;
            if (data[offset + 4] == 'p' && data[offset + 5] == 'H' && data[offset + 6] == 'Y' && data[offset + 7] == 's' && length >= 9)
            {
                if (data[offset + 16] != 1)
                    return false;
                resolutionX = ToDpi(ReadBigEndian(data, offset + 8, 4) * 0.0254);
                resolutionY = ToDpi(ReadBigEndian(data, offset + 12, 4) * 0.0254);
                return true;
            }
            if (data[offset + 4] == 'I' && data[offset + 5] == 'D' && data[offset + 6] == 'A' && data[offset + 7] == 'T')
                break;
            offset += 12 + length;
        }
        return false;
    }

    /// <summary>
    /// BMP: the pixels-per-metre fields of the info header.
    /// </summary>
    public static bool u(Stream stream, out int resolutionX, out int resolutionY)
    {
        resolutionX = resolutionY = DefaultDpi;
        byte[] data = ReadAll(stream);
        if (data.Length < 46 || BitConverter.ToInt32(data, 14) < 40)
            return false;
        int x = BitConverter.ToInt32(data, 38), y = BitConverter.ToInt32(data, 42);
        if (x <= 0 || y <= 0)
            return false;
        resolutionX = ToDpi(x * 0.0254);
        resolutionY = ToDpi(y * 0.0254);
        return true;
    }

    /// <summary>
    /// JPEG: the density of the JFIF APP0 segment, in dots per inch or per centimetre.
    /// </summary>
    public static bool C(Stream stream, out int resolutionX, out int resolutionY)
    {
        resolutionX = resolutionY = DefaultDpi;
        byte[] data = ReadAll(stream);
        for (int offset = 2; offset + 4 <= data.Length && data[offset] == 0xFF;)
        {
            int marker = data[offset + 1];
            if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
            {
                offset += 2;
                continue;
            }
            if (marker == 0xDA || marker == 0xD9)
                break;
            int length = ReadBigEndian(data, offset + 2, 2);
            if (marker == 0xE0 && length >= 14 && offset + 16 <= data.Length &&
                data[offset + 4] == 'J' && data[offset + 5] == 'F' && data[offset + 6] == 'I' && data[offset + 7] == 'F' && data[offset + 8] == 0)
            {
                int unit = data[offset + 11];
                int x = ReadBigEndian(data, offset + 12, 2), y = ReadBigEndian(data, offset + 14, 2);
                if (unit == 0 || x == 0 || y == 0)
                    return false;
                double scale = unit == 2 ? 2.54 : 1;
                resolutionX = ToDpi(x * scale);
                resolutionY = ToDpi(y * scale);
                return true;
            }
            offset += 2 + length;
        }
        return false;
    }
}
