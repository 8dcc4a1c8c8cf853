/*
 * Checks the conversion of PDF documents to Word packages. Each fact builds a PdfDocument in
 * memory, saves it with DocxSaveOptions to a byte array and inspects the zip with ZipArchive and
 * XmlDocument. OpenPackage is the common gate: it checks content types and internal relationship
 * targets before returning word/document.xml. Part, All and Text then pull elements by local name,
 * whatever their prefix, and join the run text so that assertions compare plain strings. The facts
 * cover text, shapes, images, page selection, tables, underline and bold detection, page
 * backgrounds, links, font embedding and clipping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;
using SkiaSharp;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class DocxTests
    {
        /// <summary>
        /// The WordprocessingML namespace, needed to read namespaced attributes such as w:val.
        /// </summary>
        private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        // One page per text; a page holds one font and at most one image (resource names come from
        // hidden strings).
        private static PdfDocument MakeDocument(params string[] pageTexts)
        {
            var document = new PdfDocument();
            foreach (string pageText in pageTexts)
            {
                PdfPage page = document.Pages.Add();
                using var text = new PdfFormattedText { FontSize = 14 };
                text.Append(pageText);
                // The text is drawn in a 14 pt font at 100, 700. The caller owns and disposes the
                // returned document.
                page.Content.DrawText(text, new PdfPoint(100, 700));
            }
            return document;
        }

        private static byte[] Save(PdfDocument document, DocxSaveOptions options)
        {
            var stream = new MemoryStream();
            document.Save(stream, options);
            return stream.ToArray();
        }

        /// <summary>
        /// Checks the package: every part parses, has a content type and every internal
        /// relationship target exists. Returns word/document.xml.
        /// </summary>
        private static XmlDocument OpenPackage(byte[] docx, out List<string> parts)
        {
            using var zip = new ZipArchive(new MemoryStream(docx));
            // Every entry name in the archive, returned through parts for later checks on media,
            // fonts and headers.
            parts = zip.Entries.Select(e => e.FullName).ToList();
            var xml = new Dictionary<string, XmlDocument>();
            // Every .xml and .rels entry must load as XML, or Load throws and the test fails.
            foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.FullName.EndsWith(".xml") || e.FullName.EndsWith(".rels")))
            {
                var part = new XmlDocument();
                using (Stream s = entry.Open())
                    part.Load(s);
                xml[entry.FullName] = part;
            }
            XmlElement types = xml["[Content_Types].xml"].DocumentElement;
            // Default elements carry Extension and Override elements carry PartName. GetAttribute
            // gives "" where an attribute is missing, so each list holds empty strings for the
            // other kind.
            var defaults = types.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("Extension")).ToList();
            var overrides = types.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("PartName")).ToList();
            // Each part must have an override for "/name" or a default for its extension without
            // the dot; word/media/image1.png passes through a "png" default.
            foreach (string name in parts.Where(n => n != "[Content_Types].xml"))
                Assert.True(overrides.Contains("/" + name) || defaults.Contains(Path.GetExtension(name).TrimStart('.')), name);
            foreach (KeyValuePair<string, XmlDocument> rels in xml.Where(p => p.Key.EndsWith(".rels")))
            {
                // Targets are relative to the folder above _rels: "word/_rels/document.xml.rels"
                // gives "word/", and the root "_rels/.rels" gives "". External targets such as web
                // links are not parts and are skipped.
                string folder = rels.Key.Substring(0, rels.Key.IndexOf("_rels/", StringComparison.Ordinal));
                foreach (XmlElement rel in rels.Value.DocumentElement.ChildNodes.OfType<XmlElement>().Where(r => r.GetAttribute("TargetMode") != "External"))
                    Assert.Contains(folder + rel.GetAttribute("Target"), parts);
            }
            // Single requires exactly one officeDocument relationship, and it must point at
            // word/document.xml.
            Assert.Equal("word/document.xml", xml["_rels/.rels"].DocumentElement.ChildNodes.OfType<XmlElement>().Single(r => r.GetAttribute("Type").EndsWith("/officeDocument")).GetAttribute("Target"));
            return xml["word/document.xml"];
        }

        private static XmlDocument OpenPackage(byte[] docx) => OpenPackage(docx, out _);

        /// <summary>
        /// Loads one named part; a missing entry makes GetEntry return null and the test fails with
        /// an exception.
        /// </summary>
        private static XmlDocument Part(byte[] docx, string name)
        {
            var part = new XmlDocument();
            using (var zip = new ZipArchive(new MemoryStream(docx)))
            using (Stream s = zip.GetEntry(name).Open())
                part.Load(s);
            return part;
        }

        /// <summary>
        /// Collects descendant elements by local name only, so w:t, a:blip and wp:extent match
        /// without namespace handling. A document is searched from its root element.
        /// </summary>
        private static List<XmlElement> All(XmlNode node, string localName) => (node is XmlDocument d ? d.DocumentElement : (XmlElement)node).GetElementsByTagName("*").OfType<XmlElement>().Where(e => e.LocalName == localName).ToList();

        /// <summary>
        /// Joins the text of every t element in document order with no separator, which is why two
        /// pages read as "Hello DOCXSecond page".
        /// </summary>
        private static string Text(XmlNode node) => string.Concat(All(node, "t").Select(t => t.InnerText));

        [Fact]
        public void PdfWithTextShapesAndImageSavesAsWordPackage()
        {
            using PdfDocument document = MakeDocument("Hello DOCX", "Second page");
            PdfPage page = document.Pages[0];
            PdfPathContent line = page.Content.Elements.AddPath();
            // A 450 pt horizontal stroke from x 50 to 500, with zero height.
            line.BeginSubpath(50, 600).LineTo(500, 600);
            line.Format.Stroke.IsApplied = true;
            line.Format.Stroke.Width = 2;
            PdfPathContent rectangle = page.Content.Elements.AddPath();
            rectangle.AddRectangle(100, 300, 200, 100);
            rectangle.Format.Fill.IsApplied = true;
            rectangle.Format.Fill.Color = PdfColor.FromRgb(1, 0, 0);
            using (var bitmap = new SKBitmap(20, 10))
            {
                bitmap.Erase(SKColors.Blue);
                using SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
                // The matrix scales the unit image to 100 x 50 pt placed at 400, 100.
                page.Content.Elements.AddImage(PdfImage.Load(new MemoryStream(png.ToArray()))).Transform = new PdfMatrix(100, 0, 0, 50, 400, 100);
            }

            XmlDocument body = OpenPackage(Save(document, new DocxSaveOptions()), out List<string> parts);

            Assert.Equal("Hello DOCXSecond page", Text(body));
            // One section per page; the second section starts on a new page.
            Assert.Equal(2, All(body, "sectPr").Count);
            Assert.Equal("nextPage", All(All(body, "sectPr")[1], "type").Single().GetAttribute("val", W));
            // Shapes keep their size in EMU: the 450 pt rule, the 200 x 100 pt rectangle and the
            // 100 x 50 pt picture, which refers to the PNG in word/media.
            var extents = All(body, "extent").Select(e => e.GetAttribute("cx") + "x" + e.GetAttribute("cy")).ToList();
            // At 12700 EMU per point: 450 pt → 5715000, 200 x 100 pt → 2540000 x 1270000, and 100
            // x 50 pt → 1270000 x 635000.
            Assert.Contains("5715000x0", extents);
            Assert.Contains("2540000x1270000", extents);
            Assert.Contains("1270000x635000", extents);
            Assert.Contains("word/media/image1.png", parts);
            Assert.Single(All(body, "blip"));
        }

        [Fact]
        public void LayoutModesPlaceTextInParagraphsOrTextBoxes()
        {
            using PdfDocument document = MakeDocument("First page", "Second page");
            // The text and the two sections must come out the same in all three modes; only where
            // the text sits differs.
            foreach (DocxLayoutMode mode in new[] { DocxLayoutMode.Flowing, DocxLayoutMode.Continuous, DocxLayoutMode.Exact })
            {
                XmlDocument body = OpenPackage(Save(document, new DocxSaveOptions { LayoutMode = mode }));
                Assert.Equal("First pageSecond page", Text(body));
                Assert.Equal(2, All(body, "sectPr").Count);
                // Flowing writes the lines as body paragraphs; the other two modes put the text in
                // positioned text boxes.
                Assert.Equal(mode == DocxLayoutMode.Flowing ? "" : "First page", string.Concat(All(body, "txbxContent").Take(1).Select(Text)));
            }
        }

        [Fact]
        public void DocxExtensionSavesWordPackageByPath()
        {
            using PdfDocument document = MakeDocument("By path");
            // The title holds <, > and &, which must be escaped in the XML and read back
            // unchanged.
            document.Info.Title = "Report <1> & more";
            document.Info.Author = "Ann";
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".docx");
            try
            {
                // Only the .docx extension on the path selects the Word format here.
                document.Save(path);
                byte[] docx = File.ReadAllBytes(path);
                Assert.Equal("By path", Text(OpenPackage(docx)));
                // The document information goes to the core properties part.
                XmlDocument core = Part(docx, "docProps/core.xml");
                Assert.Equal("Report <1> & more", All(core, "title").Single().InnerText);
                Assert.Equal("Ann", All(core, "creator").Single().InnerText);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void PageRangeAndSelectedPagesChooseThePages()
        {
            using PdfDocument document = MakeDocument("A", "B", "C");
            // The default PageCount (int.MaxValue) runs to the last page from any index.
            Assert.Equal("C", Text(OpenPackage(Save(document, new DocxSaveOptions { PageIndex = 2 }))));
            Assert.Equal("B", Text(OpenPackage(Save(document, new DocxSaveOptions { PageIndex = 1, PageCount = 1 }))));
            // A start index past the last page yields a valid package with no text rather than an
            // error.
            Assert.Equal("", Text(OpenPackage(Save(document, new DocxSaveOptions { PageIndex = 5 }))));

            var progress = new List<string>();
            // Index 9 is past the end and is skipped. The output follows page order, "AC" rather
            // than "CA", and the progress total of 2 counts only the pages written.
            var selected = new DocxSaveOptions { SelectedPages = new[] { 2, 0, 9 } };
            selected.NotifyPageProgress += (current, total) => progress.Add(current + "/" + total);
            Assert.Equal("AC", Text(OpenPackage(Save(document, selected))));
            Assert.Equal(new[] { "1/2", "2/2" }, progress);
        }

        [Fact]
        public void InvalidSelectedPagesAreRejected()
        {
            // A negative index is refused as soon as SelectedPages is set.
            Assert.Throws<InvalidPageIndexException>(() => new DocxSaveOptions { SelectedPages = new[] { 1, -1 } });
            using PdfDocument document = MakeDocument("A");
            // A selection whose only index is past the last page fails at save time, and so does a
            // document with no pages at all.
            Assert.Throws<InvalidOperationException>(() => Save(document, new DocxSaveOptions { SelectedPages = new[] { 3 } }));
            Assert.Throws<InvalidOperationException>(() => Save(new PdfDocument(), new DocxSaveOptions()));
        }

        [Fact]
        public void RuledGridBecomesTableOnlyWithDetectTables()
        {
            var document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            PdfPathContent grid = page.Content.Elements.AddPath();
            // For i 0..3: horizontal rules at y 500, 470, 440 and 410 run from x 72 to 372, and
            // vertical rules at x 72, 172, 272 and 372 run from y 500 to 410. Together they form 3
            // x 3 cells of 100 x 30 pt.
            for (int i = 0; i <= 3; i++)
            {
                grid.BeginSubpath(72, 500 - i * 30).LineTo(372, 500 - i * 30);
                grid.BeginSubpath(72 + i * 100, 500).LineTo(72 + i * 100, 410);
            }
            grid.Format.Stroke.IsApplied = true;
            for (int row = 0; row < 3; row++)
                for (int column = 0; column < 3; column++)
                {
                    using var text = new PdfFormattedText { FontSize = 10 };
                    text.Append("r" + row + "c" + column);
                    // Each label sits inside its cell: row r spans from 500 − 30r down to 470 −
                    // 30r, and its baseline is at 480 − 30r.
                    page.Content.DrawText(text, new PdfPoint(80 + column * 100, 480 - row * 30));
                }

            XmlElement table = All(OpenPackage(Save(document, new DocxSaveOptions { DetectTables = true })), "tbl").Single();
            List<XmlElement> rows = All(table, "tr");
            Assert.Equal(3, rows.Count);
            Assert.All(rows, row => Assert.Equal(3, All(row, "tc").Count));
            // The middle row's third cell holds "r1c2", so rows and columns keep their drawing
            // order.
            Assert.Equal("r1c2", Text(All(rows[1], "tc")[2]));
            // Without DetectTables, the same grid produces no table.
            Assert.Empty(All(OpenPackage(Save(document, new DocxSaveOptions())), "tbl"));
        }

        [Fact]
        public void ThinRulesDecorateTextAndTextDrawnTwiceTurnsBold()
        {
            var document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            // Draws the text and, when ruleY is given, a filled 0.8 pt tall bar as wide as the
            // text with its bottom edge at ruleY.
            void Draw(string value, double x, double y, double? ruleY)
            {
                using var text = new PdfFormattedText { FontSize = 12 };
                text.Append(value);
                page.Content.DrawText(text, new PdfPoint(x, y));
                if (ruleY == null)
                    return;
                PdfPathContent rule = page.Content.Elements.AddPath();
                rule.AddRectangle(x, ruleY.Value, text.Width, 0.8);
                rule.Format.Fill.IsApplied = true;
            }
            // A filled rule just under the baseline underlines, one through the middle strikes
            // out; a copy drawn less than a point to the right is dropped and makes the text bold.
            Draw("Under", 100, 700, 699.6);
            Draw("Strike", 100, 600, 606);
            Draw("Bold", 100.4, 500, null);
            Draw("Bold", 100.7, 500, null);

            XmlDocument body = OpenPackage(Save(document, new DocxSaveOptions()));
            Assert.Equal("UnderStrikeBold", Text(body));
            // The bars become run formatting, not drawings.
            Assert.Empty(All(body, "drawing"));
            // For the paragraph with the given text, gathers the distinct w:val of the named
            // property across its runs. A run without that property gives null, which Join writes
            // as "".
            string Flag(string line, string name) => string.Join(",", All(All(body, "p").Single(p => Text(p) == line), "r").Select(r => All(r, name).SingleOrDefault()?.GetAttribute("val", W)).Distinct());
            Assert.Equal("single", Flag("Under", "u"));
            Assert.Equal("", Flag("Under", "strike"));
            Assert.Equal("1", Flag("Strike", "strike"));
            Assert.Equal("1", Flag("Bold", "b"));
            // The plain runs carry an explicit bold value of "0".
            Assert.Equal("0", Flag("Under", "b"));
        }

        [Fact]
        public void FullPageFillBecomesBackgroundShapeInHeader()
        {
            using PdfDocument document = MakeDocument("Tinted", "Plain");
            PdfPathContent background = document.Pages[0].Content.Elements.AddPath(document.Pages[0].Content.Elements.First);
            // The rectangle spans the whole page, from 0, 0 to the page size.
            background.AddRectangle(0, 0, document.Pages[0].Size.Width, document.Pages[0].Size.Height);
            background.Format.Fill.IsApplied = true;
            background.Format.Fill.Color = PdfColor.FromRgb(0.8, 0.8, 1);

            byte[] docx = Save(document, new DocxSaveOptions());
            Assert.Equal("TintedPlain", Text(OpenPackage(docx, out List<string> parts)));
            // The full-page fill is not written as a shape in the body.
            Assert.Empty(All(OpenPackage(docx), "wsp"));
            // The tinted page's header holds one shape as large as the page, behind the text; the
            // next page gets an empty header of its own so that the tint does not carry over.
            Assert.Equal(new[] { "word/header1.xml", "word/header2.xml" }, parts.Where(p => p.StartsWith("word/header")));
            XmlElement anchor = All(Part(docx, "word/header1.xml"), "anchor").Single();
            Assert.Equal("1", anchor.GetAttribute("behindDoc"));
            // 0.8 × 255 = 204 = CC, and 1 × 255 = FF, giving CCCCFF.
            Assert.Equal("CCCCFF", All(anchor, "srgbClr").Single().GetAttribute("val"));
            string pageWidth = All(OpenPackage(docx), "pgSz")[0].GetAttribute("w", W);
            // pgSz w is in twentieths of a point, and 12700 / 20 = 635 EMU per twentieth, so the
            // shape's width equals the page width.
            Assert.Equal((long.Parse(pageWidth) * 635).ToString(), All(anchor, "extent").Single().GetAttribute("cx"));
        }

        [Fact]
        public void LinksBecomeHyperlinksToUrlsAndPageBookmarks()
        {
            using PdfDocument document = MakeDocument("Web link", "Page link");
            // The link rectangle, 95, 690 by 200 x 30, covers the text drawn at 100, 700. The
            // second page's first link targets the first page.
            document.Pages[0].Annotations.AddLink(95, 690, 200, 30).Actions.AddOpenWebLink("https://example.com/a?b=1&c=2");
            document.Pages[1].Annotations.AddLink(95, 690, 200, 30).SetDestination(document.Pages[0], PdfDestinationViewType.FitPage);
            PdfPathContent rectangle = document.Pages[1].Content.Elements.AddPath();
            rectangle.AddRectangle(100, 300, 200, 100);
            rectangle.Format.Fill.IsApplied = true;
            // This link box, 90, 290 by 220 x 120, encloses the 200 x 100 rectangle at 100, 300,
            // so the shape falls under a page link.
            document.Pages[1].Annotations.AddLink(90, 290, 220, 120).SetDestination(document.Pages[0], PdfDestinationViewType.FitPage);

            byte[] docx = Save(document, new DocxSaveOptions { AllowGraphicHyperlinks = true });
            List<XmlElement> links = All(OpenPackage(docx), "hyperlink");
            // The graphic link is the only one that wraps a drawing; the rest wrap text.
            XmlElement shapeLink = links.Single(l => All(l, "drawing").Count == 1);
            links.Remove(shapeLink);
            Assert.Equal(new[] { "Web link", "Page link" }, links.Select(Text));
            // A shape under a link to a page links to that page's bookmark, as text does.
            Assert.Equal(links[1].GetAttribute("anchor", W), shapeLink.GetAttribute("anchor", W));
            XmlDocument rels = Part(docx, "word/_rels/document.xml.rels");
            // The web link's relationship id resolves to a relationship holding the URL with
            // External target mode.
            XmlElement rel = rels.DocumentElement.ChildNodes.OfType<XmlElement>().Single(r => r.GetAttribute("Id") == links[0].GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"));
            Assert.Equal("https://example.com/a?b=1&c=2", rel.GetAttribute("Target"));
            Assert.Equal("External", rel.GetAttribute("TargetMode"));
            // Exactly one hyperlink relationship exists, since page links use bookmark anchors
            // instead of relationships.
            Assert.Single(rels.DocumentElement.ChildNodes.OfType<XmlElement>(), r => r.GetAttribute("Type").EndsWith("/hyperlink"));
            // The page link's anchor names a bookmark that exists in the document.
            Assert.Contains(links[1].GetAttribute("anchor", W), All(links[0].OwnerDocument, "bookmarkStart").Select(b => b.GetAttribute("name", W)));
        }

        [Fact]
        public void ContentOptionsDropImagesGraphicsAndEmbeddedFonts()
        {
            // Requires DejaVu Sans to be installed; First throws if no matching face is found.
            PdfFontFace face = PdfFonts.SystemFontFaces.First(f => f.Name == "DejaVu Sans" && f.Weight == PdfFontWeight.Normal && f.Style == PdfFontStyle.Normal);
            var document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            using (var text = new PdfFormattedText { Font = new PdfFont(face, 16) })
            {
                text.Append("Embedded");
                page.Content.DrawText(text, new PdfPoint(72, 700));
            }
            PdfPathContent rectangle = page.Content.Elements.AddPath();
            rectangle.AddRectangle(100, 300, 200, 100);
            rectangle.Format.Fill.IsApplied = true;
            using (var bitmap = new SKBitmap(4, 4))
            {
                bitmap.Erase(SKColors.Green);
                using SKData jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
                page.Content.Elements.AddImage(PdfImage.Load(new MemoryStream(jpeg.ToArray()))).Transform = new PdfMatrix(40, 0, 0, 40, 400, 100);
            }

            byte[] docx = Save(document, new DocxSaveOptions());
            XmlDocument body = OpenPackage(docx, out List<string> parts);
            // The JPEG keeps its format as a .jpeg media part.
            Assert.Contains("word/media/image1.jpeg", parts);
            // Only the filled rectangle becomes a text-box shape.
            Assert.Single(All(body, "wsp"));
            // The embedded subset is an obfuscated font: XOR of its first 32 bytes with the
            // reversed bytes of the font key gives back the TrueType header.
            XmlElement embed = All(Part(docx, "word/fontTable.xml"), "embedRegular").Single();
            // The key's braces and hyphens are stripped, leaving its hex digits.
            string key = embed.GetAttribute("fontKey", W).Trim('{', '}').Replace("-", "");
            byte[] font;
            using (var zip = new ZipArchive(new MemoryStream(docx)))
            using (var s = new MemoryStream())
            {
                zip.GetEntry(parts.Single(p => p.StartsWith("word/fonts/"))).Open().CopyTo(s);
                font = s.ToArray();
            }
            // Byte i is XORed with the hex pair at 30 − 2i: i = 0 uses the last pair, i = 1 the
            // one before, and so on. The result must be 00 01 00 00, the TrueType version tag.
            for (int i = 0; i < 4; i++)
                font[i] ^= Convert.ToByte(key.Substring(30 - i * 2, 2), 16);
            Assert.Equal(new byte[] { 0, 1, 0, 0 }, font.Take(4));

            // With all three options off, the text remains but no media, font parts or drawings
            // are written.
            body = OpenPackage(Save(document, new DocxSaveOptions { PreserveImages = false, PreserveGraphics = false, FontEmbedding = false }), out parts);
            Assert.Equal("Embedded", Text(body));
            Assert.DoesNotContain(parts, p => p.StartsWith("word/media/") || p.StartsWith("word/fonts/"));
            Assert.Empty(All(body, "drawing"));
        }

        [Fact]
        public void ShapesOfOnePageAreNotGroupedWithTheNextPagesShapes()
        {
            using PdfDocument document = MakeDocument("First page", "Second page");
            for (int i = 0; i < 2; i++)
            {
                PdfPathContent rectangle = document.Pages[i].Content.Elements.AddPath();
                // Page 0's rectangle is at y 300 and page 1's at y 350, both 200 x 100 pt.
                rectangle.AddRectangle(100, 300 + i * 50, 200, 100);
                rectangle.Format.Fill.IsApplied = true;
            }

            XmlDocument body = OpenPackage(Save(document, new DocxSaveOptions { LayoutMode = DocxLayoutMode.Continuous }));

            // One 200 x 100 pt rectangle per page; the second page's is not grouped with the first's.
            Assert.Empty(All(body, "wgp"));
            // Both rectangles keep their own 2540000 x 1270000 extent.
            Assert.Equal(2, All(body, "extent").Count(e => e.GetAttribute("cx") == "2540000" && e.GetAttribute("cy") == "1270000"));
        }

        [Fact]
        public void TextClipHoldsUntilTheEndOfItsGroup()
        {
            // A 200 x 100 pt red rectangle after an invisible clipping "." far above it: kept when the clip was made inside
            // q ... Q, dropped when it was made before an empty q Q.
            bool KeepsRectangle(string clip)
            {
                using var document = new PdfDocument();
                PdfPage page = document.Pages.Add();
                PdfStream contents = PdfStream.Create();
                using (Stream data = contents.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                {
                    // "7 Tr" sets text render mode 7, which adds the glyph to the clipping path
                    // without painting it. The clip lies near y 700, while the red rectangle spans
                    // y 300 to 400, outside it.
                    byte[] bytes = System.Text.Encoding.Latin1.GetBytes(clip + " 1 0 0 rg 100 300 200 100 re f");
                    data.Write(bytes, 0, bytes.Length);
                }
                // The hand-built stream replaces the page's Contents, and a Helvetica Type1 font
                // named F1 is supplied as a direct resource.
                page.GetDictionary()[PdfName.Contents] = PdfIndirectObject.Create(contents);
                PdfDictionary font = PdfDictionary.Create(), fonts = PdfDictionary.Create(), resources = PdfDictionary.Create();
                font[PdfName.Type] = PdfName.Font;
                font[PdfName.Subtype] = PdfName.Create("Type1");
                font[PdfName.Create("BaseFont")] = PdfName.Create("Helvetica");
                fonts[PdfName.Create("F1")] = font;
                resources[PdfName.Font] = fonts;
                page.GetDictionary()[PdfName.Resources] = resources;
                page.InvalidateContent();
                XmlDocument body = OpenPackage(Save(document, new DocxSaveOptions()));
                return All(body, "extent").Any(e => e.GetAttribute("cx") + "x" + e.GetAttribute("cy") == "2540000x1270000");
            }
            // Q restores the state saved by q, discarding the clip, so the rectangle is kept.
            Assert.True(KeepsRectangle("q BT 7 Tr /F1 12 Tf 100 700 Td (.) Tj ET Q"));
            // An empty q Q does not undo the earlier clip, so the rectangle is clipped away.
            Assert.False(KeepsRectangle("BT 7 Tr /F1 12 Tf 100 700 Td (.) Tj ET q Q"));
        }
    }
}
