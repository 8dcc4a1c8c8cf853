/*
 * Turns raw pixel buffers into Skia bitmaps and writes bitmaps out as PNG or JPEG through Skia's
 * encoder, or as BMP, TIFF and GIF built byte by byte here. The hand-built formats start from
 * GetRgba, which reads any bitmap as tightly packed 8-bit unpremultiplied RGBA. They write every
 * multi-byte number little-endian through WriteUInt16 and WriteUInt32. The TIFF and GIF writers
 * call each bitmap factory once, keep only its RGBA bytes and dispose the bitmap before encoding
 * it. TIFF is assembled in a memory stream because each directory's offset is patched back into
 * the pointer written before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

/// <summary>
/// Builds Skia bitmaps from raw pixels and writes bitmaps as PNG and JPEG (through Skia), BMP,
/// multi-page TIFF and animated GIF.
/// </summary>
internal static class BitmapFactory
{
    /// <summary>
    /// Copies raw pixels (rows without padding) into a new bitmap of the given layout.
    /// </summary>
    public static SKBitmap Z(byte[] pixels, int width, int height, SKColorType colorType, SKAlphaType alphaType)
    {
        var bitmap = new SKBitmap(new SKImageInfo(width, height, colorType, alphaType));
        // rowBytes is the unpadded source stride, while the bitmap's own RowBytes may be larger.
        // For that reason each row is copied on its own: width 3 in Rgba8888 gives 12 source bytes
        // per row.
        int rowBytes = width * bitmap.BytesPerPixel;
        IntPtr target = bitmap.GetPixels();
        // A pixel array too short for a whole row stops the copy there, and the rows after it keep
        // whatever the new bitmap holds.
        for (int y = 0; y < height && (y + 1) * rowBytes <= pixels.Length; y++)
            Marshal.Copy(pixels, y * rowBytes, target + y * bitmap.RowBytes, rowBytes);
        // The pixels were written through a raw pointer, so Skia is told that they changed.
        bitmap.NotifyPixelsChanged();
        return bitmap;
    }

    /// <summary>
    /// Writes the bitmap as PNG.
    /// </summary>
    public static void u(SKBitmap bitmap, Stream output, int quality)
    {
        Encode(bitmap, output, SKEncodedImageFormat.Png, quality);
    }

    /// <summary>
    /// Writes the bitmap as JPEG with the given quality (0 to 100).
    /// </summary>
    public static void Z(SKBitmap bitmap, Stream output, int quality)
    {
        Encode(bitmap, output, SKEncodedImageFormat.Jpeg, quality);
    }

    /// <summary>
    /// Layouts that Skia cannot encode directly are converted to 8-bit RGBA first.
    /// </summary>
    private static void Encode(SKBitmap bitmap, Stream output, SKEncodedImageFormat format, int quality)
    {
        using (var data = bitmap.Encode(format, quality))
        {
            // A null result means Skia's encoder could not handle this layout, so the bitmap is
            // converted and encoded again.
            if (data != null)
            {
                data.SaveTo(output);
                return;
            }
        }
        using (var converted = ToRgba(bitmap))
        using (var data = converted.Encode(format, quality))
        {
            // The exception message is the format's name.
            if (data == null)
                throw new InvalidOperationException(format.ToString());
            data.SaveTo(output);
        }
    }

    private static SKBitmap ToRgba(SKBitmap bitmap)
    {
        // An opaque source gets premultiplied alpha in the 8-bit RGBA copy; other alpha types are
        // kept.
        var converted = new SKBitmap(new SKImageInfo(bitmap.Width, bitmap.Height, SKColorType.Rgba8888, bitmap.AlphaType == SKAlphaType.Opaque ? SKAlphaType.Premul : bitmap.AlphaType));
        // When CopyTo cannot convert the layout, the bitmap is drawn onto the new one instead.
        if (!bitmap.CopyTo(converted, SKColorType.Rgba8888))
        {
            using (var canvas = new SKCanvas(converted))
                canvas.DrawBitmap(bitmap, 0, 0);
        }
        return converted;
    }

    /// <summary>
    /// Reads the bitmap as 8-bit unpremultiplied RGBA rows without padding.
    /// </summary>
    private static byte[] GetRgba(SKBitmap bitmap)
    {
        var info = new SKImageInfo(bitmap.Width, bitmap.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
        var pixels = new byte[info.BytesSize];
        // The array is pinned so that ReadPixels can write into it through a native address.
        // info.RowBytes is width times 4, so the rows carry no padding.
        var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        try
        {
            using (SKPixmap pixmap = bitmap.PeekPixels())
            {
                // A bitmap whose pixels cannot be peeked, or a failed conversion, both throw.
                if (pixmap == null || !pixmap.ReadPixels(info, handle.AddrOfPinnedObject(), info.RowBytes, 0, 0))
                    throw new InvalidOperationException();
            }
        }
        finally
        {
            handle.Free();
        }
        return pixels;
    }

    private static void WriteUInt16(Stream output, int value)
    {
        // Low byte first: TIFF here ("II"), BMP and GIF are all little-endian.
        output.WriteByte((byte)value);
        output.WriteByte((byte)(value >> 8));
    }

    private static void WriteUInt32(Stream output, long value)
    {
        // The 32-bit value is written as two 16-bit halves, low half first.
        WriteUInt16(output, (int)(value & 0xFFFF));
        WriteUInt16(output, (int)((value >> 16) & 0xFFFF));
    }

    /// <summary>
    /// Writes the bitmap as BMP: 8-bit gray with a gray palette for Gray8, otherwise 24-bit. The
    /// resolution defaults to 96 DPI.
    /// </summary>
    public static void Z(SKBitmap bitmap, Stream output, SKColorType? colorType, double? dpiX, double? dpiY)
    {
        // A given colorType overrides the bitmap's own layout when choosing gray or 24-bit.
        bool gray = (colorType ?? bitmap.ColorType) == SKColorType.Gray8;
        int width = bitmap.Width, height = bitmap.Height;
        // Rows are padded to a multiple of 4 bytes: width 5 gives 15 RGB bytes, padded to 16, or 5
        // gray bytes, padded to 8.
        int stride = ((gray ? width : width * 3) + 3) & ~3;
        int paletteSize = gray ? 256 * 4 : 0;
        // Pixel data starts after the 14-byte file header, the 40-byte info header and, for gray,
        // 256 four-byte palette entries.
        int offset = 14 + 40 + paletteSize;
        byte[] rgba = GetRgba(bitmap);

        output.WriteByte((byte)'B');
        output.WriteByte((byte)'M');
        WriteUInt32(output, offset + (long)stride * height);
        WriteUInt32(output, 0);
        WriteUInt32(output, offset);
        WriteUInt32(output, 40);
        WriteUInt32(output, width);
        // A positive height marks the rows as stored bottom-up.
        WriteUInt32(output, height);
        WriteUInt16(output, 1);
        WriteUInt16(output, gray ? 8 : 24);
        // Compression 0 means uncompressed pixels.
        WriteUInt32(output, 0);
        WriteUInt32(output, (long)stride * height);
        // Pixels per metre: 96 DPI is 3780.
        WriteUInt32(output, (long)Math.Round((dpiX ?? 96) / 0.0254));
        WriteUInt32(output, (long)Math.Round((dpiY ?? 96) / 0.0254));
        WriteUInt32(output, gray ? 256 : 0);
        WriteUInt32(output, 0);
        // Each palette entry is blue, green, red and a reserved byte; equal values give a ramp
        // from black to white.
        for (int i = 0; i < paletteSize / 4; i++)
        {
            output.WriteByte((byte)i);
            output.WriteByte((byte)i);
            output.WriteByte((byte)i);
            output.WriteByte(0);
        }
        // One buffer is reused for every row; its padding bytes are never written and stay zero.
        var row = new byte[stride];
        // BMP rows run bottom-up.
        for (int y = height - 1; y >= 0; y--)
        {
            for (int x = 0; x < width; x++)
            {
                int source = (y * width + x) * 4;
                if (gray)
                    row[x] = rgba[source];
                else
                {
                    // BMP stores blue, green, red, so the first and third bytes are swapped.
                    row[x * 3] = rgba[source + 2];
                    row[x * 3 + 1] = rgba[source + 1];
                    row[x * 3 + 2] = rgba[source];
                }
            }
            output.Write(row, 0, stride);
        }
    }

    /// <summary>
    /// Writes one TIFF page per factory, rendering and disposing each bitmap in turn. Gray8 gives
    /// 8-bit gray, Rgb888x 8-bit RGB and every other layout RGBA with unassociated alpha. The CCITT
    /// schemes write bilevel pages.
    /// </summary>
    public static void Z(IEnumerable<Func<SKBitmap>> pages, Stream output, FilterParams compression, SKColorType colorType, double dpiX, double dpiY)
    {
        var file = new MemoryStream();
        file.WriteByte((byte)'I');
        file.WriteByte((byte)'I');
        WriteUInt16(file, 42);
        // This position holds the pointer to the first directory. It is filled in once that
        // directory's offset is known, and later the position moves to each directory's next
        // pointer.
        long nextIfdPointer = file.Position;
        WriteUInt32(file, 0);

        foreach (var factory in pages)
        {
            int width, height;
            byte[] rgba;
            using (SKBitmap bitmap = factory())
            {
                width = bitmap.Width;
                height = bitmap.Height;
                rgba = GetRgba(bitmap);
            }

            bool bilevel = compression == FilterParams.CCITTRLE || compression == FilterParams.CCITTFAX3 || compression == FilterParams.CCITTFAX4;
            // One sample for bilevel or Gray8, three for Rgb888x, and four otherwise.
            int samples = bilevel || colorType == SKColorType.Gray8 ? 1 : colorType == SKColorType.Rgb888x ? 3 : 4;
            byte[] raw;
            if (bilevel)
                raw = CcittEncoder.Encode(rgba, width, height, compression);
            else
            {
                raw = new byte[width * height * samples];
                for (int i = 0, count = width * height; i < count; i++)
                {
                    if (samples == 1)
                        raw[i] = (byte)((rgba[i * 4] * 299 + rgba[i * 4 + 1] * 587 + rgba[i * 4 + 2] * 114) / 1000);
                    else
                        Buffer.BlockCopy(rgba, i * 4, raw, i * samples, samples);
                }
                if (compression == FilterParams.LZW)
                    raw = new SautinSoft.Pdf.Filters.PdfLZWDecodeFilter().y(raw);
                else if (compression == FilterParams.DEFLATE)
                    raw = new SautinSoft.Pdf.Filters.PdfFlateDecodeFilter().y(raw);
            }

            // The page data, then the two resolution rationals and the bits-per-sample array.
            long dataOffset = file.Position;
            file.Write(raw, 0, raw.Length);
            // A pad byte keeps the values that follow at an even offset, as TIFF's word alignment
            // expects.
            if ((file.Position & 1) != 0)
                file.WriteByte(0);
            long resolutionOffset = file.Position;
            // Each resolution is a rational with denominator 100, so 96 DPI is written as
            // 9600/100.
            WriteUInt32(file, (long)Math.Round(dpiX * 100));
            WriteUInt32(file, 100);
            WriteUInt32(file, (long)Math.Round(dpiY * 100));
            WriteUInt32(file, 100);
            long bitsOffset = file.Position;
            for (int i = 0; i < samples; i++)
                WriteUInt16(file, bilevel ? 1 : 8);

            // DEFLATE is written as TIFF code 8, and every other scheme passes its FilterParams
            // value through as the code.
            int tiffCompression = compression == FilterParams.DEFLATE ? 8 : (int)compression;
            // Type 3 is SHORT, 4 LONG and 5 RATIONAL. BitsPerSample points at the array written
            // above only for three or four samples. RowsPerStrip equals the height, so the whole
            // page is one strip. PlanarConfiguration 1 interleaves the samples, and ResolutionUnit
            // 2 means inches.
            var entries = new List<(int Tag, int Type, long Count, long Value)>
            {
                (256, 4, 1, width),
                (257, 4, 1, height),
                (258, 3, samples, samples > 2 ? bitsOffset : bilevel ? 1 : 8),
                (259, 3, 1, tiffCompression),
                // Bilevel pages are white-is-zero, as fax data is.
                (262, 3, 1, bilevel ? 0 : samples == 1 ? 1 : 2),
                (273, 4, 1, dataOffset),
                (277, 3, 1, samples),
                (278, 4, 1, height),
                (279, 4, 1, raw.Length),
                (282, 5, 1, resolutionOffset),
                (283, 5, 1, resolutionOffset + 8),
                (284, 3, 1, 1),
                (296, 3, 1, 2)
            };
            // ExtraSamples 2 marks the fourth sample as unassociated alpha.
            if (samples == 4)
                entries.Add((338, 3, 1, 2));

            long ifdOffset = file.Position;
            // The previous next-directory pointer, or the header's first pointer, is patched to
            // this directory, and writing returns to the end.
            file.Position = nextIfdPointer;
            WriteUInt32(file, ifdOffset);
            file.Position = ifdOffset;
            WriteUInt16(file, entries.Count);
            foreach (var entry in entries)
            {
                WriteUInt16(file, entry.Tag);
                WriteUInt16(file, entry.Type);
                WriteUInt32(file, entry.Count);
                // A single SHORT sits in the first half of the 4-byte value field, and the second
                // half is zero-filled.
                if (entry.Type == 3 && entry.Count == 1)
                {
                    WriteUInt16(file, (int)entry.Value);
                    WriteUInt16(file, 0);
                }
                else
                    WriteUInt32(file, entry.Value);
            }
            nextIfdPointer = file.Position;
            // The next pointer is written as 0. Another page patches it; otherwise it ends the
            // chain.
            WriteUInt32(file, 0);
        }

        file.Position = 0;
        file.CopyTo(output);
    }

    /// <summary>
    /// Writes an animated GIF, one frame per factory, with the delay in milliseconds between frames.
    /// Colors are mapped onto a fixed 6×7×6 palette.
    /// </summary>
    public static void Z(IEnumerable<Func<SKBitmap>> frames, Stream output, int delay, bool loop)
    {
        var palette = new byte[256 * 3];
        // 252 entries: i / 42 picks red in steps of 51, (i / 6) % 7 picks green in sevenths of
        // 255, and i % 6 picks blue in steps of 51. For example, 50 gives (51, 42, 102). The last
        // four entries stay black.
        for (int i = 0; i < 252; i++)
        {
            palette[i * 3] = (byte)(i / 42 * 51);
            palette[i * 3 + 1] = (byte)(i / 6 % 7 * 255 / 6);
            palette[i * 3 + 2] = (byte)(i % 6 * 51);
        }

        bool first = true;
        foreach (var factory in frames)
        {
            int width, height;
            byte[] rgba;
            using (SKBitmap bitmap = factory())
            {
                width = bitmap.Width;
                height = bitmap.Height;
                rgba = GetRgba(bitmap);
            }
            // The screen size and header come from the first frame only; later frames write their
            // own sizes in their descriptors.
            if (first)
            {
                foreach (char c in "GIF89a")
                    output.WriteByte((byte)c);
                WriteUInt16(output, width);
                WriteUInt16(output, height);
                // A global table of 256 colors.
                output.WriteByte(0xF7);
                // Background color index 0 and no pixel aspect ratio.
                output.WriteByte(0);
                output.WriteByte(0);
                output.Write(palette, 0, palette.Length);
                if (loop)
                {
                    output.Write(new byte[] { 0x21, 0xFF, 11 }, 0, 3);
                    foreach (char c in "NETSCAPE2.0")
                        output.WriteByte((byte)c);
                    // The loop extension's sub-block holds the value 1 and a loop count of 0,
                    // meaning repeat forever, followed by its terminator.
                    output.Write(new byte[] { 3, 1, 0, 0, 0 }, 0, 5);
                }
                first = false;
            }
            // The graphic control block's flags 0x04 select disposal method 1, which leaves the
            // frame in place. Its delay is in hundredths of a second: 250 ms becomes 25, and
            // negative delays become 0.
            output.Write(new byte[] { 0x21, 0xF9, 4, 0x04 }, 0, 4);
            WriteUInt16(output, Math.Max(0, delay) / 10);
            output.WriteByte(0);
            output.WriteByte(0);

            // The image descriptor places each frame at 0, 0 with no local color table.
            output.WriteByte(0x2C);
            WriteUInt16(output, 0);
            WriteUInt16(output, 0);
            WriteUInt16(output, width);
            WriteUInt16(output, height);
            output.WriteByte(0);

            var indexes = new byte[width * height];
            for (int i = 0; i < indexes.Length; i++)
            {
                // Red and blue are rounded to 0–5 and green to 0–6: red 200 gives (1000 + 127) /
                // 255 = 4. The largest index, 5·42 + 6·6 + 5 = 251, stays within the 252 palette
                // entries.
                int r = (rgba[i * 4] * 5 + 127) / 255, g = (rgba[i * 4 + 1] * 6 + 127) / 255, b = (rgba[i * 4 + 2] * 5 + 127) / 255;
                indexes[i] = (byte)(r * 42 + g * 6 + b);
            }
            // The minimum LZW code size is 8 bits.
            output.WriteByte(8);
            byte[] data = GifLzwEncode(indexes);
            // Compressed data goes out in sub-blocks of at most 255 bytes, each led by its length
            // and followed by a zero terminator.
            for (int offset = 0; offset < data.Length; offset += 255)
            {
                int count = Math.Min(255, data.Length - offset);
                output.WriteByte((byte)count);
                output.Write(data, offset, count);
            }
            output.WriteByte(0);
        }
        output.WriteByte(0x3B);
    }

    /// <summary>
    /// GIF LZW with 8-bit symbols: codes packed least significant bit first, 256 clears, 257 ends.
    /// </summary>
    private static byte[] GifLzwEncode(byte[] data)
    {
        var output = new MemoryStream();
        // A key of prefix code shifted left 8 bits, ORed with the next byte, maps a known string
        // plus one byte to its code.
        var table = new Dictionary<int, int>();
        int codeWidth = 9, nextCode = 258, bitBuffer = 0, bitCount = 0;
        void Emit(int code)
        {
            // Codes enter the buffer above the bits already pending, so each byte is written least
            // significant bits first.
            bitBuffer |= code << bitCount;
            bitCount += codeWidth;
            while (bitCount >= 8)
            {
                output.WriteByte((byte)bitBuffer);
                bitBuffer >>= 8;
                bitCount -= 8;
            }
        }

        Emit(256);
        int prefix = -1;
        foreach (byte value in data)
        {
            // The first byte only starts the prefix. Empty data therefore emits just the clear and
            // end codes.
            if (prefix < 0)
            {
                prefix = value;
                continue;
            }
            int key = (prefix << 8) | value;
            if (table.TryGetValue(key, out int code))
            {
                prefix = code;
                continue;
            }
            Emit(prefix);
            prefix = value;
            if (nextCode < 4096)
            {
                table[key] = nextCode++;
                // The width grows once nextCode passes 1 << codeWidth, up to 12 bits: assigning
                // code 512 makes nextCode 513 and the width 10.
                if (nextCode > (1 << codeWidth) && codeWidth < 12)
                    codeWidth++;
            }
            else
            {
                // With all 4096 codes used, a clear code is sent and the table, next code and
                // width start over.
                Emit(256);
                table.Clear();
                nextCode = 258;
                codeWidth = 9;
            }
        }
        // The last pending match is flushed, then the end code, then any partial byte.
        if (prefix >= 0)
            Emit(prefix);
        Emit(257);
        if (bitCount > 0)
            output.WriteByte((byte)bitBuffer);
        return output.ToArray();
    }
}
