/*
 * Exercises the PDF content model end to end: drawing formatted text and paths onto pages, parsing
 * raw operator bytes into elements, resolving fonts, colours and XObjects through resources,
 * running stream filters both ways, and flattening form XObjects. Most tests call ReadContent,
 * which installs operator text as a page's unfiltered content stream and reparses it, so the
 * assertions see exactly what the parser makes of those bytes. CreateStream and ReadStream write
 * and read a stream in its decoded or encoded state, which lets the filter tests compare both
 * sides. PlacedFills walks the element tree with its accumulated transforms to check where filled
 * paths land.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Marked;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class ContentTests
    {
        // Content operators written by the library go through hidden strings, so page content here
        // is built from plain operator bytes and read back through the page's Content.
        private static PdfContent ReadContent(PdfDocument document, string operators, PdfDictionary resources = null)
        {
            // Each call adds a fresh page to the document, so several calls in one test each parse
            // into their own page.
            PdfPage page = document.Pages.Add();
            // The stream is written in the decoded state with no filters, so the operator bytes
            // are stored exactly as given.
            page.GetDictionary()[PdfName.Contents] = PdfIndirectObject.Create(CreateStream(Encoding.Latin1.GetBytes(operators), PdfStreamDataState.Decoded));
            if (resources != null)
            {
                page.GetDictionary()[PdfName.Resources] = resources;
            }
            // Invalidating makes the next read of Content parse the newly set Contents and
            // Resources.
            page.InvalidateContent();
            return page.Content;
        }

        /// <summary>
        /// Filters are added before the stream is opened, so writing in the Decoded state runs the
        /// data through them, while the Encoded state stores bytes that are already filtered; the
        /// filters keep the order they are given in.
        /// </summary>
        private static PdfStream CreateStream(byte[] data, PdfStreamDataState state, params PdfFilterType[] filters)
        {
            PdfStream stream = PdfStream.Create();
            foreach (PdfFilterType filter in filters)
            {
                stream.Filters.AddFilter(filter);
            }
            using (Stream output = stream.Open(PdfStreamDataMode.Write, state))
            {
                output.Write(data, 0, data.Length);
            }
            return stream;
        }

        /// <summary>
        /// Reads the whole stream in the requested state: Decoded undoes the filters, Encoded
        /// returns the stored bytes, which the Flate test compares against plain zlib output.
        /// </summary>
        private static byte[] ReadStream(PdfStream stream, PdfStreamDataState state)
        {
            using (Stream input = stream.Open(PdfStreamDataMode.Read, state))
            {
                var buffer = new MemoryStream();
                input.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Decodes a shown string back to characters through the element's own font; the cast to
        /// PdfString means it suits Tj-style text and not TJ arrays.
        /// </summary>
        private static string TextOf(PdfTextContent text)
        {
            PdfBasicFont font = text.Format.Text.GetFont(out _);
            return string.Concat(font.DecodeGlyphs((PdfString)text.EncodedText.GetStringOrArray()).Select(glyph => new string(glyph.GetText())));
        }

        /// <summary>
        /// Builds a PdfDictionary from name and value pairs so nested resource dictionaries can be
        /// written inline.
        /// </summary>
        private static PdfDictionary Dictionary(params (string Key, PdfBasicObject Value)[] entries)
        {
            PdfDictionary dictionary = PdfDictionary.Create();
            foreach (var (key, value) in entries)
            {
                dictionary[PdfName.Create(key)] = value;
            }
            return dictionary;
        }

        private static PdfArray Array(params PdfBasicObject[] items) => PdfArray.Create(items);

        [Fact]
        public void FormattedTextIsDrawnWithFontSizeColourAndWrapping()
        {
            using var document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            // The red colour and 12 point size are checked on every drawn line below.
            using var text = new PdfFormattedText { FontSize = 12, Color = PdfColor.FromRgb(1, 0, 0) };
            text.Append("one two three four five six").AppendLine().Append("end");
            // One 12 point line, measured on a separate text, is the unit for the line-count
            // checks.
            double singleLineHeight = new PdfFormattedText { FontSize = 12 }.Append("x").Height;
            // The text has exactly one explicit line break, so its height is two lines.
            Assert.Equal(2 * singleLineHeight, text.Height, 6);
            double unwrappedWidth = text.Width;

            // Half the unwrapped width forces the long first line to wrap, giving at least three
            // lines.
            text.MaxTextWidth = unwrappedWidth / 2;
            text.TextAlignment = PdfTextAlignment.Right;
            Assert.True(text.Width <= text.MaxTextWidth && text.Height >= 3 * singleLineHeight);
            page.Content.DrawText(text, new PdfPoint(100, 500));

            PdfTextContent[] lines = page.Content.Elements.OfType<PdfTextContent>().ToArray();
            Assert.True(lines.Length >= 3);
            // Trimming each line and joining with spaces gives back the source text, so wrapping
            // splits only at spaces and drops no words.
            Assert.Equal("one two three four five six end", string.Join(" ", lines.Select(line => TextOf(line).Trim())));
            Assert.Equal("end", TextOf(lines.Last()));
            foreach (PdfTextContent line in lines)
            {
                // Right-aligned lines end at the right edge of the MaxTextWidth box, one under another.
                Assert.Equal(100 + text.MaxTextWidth, line.Bounds.Right, 3);
                Assert.Equal(PdfColor.FromRgb(1, 0, 0), line.Format.Fill.Color);
                Assert.True(line.Format.Text.IsFilled);
                PdfBasicFont font = line.Format.Text.GetFont(out double size);
                Assert.Equal(12, size);
                // No font was set on the text, so the lines use the standard Helvetica.
                Assert.Equal("Helvetica", font.BaseFontName);
            }
            // The origin is the bottom-left of the text block, and lines are one line height apart.
            Assert.InRange(lines.Last().Bounds.Bottom, 500, 500 + singleLineHeight);
            Assert.All(lines.Zip(lines.Skip(1), (upper, lower) => upper.TextTransform.OffsetY - lower.TextTransform.OffsetY), step => Assert.Equal(singleLineHeight, step, 6));
        }

        [Fact]
        public void SystemFontIsEmbeddedAsTrueTypeAndDecodesBack()
        {
            // OrderBy is stable, so a DejaVu or Liberation face is used when the system has one,
            // otherwise the first listed face.
            PdfFontFace face = PdfFonts.SystemFontFaces.OrderBy(f => f.Name.StartsWith("DejaVu") || f.Name.StartsWith("Liberation") ? 0 : 1).First();
            using var document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            using var text = new PdfFormattedText { Font = new PdfFont(face, 14) };
            // The é is outside ASCII, so the decode check below covers more than plain letters.
            text.Append("Sys é");
            page.Content.DrawText(text, new PdfPoint(10, 10));
            // Ending the edit writes the drawn content out before its font dictionary is
            // inspected.
            page.Content.EndEdit(true);

            PdfTextContent drawn = page.Content.Elements.OfType<PdfTextContent>().Single();
            PdfDictionary fontDictionary = drawn.Format.Text.GetFont(out double size).GetDictionary();
            Assert.Equal(14, size);
            Assert.Equal(PdfName.Create("TrueType"), fontDictionary[PdfName.Subtype]);
            var descriptor = (PdfDictionary)((PdfIndirectObject)fontDictionary[PdfName.FontDescriptor]).Value;
            byte[] program = ReadStream((PdfStream)((PdfIndirectObject)descriptor[PdfName.Create("FontFile2")]).Value, PdfStreamDataState.Decoded);
            // An embedded TrueType program begins with the sfnt version 0x00010000, which these
            // four bytes are.
            Assert.Equal(new byte[] { 0, 1, 0, 0 }, program.Take(4).ToArray());

            // The written dictionary alone gives back the text and the advances that were measured.
            PdfBasicFont reread = PdfBasicFont.FromDictionary(fontDictionary);
            GlyphInfo[] glyphs = reread.DecodeGlyphs((PdfString)drawn.EncodedText.GetStringOrArray());
            Assert.Equal("Sys é", string.Concat(glyphs.Select(glyph => new string(glyph.GetText()))));
            // The per-glyph values summed and multiplied by the 14 point size must match the
            // measured width to 3 decimals.
            Assert.Equal(text.Width, glyphs.Sum(glyph => glyph.jom()) * 14, 3);
        }

        [Fact]
        public void PathFormatsAreKeptAndWrittenToAFlateContentStream()
        {
            using var document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            PdfPathContent path = page.Content.Elements.AddPath();
            // An open line subpath followed by a closed rectangle subpath, which the Subpaths
            // check below expects as false then true.
            path.BeginSubpath(0, 0).LineTo(10, 10);
            path.AddRectangle(5, 5, 20, 30);
            PdfContentFormat format = path.Format;
            format.Stroke.IsApplied = true;
            format.Stroke.Color = PdfColor.FromCmyk(0, 1, 0, 0);
            format.Stroke.Width = 2;
            // The phase comes first and the dash lengths after it: phase 1 over dashes of 3 and
            // gaps of 2.
            format.Stroke.DashPattern = new PdfLineDashPattern(1, 3, 2);
            format.Fill.IsApplied = true;
            format.Fill.Rule = PdfFillRule.EvenOdd;
            format.Fill.Color = PdfColor.FromGray(0.5);
            format.Clip.IsApplied = true;

            // Bounds take in both the line from 0,0 to 10,10 and the 20 by 30 rectangle at 5,5,
            // giving 0,0 to 25,35.
            Assert.Equal((0.0, 0.0, 25.0, 35.0), (path.Bounds.Left, path.Bounds.Bottom, path.Bounds.Right, path.Bounds.Top));
            Assert.Equal(new double[] { 3, 2 }, format.Stroke.DashPattern.Array);
            Assert.Equal(1, format.Stroke.DashPattern.Phase);
            Assert.True(format.Clip.IsApplied && format.Fill.IsApplied && format.Stroke.IsApplied);
            Assert.Equal(new[] { false, true }, path.Subpaths.Select(subpath => subpath.IsClosed));

            // Ending the edit writes the page content, which the next lines find as one indirect
            // stream with a single Flate filter.
            page.Content.EndEdit(true);
            var contents = (PdfStream)((PdfIndirectObject)page.GetDictionary()[PdfName.Contents]).Value;
            Assert.Equal(PdfFilterType.FlateDecode, contents.Filters.Single().FilterType);
            string written = Encoding.ASCII.GetString(ReadStream(contents, PdfStreamDataState.Decoded));
            // The written operators follow PDF content syntax: the dash array with its phase, the
            // re operands and the CMYK stroke components.
            Assert.Contains("[3 2]1 ", written);
            Assert.Contains("5 5 20 30 ", written);
            Assert.Contains("0 1 0 0 ", written);
        }

        [Fact]
        public void PlainContentStreamIsReadIntoElements()
        {
            using var document = new PdfDocument();
            // q and Q bracket the stroked red line, so it becomes a group holding one path while
            // the text after Q stays at the top level; /F1 is in no resources here.
            PdfContent content = ReadContent(document, "q 1 0 0 RG [3 2] 0 d 0 0 m 10 10 l S Q BT /F1 12 Tf (Hi) Tj [(A) -500 (B)] TJ ET");

            var group = (PdfContentGroup)content.Elements.First();
            var path = (PdfPathContent)group.Elements.Single();
            Assert.True(path.Format.Stroke.IsApplied);
            Assert.False(path.Format.Fill.IsApplied);
            Assert.Equal(PdfColor.FromRgb(1, 0, 0), path.Format.Stroke.Color);
            Assert.Equal(new double[] { 3, 2 }, path.Format.Stroke.DashPattern.Array);
            Assert.Equal(new PdfPoint(10, 10), path.Subpaths.Single().Segments.Last().EndPoint);

            PdfTextContent[] texts = content.Elements.OfType<PdfTextContent>().ToArray();
            Assert.Equal("Hi", TextOf(texts[0]));
            texts[0].Format.Text.GetFont(out double size);
            Assert.Equal(12, size);
            // The array text starts where "Hi" ends, and the -500 adjustment adds half the size.
            Assert.Equal(texts[0].Bounds.Right, texts[1].TextTransform.OffsetX, 6);
            var array = (PdfArray)texts[1].EncodedText.GetStringOrArray();
            Assert.Equal(3, array.Count);
            // A second page parses AB shown as one string with no adjustment, as the width
            // baseline.
            var alone = (PdfTextContent)ReadContent(document, "BT /F1 12 Tf (AB) Tj ET").Elements.Single();
            // TJ numbers are thousandths of the font size, so -500 at size 12 is 500 / 1000 * 12 =
            // 6 units.
            Assert.Equal(alone.Bounds.Width + 6, texts[1].Bounds.Width, 6);
        }

        [Fact]
        public void StringsNamesNumbersCommentsAndInlineImageArraysAreTokenized()
        {
            using var document = new PdfDocument();
            // In the literal string the escaped parentheses become plain ones, \101 is octal for
            // A, \\ is one backslash, the unescaped (n) is a balanced pair kept as is, \t is a tab
            // and a backslash before a newline joins the lines; the text after % is a comment, so
            // only two strings are shown.
            PdfContent content = ReadContent(document, "BT /F1 9 Tf (a\\(b\\) \\101\\\\ (n) \\t\\\nz) Tj <48 65 6> Tj ET % (x) Tj\n" +
                "BI /W 2 /H 1 /CS /G /BPC 8 /D [1 0] ID \u0000\u00ff EI\n/A#20B MP .5 +.25 1. rg 0 0 1 1 re f");
            PdfTextContent[] texts = content.Elements.OfType<PdfTextContent>().ToArray();
            Assert.Equal(2, texts.Length);
            Assert.Equal(Encoding.Latin1.GetBytes("a(b) A\\ (n) \tz"), ((PdfString)texts[0].EncodedText.GetStringOrArray()).ToArray());
            // The hex string has an odd digit count, so the last digit 6 is padded with 0 to give
            // 0x60, and the spaces between digits are ignored.
            Assert.Equal(new byte[] { 0x48, 0x65, 0x60 }, ((PdfString)texts[1].EncodedText.GetStringOrArray()).ToArray());

            // The inline image uses abbreviated keys (W, H, CS with G, BPC, D), and the two data
            // bytes between ID and EI become its stream data.
            PdfImage image = content.Elements.OfType<PdfImageContent>().Single().Image;
            var stream = (PdfStream)image.GetDictionary().GetParent();
            Assert.Equal(2, ((PdfArray)stream.Dictionary[PdfName.Decode]).Count);
            Assert.Equal(new byte[] { 0, 255 }, ReadStream(stream, PdfStreamDataState.Decoded));
            // In a name, #20 is a hex escape for a space, so /A#20B reads as A B.
            Assert.Equal("A B", content.Elements.OfType<PdfContentMark>().Single().Tag.ToString());
            // .5, +.25 and 1. are all valid number forms, giving the rg fill 0.5, 0.25, 1.
            Assert.Equal(PdfColor.FromRgb(0.5, 0.25, 1), content.Elements.OfType<PdfPathContent>().Single().Format.Fill.Color);
        }

        [Fact]
        public void TextStateOperatorsMoveAndFormatTheText()
        {
            using var document = new PdfDocument();
            PdfContent content = ReadContent(document, "BT /F1 10 Tf 14 TL 2 Tc 3 Tw 50 Tz 1 Tr 100 700 Td (a) Tj T* (b) ' 1 4 (c) \" 0 -20 TD (d) Tj T* (e) Tj ET");
            PdfTextContent[] texts = content.Elements.OfType<PdfTextContent>().ToArray();
            // Td puts a at 700; T* and then ' each drop by the leading 14, so b is at 672; the "
            // operator drops again to 658 for c; TD 0 -20 moves to 638 and sets the leading to 20,
            // so the last T* reaches 618.
            Assert.Equal(new double[] { 700, 672, 658, 638, 618 }, texts.Select(text => text.TextTransform.OffsetY));
            PdfTextFormat first = texts[0].Format.Text, third = texts[2].Format.Text;
            // 50 Tz is a percentage and reads back as the factor 0.5.
            Assert.Equal((2.0, 3.0, 0.5), (first.CharacterSpacing, first.WordSpacing, first.HorizontalScaling));
            // The " operator takes word spacing first and character spacing second, so its
            // operands 1 and 4 give c 4 and 1.
            Assert.Equal((4.0, 1.0), (third.CharacterSpacing, third.WordSpacing));
            // Render mode 1 strokes the glyphs without filling them.
            Assert.True(first.IsStroked);
            Assert.False(first.IsFilled);
        }

        [Fact]
        public void GraphicsStateResourcesGroupsAndMarksAreRead()
        {
            using var document = new PdfDocument();
            PdfStream form = CreateStream(Encoding.ASCII.GetBytes("0 0 1 rg 0 0 5 5 re f"), PdfStreamDataState.Decoded);
            form.Dictionary[PdfName.Type] = PdfName.XObject;
            form.Dictionary[PdfName.Subtype] = PdfName.Create("Form");
            form.Dictionary[PdfName.BBox] = Array(PdfInteger.Create(0), PdfInteger.Create(0), PdfInteger.Create(10), PdfInteger.Create(10));
            form.Dictionary[PdfName.Resources] = PdfDictionary.Create();
            // GS0 gives stroke opacity 0.5 through CA and line width 7 through LW; Fm0 is the form
            // the content draws with Do.
            PdfDictionary resources = Dictionary(
                ("ExtGState", Dictionary(("GS0", Dictionary(("CA", PdfNumber.Create(0.5)), ("LW", PdfNumber.Create(7)))))),
                ("XObject", Dictionary(("Fm0", PdfIndirectObject.Create(form)))));
            // gs, J and j come before the first q, so the stroked path inside the groups still
            // gets width 7, opacity 0.5, square cap for 2 and round join for 1.
            PdfContent content = ReadContent(document,
                "/GS0 gs 2 J 1 j q 2 0 0 2 0 0 cm q 1 0 0 1 3 3 cm 0 0 1 1 re W n 0 0 1 1 re S Q Q " +
                "/P <</MCID 7>> BDC /Fm0 Do EMC /Tag MP /Span BMC EMC", resources);

            var outer = (PdfContentGroup)content.Elements.First();
            var inner = (PdfContentGroup)outer.Elements.Single();
            Assert.Equal(2, inner.Transform.M11);
            PdfPathContent[] paths = inner.Elements.OfType<PdfPathContent>().ToArray();
            // W n makes the first path a clip that is not painted.
            Assert.True(paths[0].Format.Clip.IsApplied && !paths[0].Format.Stroke.IsApplied);
            Assert.Equal((7.0, 0.5, PdfLineCap.Square, PdfLineJoin.Round), (paths[1].Format.Stroke.Width, paths[1].Format.Stroke.Opacity, paths[1].Format.Stroke.LineCap, paths[1].Format.Stroke.LineJoin));
            // The unit square, moved by 3 and then scaled by 2, spans 6 to 8 in both directions.
            Assert.Equal((6.0, 8.0), (inner.Bounds.Left, inner.Bounds.Top));

            PdfContentMark[] marks = content.Elements.OfType<PdfContentMark>().ToArray();
            // BDC and BMC open marks, each EMC closes the latest one, and MP is a single point
            // mark.
            Assert.Equal(new[] { PdfContentMarkType.Start, PdfContentMarkType.End, PdfContentMarkType.Point, PdfContentMarkType.Start, PdfContentMarkType.End }, marks.Select(mark => mark.MarkType));
            Assert.Equal(new[] { "P", "Tag", "Span" }, marks.Where(mark => mark.MarkType != PdfContentMarkType.End).Select(mark => mark.Tag.ToString()));
            // The properties dictionary given inline after BDC is kept with its MCID.
            Assert.Equal(PdfInteger.Create(7), marks[0].Properties.GetDictionary()[PdfName.Create("MCID")]);

            PdfFormContent drawnForm = content.Elements.OfType<PdfFormContent>().Single();
            // The drawn form's own content parses from its stream, with its blue fill.
            var formPath = (PdfPathContent)drawnForm.Form.Content.Elements.Single();
            Assert.Equal(PdfColor.FromRgb(0, 0, 1), formPath.Format.Fill.Color);
        }

        [Fact]
        public void ColoursResolveThroughOperatorsAndResourceColourSpaces()
        {
            using var document = new PdfDocument();
            PdfStream profile = PdfStream.Create();
            // N of 3 gives the ICCBased space three components, matching the three SC operands
            // used with it.
            profile.Dictionary[PdfName.Create("N")] = PdfInteger.Create(3);
            // Ix is an indexed space over RGB with highest index 1, so its lookup bytes hold two
            // entries: 255,0,0 and 0,0,255.
            PdfDictionary resources = Dictionary(("ColorSpace", Dictionary(
                ("Gr", PdfName.DeviceGray),
                ("Ix", Array(PdfName.Indexed, PdfName.DeviceRGB, PdfInteger.Create(1), PdfString.CreateFromBytes(new byte[] { 255, 0, 0, 0, 0, 255 }, PdfStringForm.Hexadecimal))),
                ("Ic", Array(PdfName.ICCBased, PdfIndirectObject.Create(profile))))));
            // Fill and stroke are set separately and each B paints with the colours current at
            // that point: path 0 has a gray fill and an RGB stroke, path 1 a CMYK fill and a
            // resource gray stroke, path 2 an indexed fill and an ICC stroke.
            PdfContent content = ReadContent(document,
                "0.25 g 0 1 0 RG 0 0 1 1 re B 0 0 0 1 k /Gr CS 0.5 SC 0 0 1 1 re B /Ix cs 1 sc /Ic CS 0 1 0 SC 0 0 1 1 re B", resources);
            PdfPathContent[] paths = content.Elements.OfType<PdfPathContent>().ToArray();

            Assert.Equal((PdfColorSpaceFamily.DeviceGray, PdfColorSpaceFamily.DeviceRGB), (paths[0].Format.Fill.Color.Space.Family, paths[0].Format.Stroke.Color.Space.Family));
            Assert.Equal((PdfColor.FromCmyk(0, 0, 0, 1), PdfColor.FromGray(0.5)), (paths[1].Format.Fill.Color, paths[1].Format.Stroke.Color));
            Assert.Equal((PdfColorSpaceFamily.Indexed, PdfColorSpaceFamily.ICCBased), (paths[2].Format.Fill.Color.Space.Family, paths[2].Format.Stroke.Color.Space.Family));

            // Index 1 picks the second lookup entry, 0,0,255, so the fill resolves to blue.
            Assert.True(paths[2].Format.Fill.Color.TryGetRgb(out double r, out double g, out double b));
            Assert.Equal((0.0, 0.0, 1.0), (r, g, b));
            // The three ICC components 0 1 0 come out as green.
            Assert.True(paths[2].Format.Stroke.Color.TryGetRgb(out r, out g, out b));
            Assert.Equal((0.0, 1.0, 0.0), (r, g, b));
            Assert.True(PdfColor.FromGray(0.25).TryGetRgb(out r, out g, out b));
            Assert.Equal((0.25, 0.25, 0.25), (r, g, b));
            // CMYK to RGB is not exact, so only a mostly red result is checked.
            Assert.True(PdfColor.FromCmyk(0, 1, 1, 0).TryGetRgb(out r, out g, out b));
            Assert.True(r > 0.8 && g < 0.3 && b < 0.3);
            // A default PdfColor gives no RGB and returns false.
            Assert.False(default(PdfColor).TryGetRgb(out _, out _, out _));
        }

        [Fact]
        public void StandardFontResolvesFromResourcesAndFallsBackWhenMissing()
        {
            using var document = new PdfDocument();
            PdfDictionary times = Dictionary(("Type", PdfName.Font), ("Subtype", PdfName.Type1), ("BaseFont", PdfName.Create("Times-Roman")));
            // F1 names a Times-Roman Type 1 font in the resources, while F9 is in no resources at
            // all.
            PdfContent content = ReadContent(document, "BT /F1 10 Tf (Hey) Tj /F9 10 Tf (Hey) Tj ET", Dictionary(("Font", Dictionary(("F1", PdfIndirectObject.Create(times))))));
            PdfTextContent[] texts = content.Elements.OfType<PdfTextContent>().ToArray();

            PdfBasicFont resolved = texts[0].Format.Text.GetFont(out _);
            Assert.Equal("Times-Roman", resolved.BaseFontName);
            // The resolved font wraps the very dictionary object from the resources, not a copy.
            Assert.Same(times, resolved.GetDictionary());
            Assert.Equal("Hey", TextOf(texts[0]));
            // An unknown font name still gives a font, so the text is kept and measured.
            Assert.Equal("Hey", TextOf(texts[1]));
            Assert.True(texts[1].Bounds.Width > 0);
        }

        [Fact]
        public void StreamRoundTripsThroughFlate()
        {
            // Twenty repeats of one operator line compress well, so the encoded form must be
            // shorter.
            byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("q 1 0 0 RG 0 0 m 10 10 l S Q ", 20)));
            PdfStream stream = CreateStream(data, PdfStreamDataState.Decoded, PdfFilterType.FlateDecode);
            byte[] encoded = ReadStream(stream, PdfStreamDataState.Encoded);
            Assert.True(encoded.Length < data.Length);
            Assert.Equal(PdfName.FlateDecode, stream.Dictionary[PdfName.Filter]);
            Assert.Equal(data, ReadStream(stream, PdfStreamDataState.Decoded));
            // The encoded bytes are a plain zlib stream that ZLibStream can inflate without the
            // PDF library.
            using (var zlib = new ZLibStream(new MemoryStream(encoded), CompressionMode.Decompress))
            {
                var plain = new MemoryStream();
                zlib.CopyTo(plain);
                Assert.Equal(data, plain.ToArray());
            }

            // Zlib data from elsewhere, with a PNG Up predictor over 3-byte rows.
            byte[] rows = { 2, 1, 2, 3, 2, 1, 1, 1, 0, 10, 20, 30 };
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(rows, 0, rows.Length);
            }
            // Written in the Encoded state, the zlib bytes are stored as they are, and the Filter
            // and DecodeParms entries are set by hand.
            PdfStream predicted = CreateStream(compressed.ToArray(), PdfStreamDataState.Encoded);
            predicted.Dictionary[PdfName.Filter] = PdfName.FlateDecode;
            predicted.Dictionary[PdfName.DecodeParms] = Dictionary(("Predictor", PdfInteger.Create(12)), ("Columns", PdfInteger.Create(3)));
            // Each row starts with a PNG filter byte: 2 (Up) adds the byte above, so 1,2,3 stays
            // as is over zeros and 1,1,1 becomes 2,3,4, while 0 (None) leaves 10,20,30; the filter
            // bytes are dropped from the output.
            Assert.Equal(new byte[] { 1, 2, 3, 2, 3, 4, 10, 20, 30 }, ReadStream(predicted, PdfStreamDataState.Decoded));
        }

        [Fact]
        public void OtherFiltersRoundTripAndDecodeReferenceData()
        {
            byte[] data = Encoding.ASCII.GetBytes("hello hello hello aaaaaaaaaaaaaaaaaaaa \u007f");
            // Each filter alone must give back the input, including the 0x7F byte outside
            // printable ASCII.
            foreach (PdfFilterType filter in new[] { PdfFilterType.ASCIIHexDecode, PdfFilterType.ASCII85Decode, PdfFilterType.LZWDecode, PdfFilterType.RunLengthDecode })
            {
                Assert.Equal(data, ReadStream(CreateStream(data, PdfStreamDataState.Decoded, filter), PdfStreamDataState.Decoded));
            }

            byte[] Decode(PdfFilterType filter, string encoded) => ReadStream(CreateStream(Encoding.Latin1.GetBytes(encoded), PdfStreamDataState.Encoded, filter), PdfStreamDataState.Decoded);
            // ASCIIHexDecode skips white space, accepts either letter case, stops at > and pads
            // the odd final 7 with 0, which gives p.
            Assert.Equal("Hellop", Encoding.ASCII.GetString(Decode(PdfFilterType.ASCIIHexDecode, "48 65\n6c6C6f7>")));
            Assert.Equal("Hello World!", Encoding.ASCII.GetString(Decode(PdfFilterType.ASCII85Decode, "87cURD]i,\"Ebo80~>")));
            // In ASCII85, z stands for four zero bytes and the final two-character group !! yields
            // one more, five in all.
            Assert.Equal(new byte[5], Decode(PdfFilterType.ASCII85Decode, "z!!~>"));
            Assert.Equal(new byte[] { 0x2D, 0x2D, 0x2D, 0x2D, 0x2D, 0x41, 0x2D, 0x2D, 0x2D, 0x42 }, Decode(PdfFilterType.LZWDecode, "\u0080\u000B\u0060\u0050\u0022\u000C\u000C\u0085\u0001"));
            // In RunLengthDecode a length byte below 128 copies that many plus one bytes and one
            // above 128 repeats the next byte 257 minus it times, with 128 ending the data: 2
            // copies abc and 0xFD repeats z four times.
            Assert.Equal("abczzzz", Encoding.ASCII.GetString(Decode(PdfFilterType.RunLengthDecode, "\u0002abc\u00FDz\u0080")));

            // The first filter in the list is the first applied when decoding, so it is the outer encoding.
            PdfStream chained = CreateStream(data, PdfStreamDataState.Decoded, PdfFilterType.ASCIIHexDecode, PdfFilterType.FlateDecode);
            // Flate ran first and hex last when encoding, so the stored text is hex digits of zlib
            // output, whose header bytes are 78 9C.
            Assert.StartsWith("789C", Encoding.ASCII.GetString(ReadStream(chained, PdfStreamDataState.Encoded)));
            Assert.Equal(data, ReadStream(chained, PdfStreamDataState.Decoded));
        }

        [Fact]
        public void TextEncodingsRoundTrip()
        {
            // In PDFDocEncoding é keeps its Latin-1 code 0xE9 while € is 0xA0.
            Assert.Equal(new byte[] { 0x48, 0xE9, 0xA0 }, PdfEncoding.PDFDoc.GetBytes("Hé€"));
            Assert.Equal("Hé€", PdfEncoding.PDFDoc.GetString(new byte[] { 0x48, 0xE9, 0xA0 }));
            // UTF16BE output starts with the FE FF byte order mark.
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0x00, 0x48, 0x20, 0xAC }, PdfEncoding.UTF16BE.GetBytes("H€"));
            Assert.Equal("H€", PdfEncoding.UTF16BE.GetString(new byte[] { 0xFE, 0xFF, 0x00, 0x48, 0x20, 0xAC }));

            // A PdfString uses PDFDoc when it can, else UTF-16BE, and reads back either way.
            Assert.Equal(new byte[] { 0x41, 0xE9 }, PdfString.Create("Aé").ToArray());
            PdfString cyrillic = PdfString.Create("Жx");
            // Ж needs UTF-16BE, so the whole string, x included, gets the byte order mark and two
            // bytes per character.
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0x04, 0x16, 0x00, 0x78 }, cyrillic.ToArray());
            Assert.Equal("Жx", cyrillic.ToString());
            // 0x9F has no PDFDoc character, so the bytes read as a byte string.
            Assert.Equal("A\u009F", PdfString.CreateFromBytes(new byte[] { 0x41, 0x9F }, PdfStringForm.Literal).ToString());
        }

        [Fact]
        public void AllRemoveTakesOutAGroupWithItsElements()
        {
            using var document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            PdfContentGroup group = page.Content.Elements.AddGroup();
            group.Elements.AddPath().AddRectangle(0, 0, 10, 10);
            page.Content.Elements.AddPath().AddRectangle(20, 20, 10, 10);

            // Only the group matches the predicate, and its nested rectangle goes with it, so the
            // count is 1 and only the top-level path remains.
            Assert.Equal(1, page.Content.Elements.All().Remove(element => element is PdfContentGroup));
            Assert.IsType<PdfPathContent>(page.Content.Elements.Single());
        }

        /// <summary>
        /// Builds a Form XObject with a 100 by 100 BBox; a null matrix or null resources leaves
        /// that entry out of the dictionary.
        /// </summary>
        private static PdfStream FormStream(string operators, PdfArray matrix, PdfDictionary resources)
        {
            PdfStream form = CreateStream(Encoding.ASCII.GetBytes(operators), PdfStreamDataState.Decoded);
            form.Dictionary[PdfName.Type] = PdfName.XObject;
            form.Dictionary[PdfName.Subtype] = PdfName.Create("Form");
            form.Dictionary[PdfName.BBox] = Array(PdfInteger.Create(0), PdfInteger.Create(0), PdfInteger.Create(100), PdfInteger.Create(100));
            if (matrix != null)
                form.Dictionary[PdfName.Matrix] = matrix;
            if (resources != null)
                form.Dictionary[PdfName.Resources] = resources;
            return form;
        }

        // Where each filled path lands: its bounds under the transforms of the groups around it.
        private static (double Left, double Bottom, double Right, double Top)[] PlacedFills(PdfContent content)
        {
            var placed = new System.Collections.Generic.List<(double, double, double, double)>();
            // The enumerator from All() exposes Transform, the combined transform of the groups
            // around the current element, which is why the loop uses MoveNext instead of foreach.
            var walk = content.Elements.All().GetEnumerator();
            while (walk.MoveNext())
            {
                // Clip paths are skipped so only painted paths are reported.
                if (walk.Current is PdfPathContent path && !path.Format.Clip.IsApplied)
                {
                    PdfQuad quad = walk.Transform.Transform(path.Bounds);
                    placed.Add((quad.Left, quad.Bottom, quad.Right, quad.Top));
                }
            }
            return placed.ToArray();
        }

        /// <summary>
        /// Matrix array for a uniform scale by 2 with no translation.
        /// </summary>
        private static PdfArray Scale2 => Array(PdfInteger.Create(2), PdfInteger.Create(0), PdfInteger.Create(0), PdfInteger.Create(2), PdfInteger.Create(0), PdfInteger.Create(0));

        [Fact]
        public void FlattenedNestedFormKeepsItsMatrix()
        {
            using var document = new PdfDocument();
            // Only the inner form carries a matrix, two form levels below the page.
            PdfStream inner = FormStream("0 0 10 10 re f", Scale2, PdfDictionary.Create());
            PdfStream outer = FormStream("/Fm1 Do", null, Dictionary(("XObject", Dictionary(("Fm1", PdfIndirectObject.Create(inner))))));
            PdfContent content = ReadContent(document, "/Fm0 Do", Dictionary(("XObject", Dictionary(("Fm0", PdfIndirectObject.Create(outer))))));

            content.Elements.OfType<PdfFormContent>().Single().Flatten();

            // The 10 by 10 square scaled by 2 covers 0 to 20.
            Assert.Equal(new[] { (0.0, 0.0, 20.0, 20.0) }, PlacedFills(content));
        }

        [Fact]
        public void FlattenedFormAppliesItsMatrixAfterTheTransformsInsideIt()
        {
            using var document = new PdfDocument();
            PdfStream inner = FormStream("0 0 10 10 re f", null, PdfDictionary.Create());
            // Inside a form scaled by 2: a shifted path and a shifted nested form.
            PdfStream outer = FormStream("1 0 0 1 10 0 cm 0 0 5 5 re f 1 0 0 1 -5 0 cm /Fm1 Do", Scale2,
                Dictionary(("XObject", Dictionary(("Fm1", PdfIndirectObject.Create(inner))))));
            PdfContent content = ReadContent(document, "/Fm0 Do", Dictionary(("XObject", Dictionary(("Fm0", PdfIndirectObject.Create(outer))))));

            content.Elements.OfType<PdfFormContent>().Single().Flatten();

            // The small square, shifted by 10, spans 10 to 15 in form space and 20 to 30 after the
            // scale; the nested form, shifted by 10 - 5 = 5, spans 5 to 15 and then 10 to 30
            // across and 0 to 20 up.
            Assert.Equal(new[] { (20.0, 0.0, 30.0, 10.0), (10.0, 0.0, 30.0, 20.0) }, PlacedFills(content));
        }

        [Fact]
        public void FlatteningAFormWithoutResourcesKeepsTheImageItTakesFromThePage()
        {
            using var document = new PdfDocument();
            // One 8-bit gray pixel is enough for a complete image XObject.
            PdfStream image = CreateStream(new byte[] { 0 }, PdfStreamDataState.Decoded);
            image.Dictionary[PdfName.Type] = PdfName.XObject;
            image.Dictionary[PdfName.Subtype] = PdfName.Image;
            image.Dictionary[PdfName.Create("Width")] = PdfInteger.Create(1);
            image.Dictionary[PdfName.Create("Height")] = PdfInteger.Create(1);
            image.Dictionary[PdfName.ColorSpace] = PdfName.DeviceGray;
            image.Dictionary[PdfName.Create("BitsPerComponent")] = PdfInteger.Create(8);
            // A form without Resources uses those of the page that draws it.
            PdfStream form = FormStream("10 0 0 10 0 0 cm /Im0 Do", null, null);
            PdfContent content = ReadContent(document, "/Fm0 Do",
                Dictionary(("XObject", Dictionary(("Fm0", PdfIndirectObject.Create(form)), ("Im0", PdfIndirectObject.Create(image))))));

            // Flatten returns the group that takes the form's place; the image must stay although
            // its name resolves only through the page resources.
            PdfContentGroup group = content.Elements.OfType<PdfFormContent>().Single().Flatten();

            Assert.Single(group.Elements.All().OfType<PdfImageContent>());
        }
    }
}
