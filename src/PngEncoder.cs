/*
 * Builds a PNG file in memory from raw pixel rows. EncodeImage creates an encoder over a
 * MemoryStream, and the encoder's constructor writes the signature. It then emits, in this order,
 * the header chunk, an optional colour-profile chunk, an optional palette chunk, one compressed
 * data chunk and the end chunk. Every chunk goes through WriteChunk, which frames it with a
 * big-endian length and a CRC-32 computed from the shared table.
 */
using System.IO;
using System.IO.Compression;
using Org.BouncyCastle.Utilities.Zlib;
using SautinSoft.Pdf.Text;

internal sealed class PngEncoder
{
    #region Variables

    private static readonly byte[] signature;
    private static readonly byte[] headerChunkType;
    private static readonly byte[] paletteChunkType;
    private static readonly byte[] dataChunkType;
    private static readonly byte[] endChunkType;
    private static readonly byte[] profileChunkType;
    private static readonly uint[] crcTable;

    private Stream stream;

    #endregion

    #region Constructors

    static PngEncoder()
    {
        signature = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };
        headerChunkType = PdfEncoding.ASCII.GetBytes(StringLookup.Get(-1718454782));
        paletteChunkType = PdfEncoding.ASCII.GetBytes(StringLookup.Get(-1718454769));
        dataChunkType = PdfEncoding.ASCII.GetBytes(StringLookup.Get(-1718454764));
        endChunkType = PdfEncoding.ASCII.GetBytes(StringLookup.Get(-1718454751));
        profileChunkType = PdfEncoding.ASCII.GetBytes(StringLookup.Get(-1718454738));

        // Table-driven CRC-32: entry n is the remainder of byte n after eight shift-and-xor steps,
        // so UpdateCrc can process one byte per lookup.
        crcTable = new uint[256];
        for (uint n = 0u; n < 256u; n++)
        {
            uint crc = n;
            for (int bit = 0; bit < 8; bit++)
            {
                if ((crc & 1u) != 0u)
                    crc = 0xEDB88320u ^ (crc >> 1);
                else
                    crc >>= 1;
            }

            crcTable[n] = crc;
        }
    }

    private PngEncoder(Stream stream)
    {
        this.stream = stream;
        stream.Write(signature, 0, signature.Length);
    }

    #endregion

    #region Methods

    public static byte[] EncodeImage(int width, int height, int bitDepth, int componentCount, int colorType,
        byte[] iccProfile, byte[] palette, byte[] data)
    {
        MemoryStream output = new MemoryStream();
        PngEncoder encoder = new PngEncoder(output);

        encoder.WriteHeader(width, height, bitDepth, colorType);

        if (iccProfile != null && iccProfile.Length != 0)
            encoder.WriteProfile(iccProfile);

        if (palette != null && palette.Length != 0)
            encoder.WritePalette(palette);

        // Bytes per row, rounded up to whole bytes. Width 10, 1-bit, one component gives 10 bits;
        // (10+7)&-8 = 16, so the row is 2 bytes.
        int stride = ((width * bitDepth * componentCount + 7) & -8) / 8;
        encoder.WriteData(data, stride);
        encoder.WriteEnd();

        return output.ToArray();
    }

    private static uint UpdateCrc(uint crc, byte[] data, int offset, int count)
    {
        uint result = crc;
        for (int i = 0; i < count; i++)
            result = crcTable[(result ^ data[i + offset]) & 255] ^ (result >> 8);

        return result;
    }

    private void WriteHeader(int width, int height, int bitDepth, int colorType)
    {
        MemoryStream header = new MemoryStream();
        WriteInt(width, header);
        WriteInt(height, header);
        header.WriteByte((byte)bitDepth);
        header.WriteByte((byte)colorType);
        // Compression, filter and interlace methods are all 0, which in the PNG header means
        // deflate, per-row filtering and no interlacing.
        header.WriteByte(0);
        header.WriteByte(0);
        header.WriteByte(0);

        this.WriteChunk(headerChunkType, header.ToArray());
    }

    private void WriteEnd()
    {
        this.WriteChunk(endChunkType, new byte[0]);
    }

    private void WriteData(byte[] data, int stride)
    {
        MemoryStream compressed = new MemoryStream();
        // Compression level 5; the stream must be disposed before ToArray so that the compressed
        // output is complete.
        using (ZOutputStream zlib = new ZOutputStream(compressed, 5))
        {
            int offset = 0;
            // Each row gets filter type 0, so rows are stored unfiltered. The loop stops one row
            // early and the tail is written below: 6 bytes at stride 2 gives rows at 0 and 2 here
            // and the last at 4. A short final row is written as is, and empty data writes no
            // rows.
            for (; offset < data.Length - stride; offset += stride)
            {
                zlib.WriteByte(0);
                zlib.Write(data, offset, stride);
            }

            int remaining = data.Length - offset;
            if (remaining > 0)
            {
                zlib.WriteByte(0);
                zlib.Write(data, offset, remaining);
            }
        }

        this.WriteChunk(dataChunkType, compressed.ToArray());
    }

    private void WritePalette(byte[] palette)
    {
        this.WriteChunk(paletteChunkType, palette);
    }

    private void WriteProfile(byte[] profile)
    {
        MemoryStream content = new MemoryStream();
        // Profile name "ICC", its zero terminator, then compression method 0, followed by the
        // zlib-compressed profile.
        content.WriteByte((byte)'I');
        content.WriteByte((byte)'C');
        content.WriteByte((byte)'C');
        content.WriteByte(0);
        content.WriteByte(0);

        using (ZOutputStream zlib = new ZOutputStream(content, 5))
            zlib.Write(profile, 0, profile.Length);

        this.WriteChunk(profileChunkType, content.ToArray());
    }

    private void WriteInt(int value)
    {
        WriteInt(value, this.stream);
    }

    private static void WriteInt(int value, Stream target)
    {
        // Most significant byte first, as PNG integers require.
        target.WriteByte((byte)(value >> 24));
        target.WriteByte((byte)(value >> 16));
        target.WriteByte((byte)(value >> 8));
        target.WriteByte((byte)value);
    }

    private void WriteChunk(byte[] type, byte[] data)
    {
        this.WriteInt(data.Length);
        this.stream.Write(type, 0, 4);
        this.stream.Write(data, 0, data.Length);

        // The CRC starts from all ones, covers the type and the data but not the length, and is
        // inverted at the end.
        uint crc = UpdateCrc(uint.MaxValue, type, 0, type.Length);
        crc = UpdateCrc(crc, data, 0, data.Length) ^ uint.MaxValue;
        this.WriteInt((int)crc);
    }

    #endregion
}
