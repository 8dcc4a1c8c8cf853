/*
 * Exercises the PDF object model through xUnit facts. Each fact builds objects in memory, saves a
 * document or writes one object, and reads the bytes back as Latin-1 text so that assertions can
 * search for PDF syntax. Save, Write and Header turn output into such text, and
 * SaveAndReadAppended returns only the bytes that an incremental save adds to a file. The last
 * facts feed bytes to CalculatorTokenReader and PdfParser to check how tokens, strings and objects
 * are read back. Facts share no state beyond these static helpers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Facades;
using SautinSoft.Pdf.Objects;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class DocumentTests
    {
        private static string Latin1(byte[] bytes) => Encoding.Latin1.GetString(bytes);

        /// <summary>
        /// Writes the whole file into memory with the given options and hands back its text, so the
        /// caller can run Contains or EndsWith checks on it.
        /// </summary>
        private static string Save(PdfDocument document, PdfSaveOptions options)
        {
            using (var stream = new MemoryStream())
            {
                document.Save(stream, options);
                return Latin1(stream.ToArray());
            }
        }

        /// <summary>
        /// Takes the text up to the first '\n', which is the header line that carries the version.
        /// With no newline, IndexOf gives -1 and Substring throws.
        /// </summary>
        private static string Header(string pdf) => pdf.Substring(0, pdf.IndexOf('\n'));

        [Fact]
        public void NewDocumentSavesPagesInfoAndViewerPreferences()
        {
            using (var document = new PdfDocument())
            {
                document.Pages.Add();
                document.Info.Title = "Report";
                // The offset of minus five hours must survive the round trip through Info and
                // appear as -05'00' in the written date string.
                var created = new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.FromHours(-5));
                document.Info.CreationDate = created;
                Assert.Equal(created, document.Info.CreationDate);
                document.ViewerPreferences.HideToolbar = true;
                document.ViewerPreferences.PrintArea = PdfPageBoundaryType.BleedBox;
                document.PageLayout = PdfPageLayout.TwoColumnLeft;

                // The date stamp is turned off so that the save keeps the creation date set above
                // and the expected string stays fixed.
                var text = Save(document, new PdfSaveOptions { UpdateDateInformation = false });
                Assert.Contains("/CreationDate(20200102030405-05'00')", text);
                Assert.Contains("/Title(Report)", text);
                Assert.Contains("/PrintArea/BleedBox", text);
                Assert.Contains("/HideToolbar true", text);
                Assert.Contains("/PageLayout/TwoColumnLeft", text);
                // With one page added, the root Pages dictionary is written with Count 1.
                Assert.Contains("<</Type/Pages/Count 1/Kids[", text);
            }
        }

        [Fact]
        public void PageTreeAddsInsertsRemovesAndCounts()
        {
            using (var document = new PdfDocument())
            {
                var pages = document.Pages;
                var first = pages.Add();
                var last = pages.Add();
                // Insert(1) places the new page between the two added ones, so the order becomes
                // first, middle, last.
                var middle = pages.Insert(1);
                Assert.Equal(new[] { first, middle, last }, pages.ToArray());
                Assert.Same(pages, middle.Parent);

                // Removing index 0 leaves Count 2 with middle at the front.
                pages.RemoveAt(0);
                Assert.Equal(2, pages.Count);
                Assert.Same(middle, pages[0]);
                // With Count 2, index 2 is past the end, and Insert(3) is refused as well.
                Assert.Throws<ArgumentOutOfRangeException>(() => pages[2]);
                Assert.Throws<ArgumentOutOfRangeException>(() => pages.Insert(3));
                // AddClone appends a new page object rather than the same instance, which raises
                // Count to 3.
                Assert.NotSame(last, pages.AddClone(last));
                Assert.Equal(3, pages.Count);

                pages.Clear();
                Assert.Equal(0, pages.Count);
                // A document whose page tree is empty cannot be saved.
                Assert.Throws<InvalidOperationException>(() => document.Save(new MemoryStream()));
            }
        }

        [Fact]
        public void PageTreeIndexesAndCountsThroughNestedNodes()
        {
            using (var document = new PdfDocument())
            {
                var root = document.Pages;
                var first = root.Add();
                // Builds an intermediate Pages node by hand: Type Pages, empty Kids, Count 0 and a
                // Parent pointing at the root's indirect reference. It is then appended to the
                // root's Kids between the first and last page.
                var node = PdfDictionary.Create();
                node[PdfName.Type] = PdfName.Pages;
                node[PdfName.Kids] = PdfArray.Create();
                node[PdfName.Count] = PdfInteger.Create(0);
                node[PdfName.Parent] = root.GetDictionary().Indirect;
                ((PdfArray)root.GetDictionary()[PdfName.Kids]).Add(node.MakeIndirect(true));
                var last = root.Add();

                // Pages added to the inner node count in every node above it.
                var inner = PdfPages.CreateFromDictionary(node);
                var a = inner.Add();
                var b = inner.Add();
                // The tree now holds first, a, b and last, giving 4. root[1] is a, whose Parent is
                // the inner node.
                Assert.Equal(4, root.Count);
                Assert.Same(inner, root[1].Parent);

                // Index 2 is b, which lives in the inner node, so the new page goes into that node
                // ahead of b. The order is first, a, inserted, b, last. RemoveAt(1) then drops a,
                // which leaves inner with inserted and b (Count 2) and the root still at 4.
                var inserted = root.Insert(2);
                Assert.Same(inner, inserted.Parent);
                root.RemoveAt(1);
                Assert.Equal(2, inner.Count);
                Assert.Equal(new[] { first, inserted, b, last }, root.ToArray());
                Assert.Contains("/Count 4/Kids", Save(document, new PdfSaveOptions()));
            }
        }

        [Fact]
        public void PageSizeFollowsBoundariesRotationAndInheritance()
        {
            using (var document = new PdfDocument())
            {
                var page = document.Pages.Add();
                page.SetMediaBox(612, 792);
                // With only a media box set, Size is the media box: 612 x 792.
                Assert.Equal(new PdfSize(612, 792), page.Size);

                // The crop box spans 310 − 10 = 300 by 420 − 20 = 400 and leaves the media box at
                // 612. After Rotate 90, Size is the crop box with its sides swapped: 400 x 300.
                page.SetCropBox(10, 20, 310, 420);
                Assert.Equal(612, page.MediaBox.Width);
                page.Rotate = 90;
                Assert.Equal(new PdfSize(400, 300), page.Size);
                // Only rotations that are multiples of 90 are accepted; 45 throws.
                Assert.Throws<ArgumentException>(() => page.Rotate = 45);

                // The media box and rotation are set on the Pages node. The new page, with its own
                // MediaBox cleared, inherits 180 and 100 x 200 from it.
                document.Pages.SetMediaBox(100, 200);
                document.Pages.Rotate = 180;
                var inherited = document.Pages.Add();
                inherited.MediaBox = null;
                Assert.Equal(180, inherited.Rotate);
                Assert.Equal(new PdfSize(100, 200), inherited.Size);
            }
        }

        [Fact]
        public void MetadataAddStoresTheProperty()
        {
            using (var document = new PdfDocument())
            {
                // An XMP property in the PDF namespace. After Add, the packet still validates and
                // the indexer finds the element by its XName.
                var producer = XName.Get("Producer", "http://ns.adobe.com/pdf/1.3/");
                document.Metadata.Add(new XElement(producer, "Report tool"));
                Assert.True(document.Metadata.IsValid);
                Assert.Equal("Report tool", document.Metadata[producer].Value);
            }
        }

        [Fact]
        public void SaveWritesCrossReferenceTableOrStreamAndVersion()
        {
            using (var document = new PdfDocument())
            {
                document.Pages.Add();
                // A 1.4 save writes the classic table form: an "xref" section starting at object 0
                // and a "trailer" dictionary.
                var table = Save(document, new PdfSaveOptions { Version = PdfVersion.PDF_1_4 });
                Assert.EndsWith(PdfDocumentSerializer.VersionHeaders[PdfVersion.PDF_1_4], Header(table));
                Assert.Contains("\nxref\n0 ", table);
                Assert.Contains("\ntrailer\n<<", table);

                // A cross-reference stream needs 1.5, so the header is raised to it.
                var stream = Save(document, new PdfSaveOptions { Version = PdfVersion.PDF_1_4, CrossReferenceType = PdfCrossReferenceType.Stream });
                // Besides the raised header, the objects are packed in an ObjStm, and no trailer
                // keyword appears because the trailer entries live in the XRef stream.
                Assert.EndsWith(PdfDocumentSerializer.VersionHeaders[PdfVersion.PDF_1_5], Header(stream));
                Assert.Contains("/Type/XRef", stream);
                Assert.Contains("/Type/ObjStm", stream);
                Assert.DoesNotContain("trailer", stream);
            }
        }

        /// <summary>
        /// Saves back to the file the document was last saved to, then skips the old length so that
        /// only the appended update is returned. The length is read before the save.
        /// </summary>
        private static string SaveAndReadAppended(PdfDocument document, string path)
        {
            var length = (int)new FileInfo(path).Length;
            document.Save();
            return Latin1(File.ReadAllBytes(path).Skip(length).ToArray());
        }

        [Fact]
        public void IncrementalSaveAppendsOnlyWhatChanged()
        {
            // A unique temporary path; the finally block removes the file whatever the outcome.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                using (var document = new PdfDocument())
                {
                    // Before any save to a file, there is nothing for the parameterless Save to
                    // write to.
                    Assert.Throws<IOException>(() => document.Save());
                    document.Pages.Add();
                    // This full save fixes the file that later parameterless saves append to.
                    document.Save(path);
                    document.Info.Subject = "Second";
                    var update = SaveAndReadAppended(document, path);
                    Assert.Contains("/Subject(Second)", update);
                    // The update links back to the earlier cross-reference section through /Prev.
                    Assert.Contains("/Prev ", update);
                    // Without the date stamp, a save with nothing changed writes Info no more (the
                    // stamp is to the second, so it changes Info whenever the clock has moved on).
                    document.SaveOptions.UpdateDateInformation = false;
                    Assert.DoesNotContain("/Subject(", SaveAndReadAppended(document, path));
                    document.SaveOptions.UpdateDateInformation = true;

                    // Each update has one object stream and one cross-reference stream: the
                    // earlier ones are not written again.
                    document.SaveOptions.CrossReferenceType = PdfCrossReferenceType.Stream;
                    // The first stream-form update is discarded; the second is checked so that it
                    // holds only its own streams.
                    SaveAndReadAppended(document, path);
                    update = SaveAndReadAppended(document, path);
                    // Splitting on the marker and skipping the first piece leaves one piece per
                    // occurrence, so Single means exactly one.
                    Assert.Single(update.Split("/Type/XRef").Skip(1));
                    Assert.Single(update.Split("/Type/ObjStm").Skip(1));
                    document.Close();
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LicenceKeyIsRefusedAndSavedPdfCarriesTrialNotice()
        {
            // This key is refused, so the document stays in trial mode and the notice text appears
            // in the saved file.
            Assert.False(PdfDocument.SetLicense("ANY-KEY-1234"));
            using (var document = new PdfDocument())
            {
                var page = document.Pages.Add();
                Assert.Contains("trial-limitations", Save(document, new PdfSaveOptions()));

                // The last content stream restores the page's state and draws the notice at its link.
                var contents = (PdfArray)page.GetDictionary()[PdfName.Contents].Deref();
                using (var data = ((PdfStream)contents[contents.Count - 1].Deref()).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
                using (var reader = new StreamReader(data, Encoding.Latin1))
                {
                    var suffix = reader.ReadToEnd();
                    // "Q" closes a saved graphics state, "/GS gs" applies a graphics state, "1 0 0
                    // 1 5 … cm" translates by 5 in x, and "/P0 Do" paints the XObject P0.
                    Assert.StartsWith("Q /GS gs 1 0 0 1 5 ", suffix);
                    Assert.EndsWith(" cm /P0 Do", suffix);
                }
            }
        }

        /// <summary>
        /// Serializes one object through a ByteSink into memory and returns the bytes as text.
        /// </summary>
        private static string Write(PdfBasicObject value)
        {
            using (var output = new MemoryStream())
            {
                value.WriteTo(new ByteSink(output));
                return Latin1(output.ToArray());
            }
        }

        [Fact]
        public void ObjectsWriteTheirPdfSyntax()
        {
            var dictionary = PdfDictionary.Create();
            // Name characters space and '#' are written as #20 and #23, their hex codes. The array
            // shows integer, real, boolean and null syntax.
            dictionary[PdfName.Create("A b#")] = PdfArray.Create<PdfBasicObject>(PdfInteger.Create(-3), PdfNumber.Create(0.5), PdfBoolean.True, PdfBasicObject.Null);
            Assert.Equal("<</A#20b#23[-3 0.5 true null]>>", Write(dictionary));
            // Balanced parentheses stay bare; an unbalanced one and a backslash are escaped.
            Assert.Equal(@"(a(b)\)\\\(\n)", Write(PdfString.Create("a(b))\\(\n")));
            // In hexadecimal form, 'ÿ' is byte FF in PDFDoc encoding and 'A' is 41.
            Assert.Equal("<FF41>", Write(PdfString.Create("\u00ffA", Text.PdfEncoding.PDFDoc, PdfStringForm.Hexadecimal)));
            // 1e-7 is written in plain decimal form, because PDF numbers have no exponent syntax.
            Assert.Equal("0.0000001", Write(PdfNumber.Create(1e-7)));

            var stream = PdfStream.Create();
            using (var data = stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
            {
                data.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
            // Length is filled in from the three written bytes, which sit raw between "stream\n"
            // and "\nendstream".
            Assert.Equal("<</Length 3>>stream\n\u0001\u0002\u0003\nendstream", Write(stream));
        }

        [Fact]
        public void NamesWithEqualHashesStayDistinctKeys()
        {
            // "bVsS" and "eGea" have the same hash code.
            PdfName first = PdfName.Create("bVsS"), second = PdfName.Create("eGea");
            // Despite the equal hash codes, the names compare unequal, so the dictionary keeps two
            // entries and returns the value stored for each.
            Assert.NotEqual(first, second);
            var dictionary = PdfDictionary.Create();
            dictionary[first] = PdfInteger.Create(1);
            dictionary[second] = PdfInteger.Create(2);
            Assert.Equal(2, dictionary.Count);
            Assert.Equal(PdfInteger.Create(1), dictionary[first]);
        }

        [Fact]
        public void MergerAndSplitterRejectInputThatIsNotPdf()
        {
            var notPdf = Encoding.ASCII.GetBytes("plain text, not a document");
            using (var merger = new PdfMerger())
            {
                // ThrowsAny accepts IOException or any subclass of it.
                Assert.ThrowsAny<IOException>(() => merger.Append(new MemoryStream(notPdf)));
            }
            // ToList enumerates the result so that any deferred reading runs inside the assertion.
            Assert.ThrowsAny<IOException>(() => PdfSplitter.Split(new MemoryStream(notPdf)).ToList());
        }

        // Lexer: tokens and objects read from bytes.

        private static CalculatorTokenReader Reader(string text) => new CalculatorTokenReader(new MemoryStream(Encoding.Latin1.GetBytes(text)));

        /// <summary>Reads the array or dictionary that the text starts with.</summary>
        private static PdfBasicObject Read(string text)
        {
            // MoveNext must run first so that the reader sits on the opening token. hih then
            // receives the Undefined identifier.
            var reader = Reader(text);
            reader.MoveNext();
            return reader.hih(PdfIndirectObjectIdentifier.Undefined);
        }

        [Fact]
        public void LexerReadsNumbersAndNames()
        {
            // #20 and #23 decode to a space and '#', while "#zz" is not hex and stays as written.
            // "/Name/Next" splits at the slash without whitespace, and ".5" needs no leading
            // digit.
            var items = (PdfArray)Read("[-42 .5 -3.25 /A#20B#23 /Name/Next /A#zz]");
            Assert.Equal(new PdfBasicObject[] { PdfInteger.Create(-42), PdfNumber.Create(0.5), PdfNumber.Create(-3.25), PdfName.Create("A B#"), PdfName.Create("Name"), PdfName.Create("Next"), PdfName.Create("A#zz") }, items);

            // The test expects "1e5" and a lone "-" to come back as Keyword tokens rather than
            // numbers, while "+7" yields 7.
            var reader = Reader("1e5 - +7");
            reader.MoveNext();
            Assert.Equal(CalculatorTokenReader.TokenKind.Keyword, reader.Z());
            reader.MoveNext();
            Assert.Equal(CalculatorTokenReader.TokenKind.Keyword, reader.Z());
            reader.MoveNext();
            Assert.Equal(7, reader.hii());
        }

        [Fact]
        public void LexerReadsLiteralAndHexStrings()
        {
            // In the literal, \( and \) are escaped parentheses and "(nested)" is balanced and
            // kept. \n is a newline and \101 is octal for 'A'. Backslash-CRLF is a line
            // continuation that vanishes, and a bare CRLF becomes "\n". The hex string ignores
            // spaces and letter case, and its odd final digit 6 is padded to 0x60. "\0537" takes
            // at most three octal digits, \053 = '+', then '7'.
            var strings = (PdfArray)Read("[(a\\(b\\) (nested) \\n\\101\\\r\nc\r\nd) <48 65 6C6c 6> (\\0537)]");
            var literal = (PdfString)strings[0];
            Assert.Equal("a(b) (nested) \nAc\nd", literal.ToString());
            Assert.Equal(PdfStringForm.Literal, literal.Form);
            var hex = (PdfString)strings[1];
            Assert.Equal(new byte[] { 0x48, 0x65, 0x6C, 0x6C, 0x60 }, hex.ToArray());
            Assert.Equal(PdfStringForm.Hexadecimal, hex.Form);
            Assert.Equal("+7", strings[2].ToString());
        }

        [Fact]
        public void LexerReadsArraysDictionariesAndReferences()
        {
            // Nested containers are read as single elements, so the outer array counts 5.
            var array = (PdfArray)Read("[1 (x) /N [true null] <</K 2>>]");
            Assert.Equal(5, array.Count);
            Assert.Equal(2, ((PdfArray)array[3]).Count);
            Assert.Equal(PdfInteger.Create(2), ((PdfDictionary)array[4])[PdfName.Create("K")]);

            // The % comment runs to the end of its line. The /Skip entry with a null value is not
            // stored, so Count is 2.
            var dictionary = (PdfDictionary)Read("<< /Type /Page % comment\n /Kids [] /Skip null >>");
            Assert.Equal(PdfName.Page, dictionary[PdfName.Type]);
            Assert.Equal(2, dictionary.Count);
            // Input that ends before the closing >> or ] raises IOException.
            Assert.Throws<IOException>(() => Read("<< /A 1"));
            Assert.Throws<IOException>(() => Read("[1 2"));

            // The parser joins "N G R" into one reference token and steps back when "R" is missing.
            var parser = new PdfParser(new MemoryStream(Encoding.ASCII.GetBytes("12 0 R 1 2 /X 7 3 obj")), PdfLoadOptions.Default);
            Assert.True(parser.ReadIndirectObjectHeader());
            Assert.Equal(CalculatorTokenReader.TokenKind.Reference, parser.Z());
            parser.ReadIndirectObjectHeader();
            Assert.Equal(1, parser.hii());
            parser.ReadIndirectObjectHeader();
            Assert.Equal(2, parser.hii());
            parser.ReadIndirectObjectHeader();
            Assert.Equal(CalculatorTokenReader.TokenKind.Name, parser.Z());
            Assert.Equal(new PdfIndirectObjectIdentifier(7, 3), parser.hid());
        }
    }
}
