using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Decodes the first image of a TIFF file into packed pixels (red in the low byte, then green,
/// blue and alpha). Strips and tiles, no compression, LZW, Deflate and PackBits, the horizontal
/// predictor, 1 to 16 bits per sample, and gray, RGB, palette and CMYK images are read.
/// </summary>
internal sealed class TiffImage
{
    private readonly TiffReader reader;
    private readonly int width;
    private readonly int height;
    private readonly int samplesPerPixel;
    private readonly int bitsPerSample;
    private readonly int photometric;
    private readonly int compression;
    private readonly int predictor;
    private readonly int extraSamples;
    private readonly AlphaMode alphaMode;
    private ImageOrigin origin = ImageOrigin.TOPLEFT;

    private TiffImage(TiffReader reader)
    {
        this.reader = reader;
        width = reader.GetInt(256, 0);
        height = reader.GetInt(257, 0);
        samplesPerPixel = reader.GetInt(277, 1);
        bitsPerSample = reader.GetInt(258, 1);
        compression = reader.GetInt(259, 1);
        // When no interpretation is given, three or more samples are read as RGB and fewer as
        // gray.
        photometric = reader.GetInt(262, samplesPerPixel >= 3 ? 2 : 1);
        predictor = reader.GetInt(317, 1);
        double[] extra = reader.GetValues(338);
        extraSamples = extra?.Length ?? 0;
        alphaMode = extraSamples > 0 ? (AlphaMode)(int)extra[0] : AlphaMode.UNSPECIFIED;
    }

    /// <summary>
    /// Returns null, with the reason in message, when the image uses what this decoder does not read.
    /// </summary>
    public static TiffImage Z(ArrayHelpers tiff, bool stopOnError, out string message)
    {
        var image = new TiffImage(tiff.Reader);
        // Check runs before any decoding, so later code only meets the values it lets through.
        message = image.Check();
        if (message != null)
        {
            tiff.Reader.Handler?.Report(message);
            return null;
        }
        return image;
    }

    private string Check()
    {
        if (width <= 0 || height <= 0)
            return "The image has no size.";
        // Because of this list, the default branch of Decompress only ever sees uncompressed data
        // (1).
        if (compression != 1 && compression != 5 && compression != 8 && compression != 32946 && compression != 32773)
            return "Compression " + compression + " is not supported.";
        if (reader.GetInt(284, 1) != 1)
            return "Separate planes are not supported.";
        if (bitsPerSample != 1 && bitsPerSample != 2 && bitsPerSample != 4 && bitsPerSample != 8 && bitsPerSample != 16)
            return "Bit depth " + bitsPerSample + " is not supported.";
        // A palette image without its colour map is refused, so the palette case in ReadPixel
        // always has a map.
        if (photometric > 5 || photometric == 4 || (photometric == 3 && reader.GetValues(320) == null))
            return "Photometric interpretation " + photometric + " is not supported.";
        return null;
    }

    /// <summary>Sets the requested raster origin.</summary>
    public void Z(ImageOrigin value)
    {
        origin = value;
    }

    /// <summary>The height in pixels.</summary>
    public int u() => height;

    /// <summary>The width in pixels.</summary>
    public int jnt() => width;

    /// <summary>The kind of alpha the image carries.</summary>
    public AlphaMode jns() => alphaMode;

    /// <summary>
    /// Fills the raster with rows of rasterWidth pixels from the top left, starting at offset.
    /// Returns false when the image data is damaged.
    /// </summary>
    public bool Z(int[] raster, int offset, int rasterWidth, int rasterHeight)
    {
        try
        {
            double[] tileOffsets = reader.GetValues(324);
            bool tiled = tileOffsets != null;
            double[] offsets = tiled ? tileOffsets : reader.GetValues(273);
            double[] counts = reader.GetValues(tiled ? 325 : 279);
            if (offsets == null)
                return false;
            int chunkWidth = tiled ? reader.GetInt(322, width) : width;
            // Strips span the full width, and a strip height above the image height is cut down to
            // it.
            int chunkHeight = tiled ? reader.GetInt(323, height) : Math.Min(height, reader.GetInt(278, height));
            // Chunks are numbered row by row. Width 1000 in tiles of 256 gives 4 across, and chunk
            // 5 starts at x 256, y 256.
            int across = (width + chunkWidth - 1) / chunkWidth;
            // Rows are padded to whole bytes, so 10 one-bit samples take 2 bytes.
            int rowBytes = (chunkWidth * samplesPerPixel * bitsPerSample + 7) / 8;
            for (int i = 0; i < offsets.Length; i++)
            {
                long start = (long)offsets[i];
                // With no byte count, a chunk runs to the end of the file.
                long length = counts != null && i < counts.Length ? (long)counts[i] : reader.Data.Length - start;
                // A chunk that starts outside the file is skipped, and that part of the raster
                // stays unchanged.
                if (start < 0 || start >= reader.Data.Length)
                    continue;
                length = Math.Min(length, reader.Data.Length - start);
                // The expected size only bounds PackBits output; the other decoders return
                // whatever they produce.
                byte[] chunk = Decompress(reader.Data, (int)start, (int)length, rowBytes * chunkHeight);
                int x0 = (i % across) * chunkWidth, y0 = (i / across) * chunkHeight;
                // The last strip or tile may reach below the image, and its extra rows are not
                // copied.
                int rows = Math.Min(chunkHeight, height - y0);
                if (predictor == 2)
                    UndoPredictor(chunk, rowBytes, rows);
                for (int y = 0; y < rows && y0 + y < rasterHeight; y++)
                {
                    // Tile columns beyond the image width or the raster width are dropped.
                    for (int x = 0; x < chunkWidth && x0 + x < width && x0 + x < rasterWidth; x++)
                        raster[offset + (y0 + y) * rasterWidth + x0 + x] = ReadPixel(chunk, y * rowBytes, x);
                }
            }
            return true;
        }
        catch (Exception exception) when (exception is IndexOutOfRangeException || exception is InvalidDataException || exception is SautinSoft.Pdf.Filters.InvalidPdfFilterEncodedDataException)
        {
            reader.Handler?.Report(exception.Message);
            return false;
        }
    }

    private int Sample(byte[] chunk, int rowStart, int index)
    {
        long bit = (long)index * bitsPerSample;
        long position = rowStart + (bit >> 3);
        // A sample past the end of a short chunk reads as 0 instead of throwing.
        if (position >= chunk.Length)
            return 0;
        if (bitsPerSample == 16)
            return chunk[position] << 8 | (position + 1 < chunk.Length ? chunk[position + 1] : 0);
        if (bitsPerSample == 8)
            return chunk[position];
        // With 1, 2 or 4 bits a sample never crosses a byte. For example, 2 bits at index 5 sit at
        // bit 10, in byte 1, shifted right by 4.
        return (chunk[position] >> (8 - (int)(bit & 7) - bitsPerSample)) & ((1 << bitsPerSample) - 1);
    }

    private int ToByte(int value)
    {
        // This scales to 0..255: a 4-bit 7 gives 119 and 15 gives 255, while 16-bit samples keep
        // the high byte.
        return bitsPerSample == 16 ? value >> 8 : value * 255 / ((1 << bitsPerSample) - 1);
    }

    private int ReadPixel(byte[] chunk, int rowStart, int x)
    {
        int first = x * samplesPerPixel;
        int colors = samplesPerPixel - extraSamples;
        int r, g, b;
        switch (photometric)
        {
            case 0:
                // Zero is white here, so the value is inverted.
                r = g = b = 255 - ToByte(Sample(chunk, rowStart, first));
                break;
            case 1:
                r = g = b = ToByte(Sample(chunk, rowStart, first));
                break;
            case 3:
                {
                    double[] map = reader.GetValues(320);
                    // Indexes past the map are clamped to its last entry. The map holds all reds,
                    // then all greens, then all blues, 16 bits each.
                    int entries = map.Length / 3, index = Math.Min(Sample(chunk, rowStart, first), entries - 1);
                    r = (int)map[index] >> 8;
                    g = (int)map[entries + index] >> 8;
                    b = (int)map[2 * entries + index] >> 8;
                    break;
                }
            case 5:
                {
                    // Black comes from the fourth colour sample when there is one. C, M and Y at 0
                    // with K at 128 give 127 in each channel.
                    int k = colors > 3 ? ToByte(Sample(chunk, rowStart, first + 3)) : 0;
                    r = (255 - ToByte(Sample(chunk, rowStart, first))) * (255 - k) / 255;
                    g = (255 - ToByte(Sample(chunk, rowStart, first + 1))) * (255 - k) / 255;
                    b = (255 - ToByte(Sample(chunk, rowStart, first + 2))) * (255 - k) / 255;
                    break;
                }
            default:
                r = ToByte(Sample(chunk, rowStart, first));
                g = ToByte(Sample(chunk, rowStart, first + 1));
                b = ToByte(Sample(chunk, rowStart, first + 2));
                break;
        }
        // Alpha is the first sample after the colours and fills the top byte.
        int a = extraSamples > 0 ? ToByte(Sample(chunk, rowStart, first + colors)) : 255;
        return r | g << 8 | b << 16 | a << 24;
    }

    /// <summary>
    /// Adds each sample to the one before it in the row (8-bit and 16-bit samples).
    /// </summary>
    private void UndoPredictor(byte[] chunk, int rowBytes, int rows)
    {
        // Depths below 8 bits are left as they are.
        int bytes = bitsPerSample / 8;
        if (bytes == 0)
            return;
        int step = samplesPerPixel * bytes;
        for (int y = 0; y < rows; y++)
        {
            int row = y * rowBytes;
            for (int i = step; i < rowBytes && row + i + bytes - 1 < chunk.Length; i += bytes)
            {
                if (bytes == 1)
                    chunk[row + i] += chunk[row + i - step];
                else
                {
                    // The byte casts keep only the low 16 bits of the sum.
                    int value = (chunk[row + i] << 8 | chunk[row + i + 1]) + (chunk[row + i - step] << 8 | chunk[row + i - step + 1]);
                    chunk[row + i] = (byte)(value >> 8);
                    chunk[row + i + 1] = (byte)value;
                }
            }
        }
    }

    private byte[] Decompress(byte[] data, int start, int length, int expected)
    {
        switch (compression)
        {
            case 5:
                return new SautinSoft.Pdf.Filters.PdfLZWDecodeFilter().C(data.AsSpan(start, length).ToArray());
            case 8:
            case 32946:
                return new SautinSoft.Pdf.Filters.PdfFlateDecodeFilter().C(data.AsSpan(start, length).ToArray());
            case 32773:
                {
                    var output = new List<byte>(expected);
                    for (int i = start, end = start + length; i < end && output.Count < expected;)
                    {
                        // A count of 0 to 127 copies n+1 literal bytes, -1 to -127 repeats the
                        // next byte 1-n times, and -128 does nothing. For example, -3 gives 4
                        // copies.
                        int n = (sbyte)data[i++];
                        if (n >= 0)
                        {
                            for (int j = 0; j <= n && i < end; j++)
                                output.Add(data[i++]);
                        }
                        else if (n != -128 && i < end)
                        {
                            for (int j = 0; j < 1 - n; j++)
                                output.Add(data[i]);
                            i++;
                        }
                    }
                    return output.ToArray();
                }
            default:
                {
                    var output = new byte[length];
                    Buffer.BlockCopy(data, start, output, 0, length);
                    return output;
                }
        }
    }
}
