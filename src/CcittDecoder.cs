/*
 * Turns CCITT fax data into packed bilevel rows. Decode reads the filter parameters and then loops
 * over rows. For each row it handles optional byte alignment, end-of-line codes and the one- or
 * two-dimensional tag bit. It then fills a list of changing elements, paints them into bytes and
 * keeps the list as the reference line for the next row. Run codes are looked up in two
 * dictionaries built once from CcittEncoder's tables, so encoding and decoding share the same code
 * strings.
 */
using System;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Decodes CCITTFaxDecode image data (Group 3 one- and two-dimensional, Group 4) into packed rows
/// of one bit per pixel, black as 0 unless BlackIs1 is set.
/// </summary>
internal static class CcittDecoder
{
    /// <summary>
    /// Built once, when the type is first used, from the encoder's string tables rather than from
    /// separate copies.
    /// </summary>
    private static readonly Dictionary<int, int> WhiteCodes = BuildCodes(CcittEncoder.WhiteTerminating, CcittEncoder.WhiteMakeup);
    private static readonly Dictionary<int, int> BlackCodes = BuildCodes(CcittEncoder.BlackTerminating, CcittEncoder.BlackMakeup);

    /// <summary>
    /// Keys are the code length shifted above the code bits; values are run lengths.
    /// </summary>
    private static Dictionary<int, int> BuildCodes(string[] terminating, string[] makeup)
    {
        var codes = new Dictionary<int, int>();
        // The length is part of the key because codes of different lengths can have the same
        // value, for example "010" and "0010" both read as 2. This gives keys 3<<16|2 and 4<<16|2.
        // A repeated key overwrites the earlier run.
        void Add(string bits, int run) => codes[bits.Length << 16 | Convert.ToInt32(bits, 2)] = run;
        // A terminating code's index is its run length, from 0 to 63.
        for (int i = 0; i < terminating.Length; i++)
            Add(terminating[i], i);
        // Make-up index i stands for (i+1)*64, so index 0 is 64 and index 26 is 1728.
        for (int i = 0; i < makeup.Length; i++)
            Add(makeup[i], (i + 1) * 64);
        // The extended codes go into both the white and the black table, from 1792 in steps of 64
        // up to 2560 at index 12.
        for (int i = 0; i < CcittEncoder.ExtendedMakeup.Length; i++)
            Add(CcittEncoder.ExtendedMakeup[i], 1792 + i * 64);
        return codes;
    }

    /// <summary>
    /// Reads bits most significant first. Position is public so that Decode can round it up to a
    /// byte boundary.
    /// </summary>
    private sealed class BitReader
    {
        private readonly byte[] data;
        public long Position;

        public BitReader(byte[] data)
        {
            this.data = data;
        }

        public bool AtEnd => Position >= (long)data.Length * 8;

        /// <summary>The next bit, 0 past the end.</summary>
        public int Peek(long offset = 0)
        {
            long bit = Position + offset;
            // For example, bit 10 is in byte 1 at shift 7-2=5.
            return bit >= (long)data.Length * 8 ? 0 : (data[bit >> 3] >> (7 - (int)(bit & 7))) & 1;
        }

        public int Read()
        {
            int bit = Peek();
            Position++;
            return bit;
        }

        /// <summary>Consumes an end-of-line code (at least 11 zeros, then 1) if one comes next.</summary>
        public bool SkipEndOfLine()
        {
            int zeros = 0;
            // Counts up to 64 zeros without running past the data.
            while (zeros < 64 && Position + zeros < (long)data.Length * 8 && Peek(zeros) == 0)
                zeros++;
            // Needs at least 11 zeros and a following 1 inside the data. Otherwise nothing is
            // consumed.
            if (zeros < 11 || Peek(zeros) != 1 || Position + zeros >= (long)data.Length * 8)
                return false;
            Position += zeros + 1;
            return true;
        }
    }

    public static byte[] Decode(byte[] data, PdfDictionary parms)
    {
        // A negative K gives only two-dimensional rows, 0 gives only one-dimensional rows, and a
        // positive K gives rows chosen by a tag bit. A Rows value of 0 or less means decoding goes
        // on until the data stops.
        int k = parms != null ? SautinSoft.Pdf.Filters.PdfFilter.GetParameter(parms, PdfName.K, 0) : 0;
        int columns = parms != null ? SautinSoft.Pdf.Filters.PdfFilter.GetParameter(parms, PdfName.Columns, 1728) : 1728;
        int rows = parms != null ? SautinSoft.Pdf.Filters.PdfFilter.GetParameter(parms, PdfName.Rows, 0) : 0;
        bool blackIs1 = parms != null && DictionaryChain.GetEntryOrDefault(parms, PdfName.BlackIs1, PdfBoolean.False).Value;
        bool byteAlign = parms != null && DictionaryChain.GetEntryOrDefault(parms, PdfName.EncodedByteAlign, PdfBoolean.False).Value;

        var reader = new BitReader(data);
        // For example, 1728 columns give 216 bytes and 10 columns give 2.
        int rowBytes = (columns + 7) / 8;
        var output = new List<byte>();
        // Changing elements: even indexes start black runs, odd indexes start white runs.
        var reference = new List<int> { columns, columns };
        var current = new List<int>();
        for (int row = 0; rows <= 0 || row < rows; row++)
        {
            if (byteAlign)
                reader.Position = (reader.Position + 7) & ~7L;
            // An end-of-line code is optional and is never looked for when K is negative. A second
            // one straight after the first ends decoding.
            bool endOfLine = k >= 0 && reader.SkipEndOfLine();
            if (endOfLine && k >= 0 && reader.SkipEndOfLine())
                break;
            // When K is positive, the tag bit is read whether or not an end-of-line code came
            // first, and 0 selects two-dimensional coding.
            bool twoDimensional = k < 0 || (k > 0 && reader.Read() == 0);
            if (reader.AtEnd)
                break;
            current.Clear();
            // A row that fails to decode is dropped and the rows already decoded are returned.
            if (!(twoDimensional ? DecodeTwoDimensional(reader, reference, current, columns) : DecodeOneDimensional(reader, current, columns)))
                break;

            var line = new byte[rowBytes];
            bool black = false;
            int position = 0;
            // The first run is white and colours alternate at each change. A pixel bit is set when
            // black equals blackIs1, so by default white is 1. For example, with 8 columns and
            // changes [3,5,8] the byte is 0xE7.
            foreach (int change in current)
            {
                int end = Math.Min(change, columns);
                for (int x = position; x < end; x++)
                {
                    if (black == blackIs1)
                        line[x >> 3] |= (byte)(0x80 >> (x & 7));
                }
                // Never moves backwards, even if a change lies before the current position.
                position = Math.Max(position, end);
                black = !black;
            }
            // Pixels after the last change take the colour reached by then.
            for (int x = position; x < columns; x++)
            {
                if (black == blackIs1)
                    line[x >> 3] |= (byte)(0x80 >> (x & 7));
            }
            output.AddRange(line);

            // The decoded row becomes the reference line and the old list is reused, to be cleared
            // at the start of the next row. The two edge entries let the b1 and b2 search end at
            // columns.
            var swap = reference;
            reference = current;
            current = swap;
            reference.Add(columns);
            reference.Add(columns);
        }
        return output.ToArray();
    }

