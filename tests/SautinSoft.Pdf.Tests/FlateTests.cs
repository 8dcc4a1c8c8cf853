using System;
using System.IO;
using System.IO.Compression;
using SautinSoft.Pdf.Filters;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class FlateTests
    {
        // 100 KB of text whose runs repeat text from about 30 KB back, so matches reach across the
        // 32 KiB window as it wraps.
        private static readonly byte[] Data = MakeData();

        private static byte[] MakeData()
        {
            var random = new Random(7);
            byte[] data = new byte[100_000];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = i < 30_000 || random.Next(50) == 0 ? (byte)random.Next(32, 127) : data[i - 30_000 + i % 1000];
            }
            return data;
        }

        private static byte[] Zlib(byte[] data, CompressionLevel level)
        {
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(output, level, true))
            {
                zlib.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        private static byte[] Decode(byte[] encoded) => new PdfFlateDecodeFilter().C(encoded);

        [Fact]
        public void ZlibDataDecodesThroughStoredFixedAndDynamicBlocks()
        {
            // Bits 1-2 of the byte after the zlib header give the first block's type: 0 stored,
            // 1 fixed Huffman, 2 dynamic Huffman.
            foreach ((byte[] data, CompressionLevel level, int type) in new[] { (Data, CompressionLevel.NoCompression, 0), (Data, CompressionLevel.Fastest, 1), (Data, CompressionLevel.Optimal, 2), (Data, CompressionLevel.SmallestSize, 2) })
            {
                byte[] encoded = Zlib(data, level);
                Assert.Equal(type, (encoded[2] >> 1) & 3);
                Assert.Equal(data, Decode(encoded));
            }

            // Without a zlib header, the data is read as raw deflate from the start.
            var raw = new MemoryStream();
            using (var deflate = new DeflateStream(raw, CompressionLevel.Optimal, true))
            {
                deflate.Write(Data, 0, Data.Length);
            }
            Assert.Equal(Data, Decode(raw.ToArray()));
        }

        [Fact]
        public void DataCutShortKeepsWhatWasDecoded()
        {
            byte[] encoded = Zlib(Data, CompressionLevel.Optimal);
            byte[] half = Decode(encoded[..(encoded.Length / 2)]);
            Assert.InRange(half.Length, 1, Data.Length - 1);
            Assert.Equal(Data[..half.Length], half);
            // Without the Adler-32 trailer, all the blocks are still there.
            Assert.Equal(Data, Decode(encoded[..^4]));
        }

        [Fact]
        public void WrongTrailerKeepsTheOutputAndBadHeaderThrows()
        {
            byte[] encoded = Zlib(Data, CompressionLevel.Optimal);
            encoded[^1] ^= 1;
            Assert.Equal(Data, Decode(encoded));

            // Header bytes that are no multiple of 31 are no zlib header: read as raw deflate, the
            // 0x78 starts a stored block whose length and its complement don't match.
            encoded[1] ^= 1;
            Assert.Throws<InvalidPdfFilterEncodedDataException>(() => Decode(encoded));
        }

        [Fact]
        public void TrailerAndWindowSizeAreChecked()
        {
            // The zlib stream of no bytes: header, an empty fixed block, Adler-32 1.
            Assert.Empty(Decode(new byte[] { 0x78, 0x9C, 0x03, 0x00, 0x00, 0x00, 0x00, 0x01 }));
            // With no output to keep, a wrong trailer throws.
            Assert.Throws<InvalidPdfFilterEncodedDataException>(() => Decode(new byte[] { 0x78, 0x9C, 0x03, 0x00, 0x00, 0x00, 0x00, 0x02 }));
            // 0x88 asks for a 64 KiB window, more than deflate allows.
            Assert.Throws<InvalidPdfFilterEncodedDataException>(() => Decode(new byte[] { 0x88, 0x1C, 0x03, 0x00, 0x00, 0x00, 0x00, 0x01 }));
        }
    }
}
