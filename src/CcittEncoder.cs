/*
 * Converts RGBA pixels to bilevel rows by luminance and writes them with BitWriter in one of three
 * codings. The coding is chosen by the compression argument. The rows are held in two bool arrays
 * that are swapped after each row, so the previous row serves as the reference for two-dimensional
 * coding. The first reference row is all white. The output is padded to a whole byte before it is
 * returned.
 */
using System.IO;

/// <summary>
/// Encodes RGBA pixels as bilevel CCITT data for TIFF: Modified Huffman rows (RLE), Group 3
/// one-dimensional rows each after an EOL, or Group 4 two-dimensional rows. Luminance below one
/// half is black, which is 1.
/// </summary>
internal static class CcittEncoder
{
    /// <summary>
    /// The index is the run length, from 0 to 63.
    /// </summary>
    internal static readonly string[] WhiteTerminating =
    {
        "00110101", "000111", "0111", "1000", "1011", "1100", "1110", "1111", "10011", "10100", "00111", "01000",
        "001000", "000011", "110100", "110101", "101010", "101011", "0100111", "0001100", "0001000", "0010111",
        "0000011", "0000100", "0101000", "0101011", "0010011", "0100100", "0011000", "00000010", "00000011",
        "00011010", "00011011", "00010010", "00010011", "00010100", "00010101", "00010110", "00010111", "00101000",
        "00101001", "00101010", "00101011", "00101100", "00101101", "00000100", "00000101", "00001010", "00001011",
        "01010010", "01010011", "01010100", "01010101", "00100100", "00100101", "01011000", "01011001", "01011010",
        "01011011", "01001010", "01001011", "00110010", "00110011", "00110100"
    };

    /// <summary>
    /// Index i codes a run of (i+1)*64.
    /// </summary>
    internal static readonly string[] WhiteMakeup =
    {
        "11011", "10010", "010111", "0110111", "00110110", "00110111", "01100100", "01100101", "01101000", "01100111",
        "011001100", "011001101", "011010010", "011010011", "011010100", "011010101", "011010110", "011010111",
        "011011000", "011011001", "011011010", "011011011", "010011000", "010011001", "010011010", "011000", "010011011"
    };

    internal static readonly string[] BlackTerminating =
    {
        "0000110111", "010", "11", "10", "011", "0011", "0010", "00011", "000101", "000100", "0000100", "0000101",
        "0000111", "00000100", "00000111", "000011000", "0000010111", "0000011000", "0000001000", "00001100111",
        "00001101000", "00001101100", "00000110111", "00000101000", "00000010111", "00000011000", "000011001010",
        "000011001011", "000011001100", "000011001101", "000001101000", "000001101001", "000001101010", "000001101011",
        "000011010010", "000011010011", "000011010100", "000011010101", "000011010110", "000011010111", "000001101100",
        "000001101101", "000011011010", "000011011011", "000001010100", "000001010101", "000001010110", "000001010111",
        "000001100100", "000001100101", "000001010010", "000001010011", "000000100100", "000000110111", "000000111000",
        "000000100111", "000000101000", "000001011000", "000001011001", "000000101011", "000000101100", "000001011010",
        "000001100110", "000001100111"
    };

    internal static readonly string[] BlackMakeup =
    {
        "0000001111", "000011001000", "000011001001", "000001011011", "000000110011", "000000110100", "000000110101",
        "0000001101100", "0000001101101", "0000001001010", "0000001001011", "0000001001100", "0000001001101",
        "0000001110010", "0000001110011", "0000001110100", "0000001110101", "0000001110110", "0000001110111",
        "0000001010010", "0000001010011", "0000001010100", "0000001010101", "0000001011010", "0000001011011",
        "0000001100100", "0000001100101"
    };

    /// <summary>
    /// Make-up codes for 1792 to 2560, shared by both colors.
    /// </summary>
    internal static readonly string[] ExtendedMakeup =
    {
        "00000001000", "00000001100", "00000001101", "000000010010", "000000010011", "000000010100", "000000010101",
        "000000010110", "000000010111", "000000011100", "000000011101", "000000011110", "000000011111"
    };

    /// <summary>
    /// Indexed by a1-b1+3, so index 3 is offset 0.
    /// </summary>
    private static readonly string[] Vertical = { "0000010", "000010", "010", "1", "011", "000011", "0000011" };

    /// <summary>
    /// Packs bits most significant first and writes a byte to Output after every eighth bit.
    /// </summary>
    private sealed class BitWriter
    {
        public readonly MemoryStream Output = new MemoryStream();
        private int buffer;
        private int count;

