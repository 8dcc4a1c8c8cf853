using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Reads the header and the first image directory of a TIFF file: the numeric field values by tag,
/// and the file bytes that strips and tiles point into.
/// </summary>
internal sealed class TiffReader
{
    private static readonly int[] TypeSizes = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };

    private readonly byte[] data;
    private readonly bool bigEndian;
    private readonly Dictionary<int, double[]> fields = new Dictionary<int, double[]>();

    private TiffReader(byte[] data, bool bigEndian, TiffErrorHandler handler)
    {
        this.data = data;
        this.bigEndian = bigEndian;
        Handler = handler;
    }

    public TiffErrorHandler Handler { get; }

    public byte[] Data => data;

    /// <summary>
    /// Returns null, after reporting to the handler, when the stream is not a TIFF file.
    /// </summary>
    public static TiffReader Open(Stream stream, TiffErrorHandler handler)
    {
        byte[] bytes;
        using (var memory = new MemoryStream())
        {
            stream.CopyTo(memory);
            bytes = memory.ToArray();
        }
        if (bytes.Length < 8 || bytes[0] != bytes[1] || (bytes[0] != 'I' && bytes[0] != 'M'))
        {
            handler?.Report("Not a TIFF file.");
            return null;
        }
        var reader = new TiffReader(bytes, bytes[0] == 'M', handler);
        if (reader.ReadUInt(2, 2) != 42)
        {
            handler?.Report("Not a TIFF file.");
            return null;
        }
        long directory = reader.ReadUInt(4, 4);
        if (directory + 2 > bytes.Length)
        {
            handler?.Report("The image directory lies outside the file.");
            return null;
        }
        int count = (int)reader.ReadUInt(directory, 2);
        for (int i = 0; i < count; i++)
        {
            long entry = directory + 2 + i * 12;
            if (entry + 12 > bytes.Length)
                break;
            int tag = (int)reader.ReadUInt(entry, 2);
            int type = (int)reader.ReadUInt(entry + 2, 2);
            long valueCount = reader.ReadUInt(entry + 4, 4);
            if (type <= 0 || type >= TypeSizes.Length || type == 2 || type == 7 || valueCount > bytes.Length)
                continue;
            long size = TypeSizes[type] * valueCount;
            long offset = size <= 4 ? entry + 8 : reader.ReadUInt(entry + 8, 4);
            if (offset + size > bytes.Length)
                continue;
            var values = new double[valueCount];
            for (long v = 0; v < valueCount; v++)
                values[v] = reader.ReadValue(type, offset + v * TypeSizes[type]);
            reader.fields[tag] = values;
        }
        return reader;
    }

    public long ReadUInt(long offset, int size)
    {
        long value = 0;
        for (int i = 0; i < size; i++)
        {
            int b = data[offset + (bigEndian ? i : size - 1 - i)];
            value = (value << 8) | (uint)b;
        }
        return value;
    }

    private double ReadValue(int type, long offset)
    {
        switch (type)
        {
            case 1: return data[offset];
            case 3: return ReadUInt(offset, 2);
            case 4: return ReadUInt(offset, 4);
            case 5: { double d = ReadUInt(offset + 4, 4); return d == 0 ? 0 : ReadUInt(offset, 4) / d; }
            case 6: return (sbyte)data[offset];
            case 8: return (short)ReadUInt(offset, 2);
            case 9: return (int)ReadUInt(offset, 4);
            case 10: { double d = (int)ReadUInt(offset + 4, 4); return d == 0 ? 0 : (int)ReadUInt(offset, 4) / d; }
            case 11: return BitConverter.Int32BitsToSingle((int)ReadUInt(offset, 4));
            default:
                {
                    long first = ReadUInt(offset, 4), second = ReadUInt(offset + 4, 4);
                    return BitConverter.Int64BitsToDouble(bigEndian ? first << 32 | second : second << 32 | first);
                }
        }
    }

    public double[] GetValues(int tag)
    {
        return fields.TryGetValue(tag, out var values) ? values : null;
    }

    public int GetInt(int tag, int defaultValue)
    {
        double[] values = GetValues(tag);
        return values != null && values.Length > 0 ? (int)values[0] : defaultValue;
    }

    public ImageFrame[] GetField(CodecId tag)
    {
        return GetValues((int)tag)?.Select(value => new ImageFrame(value)).ToArray();
    }
}
