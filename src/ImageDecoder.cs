/*
 * Turns a PDF image into a width × height RGBA buffer wrapped in a BitmapSource. Z reads the
 * stream's decoded bytes once, then takes one of three paths: image masks become fill-colored
 * pixels, DCT data is decoded by Skia, and raw or CCITT samples are mapped through the Decode
 * array and color space. A soft mask, a stencil explicit mask or a color key then fills the alpha
 * channel, resampled to the image's size. The helpers share no state, so each call stands alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;
using SkiaSharp;

/// <summary>
/// Decodes an image XObject or inline image into RGBA pixels: samples through the Decode array and
/// the color space, DCT data through Skia, stencil masks in the fill color, and soft, explicit and
/// color-key masks into alpha. CCITT fax data is decoded to one bit per pixel first.
/// </summary>
internal static class ImageDecoder
{
    public static BitmapSource Decode(PdfImageContent content)
    {
        // Only forwards to Z; both entry points give the same result.
        return Z(content);
    }

    /// <summary>
    /// Throws when the data cannot be decoded (JPX, JBIG2 or damaged data).
    /// </summary>
    public static BitmapSource Z(PdfImageContent content)
    {
        PdfImage image = content.Image;
        int width = image.Width, height = image.Height;
        PdfStream stream = image.GetDictionary().Stream;
        // A null codec means the bytes from the stream are plain samples, read by bit position in
        // DecodeSamples.
        PdfFilterType? codec = GetCodec(stream);
        byte[] rgba;
        byte[] alpha = null;

        if (image.ImageMask)
        {
            // A stencil: samples that decode to 0 are painted in the fill color, the rest stay clear.
            SKColor color = content.Format.Fill.Color.ToSkiaColor(1.0);
            double[] decode = image.DecodeValues();
            // A Decode array of [1 0] flips which bit value is painted.
            bool invert = decode != null && decode.Length >= 2 && decode[0] > decode[1];
            byte[] bits = ReadSamples(stream, codec);
            rgba = new byte[width * height * 4];
            // Rows start on whole bytes, so a 10-pixel row takes 2 bytes and its last 6 bits are
            // padding.
            int stride = (width + 7) / 8;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int index = y * stride + (x >> 3);
                    bool set = index < bits.Length && (bits[index] & (0x80 >> (x & 7))) != 0;
                    int offset = (y * width + x) * 4;
                    rgba[offset] = color.Red;
                    rgba[offset + 1] = color.Green;
                    rgba[offset + 2] = color.Blue;
                    // With the default Decode, invert is false, so a 0 bit (set false) gets the
                    // fill color's alpha and a 1 bit gets 0; a flipped Decode swaps the two.
                    rgba[offset + 3] = set == invert ? color.Alpha : (byte)0;
                }
            }
            return new BitmapSource(rgba, width, height, true, false, codec);
        }

        // JPX and JBIG2 land in the throw; CCITT falls through because ReadSamples has already
        // turned it into one-bit samples.
        if (codec == PdfFilterType.DCTDecode)
            rgba = DecodeWithSkia(ReadSamples(stream, codec), width, height);
        else if (codec != null && codec != PdfFilterType.CCITTFaxDecode)
            throw new NotSupportedException(codec.ToString());
        else
            rgba = DecodeSamples(image, ReadSamples(stream, codec), width, height, out alpha);

        PdfImage softMask = image.SoftMask;
        PdfImage mask = image.ExplicitMask;
        // A soft mask wins over an explicit mask, and an explicit mask that is an array is a color
        // key, already handled inside DecodeSamples.
        if (softMask != null)
            alpha = Resample(DecodeGray(softMask, false), softMask.Width, softMask.Height, width, height);
        else if (mask != null && mask.GetArray() == null)
            alpha = Resample(DecodeGray(mask, true), mask.Width, mask.Height, width, height);

        bool hasAlpha = alpha != null;
        // Every fourth byte is overwritten, so without any mask each pixel is made fully opaque
        // whatever the decoder left there.
        for (int i = 0, count = width * height; i < count; i++)
            rgba[i * 4 + 3] = hasAlpha ? alpha[i] : (byte)255;
        return new BitmapSource(rgba, width, height, hasAlpha, false, codec);
    }

    /// <summary>
    /// The last filter when it is an image codec, otherwise null.
    /// </summary>
    private static PdfFilterType? GetCodec(PdfStream stream)
    {
        // Only the last filter in the chain is checked for a codec.
        PdfFilter last = stream.Filters.LastOrDefault();
        if (last == null)
            return null;
        switch (last.FilterType)
        {
            case PdfFilterType.DCTDecode:
            case PdfFilterType.JPXDecode:
            case PdfFilterType.JBIG2Decode:
            case PdfFilterType.CCITTFaxDecode:
                return last.FilterType;
            default:
                return null;
        }
    }

    private static byte[] ReadSamples(PdfStream stream, PdfFilterType? codec)
    {
        if (codec != null && codec != PdfFilterType.DCTDecode && codec != PdfFilterType.CCITTFaxDecode)
            throw new NotSupportedException(codec.ToString());
        // The whole stream is copied into memory because every decoder here needs random access to
        // the bytes.
        using (Stream data = stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
        using (var memory = new MemoryStream())
        {
            data.CopyTo(memory);
            // Fax data becomes one bit per pixel, as a 1-bit image holds it.
            return codec == PdfFilterType.CCITTFaxDecode
                ? CcittDecoder.Decode(memory.ToArray(), stream.Filters.Last().GetDecodeParms())
                : memory.ToArray();
        }
    }

    private static byte[] DecodeWithSkia(byte[] data, int width, int height)
    {
        using (var codec = SKCodec.Create(new SKMemoryStream(data)))
        {
            if (codec == null)
                throw new InvalidDataException();
            // Skia decodes at the codec's own size into unpremultiplied RGBA, so color values are
            // not scaled by alpha.
            var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            using (var bitmap = SKBitmap.Decode(codec, info))
            {
                if (bitmap == null)
                    throw new InvalidDataException();
                // When the JPEG's size differs from the image dictionary's Width and Height, the
                // pixels are resized to match them, keeping the later alpha loop and masks
                // aligned.
                if (bitmap.Width == width && bitmap.Height == height)
                    return bitmap.Bytes;
                using (var scaled = bitmap.Resize(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul), SKSamplingOptions.Default))
                    return scaled.Bytes;
            }
        }
    }

    /// <summary>
    /// Reads one sample of the given bit depth at a bit position; 16-bit samples keep their high byte.
    /// </summary>
    private static int ReadSample(byte[] data, long bitPosition, int bits)
    {
        long index = bitPosition >> 3;
        if (bits == 8)
            return index < data.Length ? data[index] : 0;
        if (bits == 16)
            return index < data.Length ? data[index] : 0;
        if (index >= data.Length)
            return 0;
        // For 4-bit samples, bit position 8 gives shift 4 (high nibble of byte 1) and position 12
        // gives shift 0 (low nibble).
        int shift = 8 - (int)(bitPosition & 7) - bits;
        return (data[index] >> shift) & ((1 << bits) - 1);
    }

    /// <summary>
    /// Converts the samples to RGBA through the Decode array and the color space. A color-key mask
    /// gives alpha; otherwise alpha is null.
    /// </summary>
    private static byte[] DecodeSamples(PdfImage image, byte[] data, int width, int height, out byte[] alpha)
    {
        PdfColorSpace space = image.ColorSpace ?? PdfColorSpace.DeviceGray;
        int bits = image.BitsPerComponent ?? 8;
        int components = space.ColorantCount;
        // Capped at 255 because ReadSample returns only the high byte of 16-bit samples.
        int maxValue = (1 << Math.Min(bits, 8)) - 1;
        // For Indexed images the default range [0, 2^bits − 1] maps each sample to itself, giving
        // the palette index.
        double[] decode = image.DecodeValues() ?? (space.Family == PdfColorSpaceFamily.Indexed
            ? new double[] { 0, (1 << bits) - 1 }
            : space.DefaultDecode);
        // Each row is padded to whole bytes: 3 pixels × 1 component × 1 bit = 3 bits, stored in 8.
        long rowBits = ((long)width * components * bits + 7) / 8 * 8;

        int[] colorKey = null;
        PdfImage mask = image.ExplicitMask;
        if (mask != null && mask.GetArray() != null)
            colorKey = mask.GetArray().Select(item => (int)((PdfNumber)item).Value >> (bits == 16 ? 8 : 0)).ToArray();
        alpha = colorKey != null ? new byte[width * height] : null;

        var rgba = new byte[width * height * 4];
        // Equal sample tuples reuse one converted color; samples are packed 8 bits each, so RGB
        // (255, 0, 0) has key 0xFF0000.
        var cache = new Dictionary<long, int>();
        var samples = new int[components];
        var values = new double[components];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                long position = y * rowBits + (long)x * components * bits;
                long key = 0;
                for (int c = 0; c < components; c++)
                {
                    samples[c] = ReadSample(data, position + (long)c * bits, bits);
                    key = (key << 8) | (uint)samples[c];
                }
                if (!cache.TryGetValue(key, out int packed))
                {
                    for (int c = 0; c < components; c++)
                    {
                        // Components without a Decode pair fall back to the range 0 to 1.
                        double low = 2 * c + 1 < decode.Length ? decode[2 * c] : 0;
                        double high = 2 * c + 1 < decode.Length ? decode[2 * c + 1] : 1;
                        // Indexed images decode to a table index, not a fraction.
                        values[c] = space.Family == PdfColorSpaceFamily.Indexed
                            ? Math.Round(low + samples[c] * (high - low) / ((1 << bits) - 1))
                            : low + samples[c] * (high - low) / maxValue;
                    }
                    // A conversion that fails leaves the pixel black.
                    packed = space.TryConvertToRgb((double[])values.Clone(), out double r, out double g, out double b)
                        ? (ToByte(r) << 16) | (ToByte(g) << 8) | ToByte(b)
                        : 0;
                    cache[key] = packed;
                }
                int offset = (y * width + x) * 4;
                rgba[offset] = (byte)(packed >> 16);
                rgba[offset + 1] = (byte)(packed >> 8);
                rgba[offset + 2] = (byte)packed;
                if (alpha != null)
                {
                    bool inRange = true;
                    // A pixel is keyed out only when every component lies within its pair of
                    // limits.
                    for (int c = 0; c < components && 2 * c + 1 < colorKey.Length; c++)
                        inRange &= samples[c] >= colorKey[2 * c] && samples[c] <= colorKey[2 * c + 1];
                    alpha[y * width + x] = inRange ? (byte)0 : (byte)255;
                }
            }
        }
        return rgba;
    }

    /// <summary>
    /// Decodes a soft mask (gray levels become alpha) or a stencil mask used as an explicit mask
    /// (samples that decode to 1 are masked out).
    /// </summary>
    private static byte[] DecodeGray(PdfImage mask, bool stencil)
    {
        int width = mask.Width, height = mask.Height;
        PdfStream stream = mask.GetDictionary().Stream;
        PdfFilterType? codec = GetCodec(stream);
        byte[] data = ReadSamples(stream, codec);
        var gray = new byte[width * height];
        // For a DCT mask the red channel stands for the gray level.
        if (codec == PdfFilterType.DCTDecode)
        {
            byte[] rgba = DecodeWithSkia(data, width, height);
            for (int i = 0; i < gray.Length; i++)
                gray[i] = rgba[i * 4];
            return gray;
        }
        // A stencil explicit mask always has one bit per sample.
        int bits = stencil ? 1 : mask.BitsPerComponent ?? 8;
        double[] decode = mask.DecodeValues();
        bool invert = decode != null && decode.Length >= 2 && decode[0] > decode[1];
        int maxValue = (1 << Math.Min(bits, 8)) - 1;
        long rowBits = ((long)width * bits + 7) / 8 * 8;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Samples are scaled to 0–255: a 4-bit sample of 8 gives 8 × 255 / 15 = 136.
                int level = ReadSample(data, y * rowBits + (long)x * bits, bits) * 255 / maxValue;
                if (invert)
                    level = 255 - level;
                // For a stencil the level is inverted, so a sample decoding to 1 gets alpha 0.
                gray[y * width + x] = stencil ? (byte)(255 - level) : (byte)level;
            }
        }
        return gray;
    }

    /// <summary>
    /// Nearest-neighbour resampling of one byte per pixel to another size.
    /// </summary>
    private static byte[] Resample(byte[] source, int sourceWidth, int sourceHeight, int width, int height)
    {
        if (sourceWidth == width && sourceHeight == height)
            return source;
        var result = new byte[width * height];
        for (int y = 0; y < height; y++)
        {
            // Each target pixel takes the source pixel at the proportional position: a
            // 2-pixel-wide source stretched to 4 gives columns 0, 0, 1, 1.
            int sy = (int)((long)y * sourceHeight / height);
            for (int x = 0; x < width; x++)
                result[y * width + x] = source[sy * sourceWidth + (int)((long)x * sourceWidth / width)];
        }
        return result;
    }

    private static int ToByte(double value)
    {
        // NaN gives 0; other values are clamped to 0–1 and scaled, so 0.5 gives 127.5, which
        // rounds to even 128.
        return double.IsNaN(value) ? 0 : (int)Math.Round(PdfFunction.Clamp(value, 0, 1) * 255);
    }
}