        public void Write(string bits)
        {
            foreach (char bit in bits)
            {
                // Each character is taken as the digit '0' or '1'.
                buffer = (buffer << 1) | (bit - '0');
                if (++count == 8)
                {
                    Output.WriteByte((byte)buffer);
                    buffer = count = 0;
                }
            }
        }

        public void Align()
        {
            // Pads with zeros and does nothing when the writer is already on a byte boundary.
            while (count != 0)
                Write("0");
        }
    }

    public static byte[] Encode(byte[] rgba, int width, int height, FilterParams compression)
    {
        var writer = new BitWriter();
        var reference = new bool[width];
        var line = new bool[width];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int i = (y * width + x) * 4;
                // The weights add up to 1000 and 127500 is 127.5*1000, so a grey of 127 is black
                // and 128 is white. Alpha is not read.
                line[x] = rgba[i] * 299 + rgba[i + 1] * 587 + rgba[i + 2] * 114 < 127500;
            }
            if (compression == FilterParams.CCITTFAX4)
                EncodeTwoDimensional(writer, line, reference);
            else
            {
                if (compression == FilterParams.CCITTFAX3)
                    writer.Write("000000000001");
                int position = 0;
                bool color = false;
                while (position < width)
                {
                    // Starting at position-1 makes the scan begin at position itself. A black
                    // first pixel gives a white run of 0.
                    int end = NextChange(line, position - 1, color);
                    WriteRun(writer, end - position, color);
                    position = end;
                    color = !color;
                }
                // Each RLE row starts on a byte boundary.
                if (compression == FilterParams.CCITTRLE)
                    writer.Align();
            }
            var swap = reference;
            reference = line;
            line = swap;
        }
        if (compression == FilterParams.CCITTFAX4)
            writer.Write("000000000001000000000001");
        writer.Align();
        return writer.Output.ToArray();
    }

    /// <summary>
    /// The first position after start whose color differs from color; the width when there is none.
    /// </summary>
    private static int NextChange(bool[] line, int start, bool color)
    {
        // A start of -1 scans from pixel 0.
        int position = start + 1;
        while (position < line.Length && line[position] == color)
            position++;
        return position;
    }

    private static void WriteRun(BitWriter writer, int run, bool black)
    {
        // For example, a run of 3000 writes the 2560 code and leaves 440. Then it writes make-up
        // index 5 for 384 and terminating code 56.
        while (run >= 2560)
        {
            writer.Write(ExtendedMakeup[12]);
            run -= 2560;
        }
        if (run >= 1792)
        {
            // For example, 1800 gives index 0 for 1792 and leaves 8.
            writer.Write(ExtendedMakeup[run / 64 - 28]);
            run %= 64;
        }
        else if (run >= 64)
        {
            writer.Write((black ? BlackMakeup : WhiteMakeup)[run / 64 - 1]);
            run %= 64;
        }
        writer.Write((black ? BlackTerminating : WhiteTerminating)[run]);
    }

    private static void EncodeTwoDimensional(BitWriter writer, bool[] line, bool[] reference)
    {
        int width = line.Length;
        // Begins before the first pixel, white, as the decoder does.
        int a0 = -1;
        bool color = false;
        while (a0 < width)
        {
            int a1 = NextChange(line, a0, color);
            // b1 is the first change on the reference line after a0 to the opposite color.
            int b1 = a0 + 1;
            // Finds where the reference changes to the colour opposite to color, with the pixel
            // before 0 taken as white.
            while (b1 < width && !(reference[b1] != color && (b1 == 0 ? false : reference[b1 - 1]) == color))
                b1++;
            int b2 = NextChange(reference, b1, !color);
            // Pass mode moves a0 to b2 and keeps the colour.
            if (b2 < a1)
            {
                writer.Write("0001");
                a0 = b2;
            }
            else if (a1 - b1 >= -3 && a1 - b1 <= 3)
            {
                writer.Write(Vertical[a1 - b1 + 3]);
                a0 = a1;
                color = !color;
            }
            else
            {
                int a2 = NextChange(line, a1, !color);
                writer.Write("001");
                // At the start of a row a0 is -1, so the first run counts from 0.
                WriteRun(writer, a1 - (a0 < 0 ? 0 : a0), color);
                WriteRun(writer, a2 - a1, !color);
                a0 = a2;
            }
        }
    }
}