    private static int ReadRun(BitReader reader, bool black)
    {
        Dictionary<int, int> codes = black ? BlackCodes : WhiteCodes;
        int total = 0;
        while (true)
        {
            int code = 0, run = -1;
            // No code is longer than 13 bits, and none is shorter than 2, so lookups start at
            // length 2.
            for (int length = 1; length <= 13; length++)
            {
                code = code << 1 | reader.Read();
                if (length >= 2 && codes.TryGetValue(length << 16 | code, out run))
                    break;
                run = -1;
            }
            if (run < 0)
                return -1;
            total += run;
            // A make-up run of 64 or more is followed by more codes. For example, a white run of
            // 100 is read as 64 and then 36.
            if (run < 64)
                return total;
        }
    }

    /// <summary>
    /// Starts with a white run, so a first black pixel gives a white run of 0 and a change at 0.
    /// Positions past columns are clipped when the row is painted.
    /// </summary>
    private static bool DecodeOneDimensional(BitReader reader, List<int> changes, int columns)
    {
        int position = 0;
        bool black = false;
        while (position < columns)
        {
            int run = ReadRun(reader, black);
            if (run < 0)
                return false;
            position += run;
            changes.Add(position);
            black = !black;
        }
        return true;
    }

    private static bool DecodeTwoDimensional(BitReader reader, List<int> reference, List<int> changes, int columns)
    {
        // -1 stands for the position before the first pixel.
        int a0 = -1;
        bool black = false;
        while (a0 < columns)
        {
            // b1: the first change on the reference line after a0 to the color opposite a0's.
            int index = 0;
            // Skips entries at or before a0 and entries with the wrong parity. While the current
            // colour is white, the search needs an even index, which is a change to black.
            while (index < reference.Count && (reference[index] <= a0 || (index % 2 == 1) != black))
                index++;
            int b1 = index < reference.Count ? reference[index] : columns;
            int b2 = index + 1 < reference.Count ? reference[index + 1] : columns;

            // Mode prefixes: "1" is vertical 0, "011" and "010" are vertical +1 and -1, "001" is
            // horizontal, and "0001" is pass.
            if (reader.Read() == 1)
            {
                a0 = AddChange(changes, b1, columns);
                black = !black;
                continue;
            }
            if (reader.Read() == 1)
            {
                int vertical = reader.Read() == 1 ? 1 : -1;
                a0 = AddChange(changes, b1 + vertical, columns);
                black = !black;
                continue;
            }
            if (reader.Read() == 1)
            {
                // At the start of a row a0 is -1, so the runs count from 0. For example, runs of 5
                // and 3 add changes at 5 and 8, and the colour stays the same.
                int start = Math.Max(a0, 0);
                int first = ReadRun(reader, black), second = first < 0 ? -1 : ReadRun(reader, !black);
                if (second < 0)
                    return false;
                AddChange(changes, start + first, columns);
                a0 = AddChange(changes, start + first + second, columns);
                continue;
            }
            if (reader.Read() == 1)
            {
                // Pass mode records no change and keeps the colour.
                a0 = b2;
                continue;
            }
            int bit5 = reader.Read(), bit6 = reader.Read();
            if (bit5 == 1)
            {
                // "000011" gives +2 and "000010" gives -2.
                a0 = AddChange(changes, b1 + (bit6 == 1 ? 2 : -2), columns);
                black = !black;
                continue;
            }
            if (bit6 == 1 && reader.Read() is int bit7)
            {
                // "0000011" gives +3 and "0000010" gives -3.
                a0 = AddChange(changes, b1 + (bit7 == 1 ? 3 : -3), columns);
                black = !black;
                continue;
            }
            // End of block, an extension or damaged data.
            return false;
        }
        return true;
    }

    private static int AddChange(List<int> changes, int position, int columns)
    {
        // Clamps the position to 0 through columns and to no less than the previous change, so the
        // list never decreases. For example, 104 with 100 columns becomes 100, which ends the row
        // loop.
        position = Math.Max(0, Math.Min(position, columns));
        if (changes.Count > 0 && position < changes[changes.Count - 1])
            position = changes[changes.Count - 1];
        changes.Add(position);
        return position;
    }
}
