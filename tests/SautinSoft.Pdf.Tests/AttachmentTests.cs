/*
 * Exercises the library's file features from end to end: embedded files, related files, file
 * attachment annotations, associated files, relationship types and portfolios with their folders,
 * fields, sort levels and thumbnails. Each test builds a PdfDocument in memory and checks the
 * object model through its public API. Where the written form matters, the test saves to a memory
 * stream and searches the saved text for the PDF tokens it expects. Every instance owns a
 * temporary folder, created in the constructor and deleted in Dispose, so files written through
 * WriteFile do not outlive the test. xUnit creates a new instance for each test, so no two tests
 * share a folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Portfolios;
using SkiaSharp;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class AttachmentTests : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name keeps instances that run in parallel from writing into the
        /// same directory.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "AttachmentTests-" + Guid.NewGuid().ToString("N"));

        public AttachmentTests() => Directory.CreateDirectory(folder);

        /// <summary>
        /// The delete must be recursive because tests leave the files they wrote inside the folder.
        /// </summary>
        public void Dispose() => Directory.Delete(folder, true);

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Latin-1 maps each byte to exactly one character, so ASCII tokens in the saved PDF stay
        /// intact even when binary stream data sits around them.
        /// </summary>
        private static string Save(PdfDocument document)
        {
            using (var stream = new MemoryStream())
            {
                document.Save(stream);
                return Encoding.Latin1.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Copies the whole decoded content into memory. The using blocks close both streams even
        /// when CopyTo throws.
        /// </summary>
        private static byte[] Read(PdfEmbeddedFile file)
        {
            using (var stream = file.OpenRead())
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        [Fact]
        public void EmbeddedFilesAddReadBackAndRemove()
        {
            using (var document = new PdfDocument())
            {
                document.Pages.Add();
                // Add takes its entry name from the file at the path. AddEmpty makes an entry
                // without content, which is then filled through OpenWrite.
                var fromPath = document.EmbeddedFiles.Add(WriteFile("notes.txt", "hello attachment"));
                var empty = document.EmbeddedFiles.AddEmpty("data.bin");
                using (var stream = empty.Value.EmbeddedFile.OpenWrite())
                    stream.Write(new byte[] { 1, 2, 3 }, 0, 3);

                // Keys are kept in sorted order; the content reads back decoded.
                Assert.Equal(new[] { "data.bin", "notes.txt" }, document.EmbeddedFiles.Select(pair => pair.Key.ToString()));
                Assert.Equal("hello attachment", Encoding.ASCII.GetString(Read(fromPath.Value.EmbeddedFile)));
                Assert.Equal(new byte[] { 1, 2, 3 }, Read(empty.Value.EmbeddedFile));
                // 16 is the byte count of "hello attachment": 5 letters, 1 space and 10 letters,
                // one byte each in ASCII.
                Assert.Equal(16, fromPath.Value.EmbeddedFile.Size);
                // text/plain is also the type that m7 maps the .txt extension to.
                Assert.Equal("text/plain", fromPath.Value.EmbeddedFile.MediaType);
                // A name that already exists throws ArgumentException, and an empty name throws
                // ArgumentNullException.
                Assert.Throws<ArgumentException>(() => document.EmbeddedFiles.AddEmpty("data.bin"));
                Assert.Throws<ArgumentNullException>(() => document.EmbeddedFiles.AddEmpty(""));

                var text = Save(document);
                Assert.Contains("/Names<</EmbeddedFiles", text);
                Assert.Contains("/UF(notes.txt)", text);
                Assert.Contains("/Type/EmbeddedFile", text);

                // Remove returns true only when it removed an entry, so the second call finds the
                // key gone and returns false.
                Assert.True(document.EmbeddedFiles.Remove(empty.Key));
                Assert.False(document.EmbeddedFiles.Remove(empty.Key));
                Assert.Same(fromPath.Value, document.EmbeddedFiles.Single().Value);
            }
        }

        [Fact]
        public void RelatedFilesAreStreamsPairedWithNames()
        {
            using (var document = new PdfDocument())
            {
                var specification = document.EmbeddedFiles.AddEmpty("main.txt").Value;
                // Related files are streams paired with names and are kept in insertion order.
                var first = specification.AddRelatedFile(PdfString.Create("first"));
                using (var stream = first.OpenWrite())
                    stream.WriteByte(7);
                specification.AddRelatedFile(PdfString.Create("second"));

                Assert.Equal(new[] { "first", "second" }, specification.RelatedFiles.Select(pair => pair.Key.ToString()));
                Assert.Equal(new byte[] { 7 }, Read(specification.RelatedFiles[0].Value));

                specification.RelatedFiles.RemoveAt(0);
                Assert.Equal("second", specification.RelatedFiles.Single().Key.ToString());
                specification.RelatedFiles.Clear();
                // Clearing the list removes the RF entry from the specification's dictionary
                // rather than leaving an empty one behind.
                Assert.False(specification.GetDictionary().ContainsKey(PdfName.RF));
                // A specification from CreateEmpty refuses related files with
                // InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => PdfFileSpecification.CreateEmpty().AddRelatedFile(PdfString.Create("x")));
            }
        }

        [Fact]
        public void FileAttachmentAnnotationDrawsItsIconAndSaves()
        {
            using (var document = new PdfDocument())
            {
                var page = document.Pages.Add();
                // The default icon gives 7 by 17 point bounds, the same size as the Paperclip row
                // of the theory below.
                var attachment = page.Annotations.AddFileAttachment(50, 700, WriteFile("report.txt", "report"));
                var empty = page.Annotations.AddEmptyFileAttachment(100, 700, "empty.bin");

                // The bounds take the size of the icon, keeping the lower-left corner.
                Assert.Equal(PdfRectangle.FromOriginAndSize(50, 700, new PdfSize(7, 17)), attachment.Bounds);
                Assert.Equal("report.txt", attachment.File.Name);
                Assert.Equal("report", Encoding.ASCII.GetString(Read(attachment.File.EmbeddedFile)));
                Assert.Equal("empty.bin", empty.FilePath);
                Assert.NotNull(attachment.Appearance.Get());

                attachment.Appearance.Icon = PdfFileAttachmentIcon.Graph;
                attachment.Appearance.Color = new PdfColor(PdfColorSpace.DeviceRGB, 1, 0, 0);
                attachment.Appearance.Opacity = 0.5;
                // Setting a plain path makes the annotation refer to an outside file, so File
                // becomes null and the path is saved as the FS string.
                empty.FilePath = "C:/files/linked.pdf";
                Assert.Null(empty.File);

                var text = Save(document);
                Assert.Contains("/Name/Graph", text);
                Assert.Contains("/Subtype/FileAttachment", text);
                Assert.Contains("/FS(C:/files/linked.pdf)", text);
                // After saving, the bounds are 20 by 20, which is the Graph size in the theory
                // data. The icon change has therefore resized the annotation by the time Save
                // returns.
                Assert.Equal(PdfRectangle.FromOriginAndSize(50, 700, new PdfSize(20, 20)), attachment.Bounds);
            }
        }

        /// <summary>
        /// Each row gives an icon, its expected size in points and a run of path indexes, skip and
        /// then take, that must carry the colour. For Graph, paths 5 to 8 are coloured and no
        /// others are.
        /// </summary>
        [Theory]
        [InlineData(PdfFileAttachmentIcon.Paperclip, 7, 17, 0, 1)]
        [InlineData(PdfFileAttachmentIcon.Attachment, 14, 20, 0, 2)]
        [InlineData(PdfFileAttachmentIcon.Tag, 20, 16, 0, 2)]
        [InlineData(PdfFileAttachmentIcon.Graph, 20, 20, 5, 4)]
        public void FileAttachmentIconFillsTheNamedPathsWithItsColour(PdfFileAttachmentIcon icon, double width, double height, int skip, int take)
        {
            using (var document = new PdfDocument())
            {
                var attachment = document.Pages.Add().Annotations.AddEmptyFileAttachment(0, 0, "a.txt");
                attachment.Appearance.Icon = icon;
                // Refresh rebuilds the appearance, so the new icon's size and paths are in place
                // before the checks run.
                attachment.Appearance.Refresh();

                var form = attachment.Appearance.Get();
                Assert.Equal((width, height), (attachment.Bounds.Width, attachment.Bounds.Height));
                var paths = form.Content.Elements.All().OfType<PdfPathContent>().ToList();
                // The colour is compared with Equals, so each component must match the stored
                // value exactly.
                var blue = new PdfColor(PdfColorSpace.DeviceRGB, 0.25, 0.3333282470703125, 1);
                // Only the paths that the icon names take the annotation colour.
                for (int i = 0; i < paths.Count; i++)
                    Assert.Equal(i >= skip && i < skip + take, paths[i].Format.Fill.Color.Equals(blue));
            }
        }

        [Fact]
        public void AssociatedFilesOfDocumentPageAndAnnotation()
        {
            using (var document = new PdfDocument())
            {
                var page = document.Pages.Add();
                var source = document.AssociatedFiles.Add(PdfAssociatedFileRelationshipType.Source, WriteFile("data.xml", "<a/>"));
                // Passing document.EmbeddedFiles also adds the file there, as the check that it is
                // the single embedded value confirms.
                var data = document.AssociatedFiles.AddEmpty(PdfAssociatedFileRelationshipType.Data, "data.json", "application/json", document.EmbeddedFiles);
                var supplement = page.AssociatedFiles.AddEmpty(PdfAssociatedFileRelationshipType.Supplement, "page.txt");
                // One specification can be associated with the document and with an annotation at
                // the same time.
                page.Annotations.AddLink(10, 10, 20, 20).AssociatedFiles.Add(source);

                // The document's associated files come back in the order in which they were added.
                Assert.Equal(new[] { source, data }, document.AssociatedFiles.ToArray());
                Assert.Same(data, document.EmbeddedFiles.Single().Value);
                Assert.Equal("application/json", data.EmbeddedFile.MediaType);
                Assert.Equal(PdfAssociatedFileRelationshipType.Source, source.AssociatedRelationshipType);

                var text = Save(document);
                Assert.Contains("/AFRelationship/Source", text);
                Assert.Contains("/AFRelationship/Supplement", text);
                Assert.Contains("/Type/Catalog/AF[", text);

                // Removing the last file drops the AF array.
                page.AssociatedFiles.Remove(supplement);
                Assert.False(page.GetDictionary().ContainsKey(PdfName.AF));
            }
        }

        [Fact]
        public void RelationshipTypeWritesAndRemovesAFRelationship()
        {
            var specification = PdfFileSpecification.CreateEmpty();
            // Custom cannot be set as a relationship and throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => specification.AssociatedRelationshipType = PdfAssociatedFileRelationshipType.Custom);

            specification.AssociatedRelationshipType = PdfAssociatedFileRelationshipType.EncryptedPayload;
            // Choosing EncryptedPayload as the relationship makes the EncryptedPayload property
            // non-null.
            Assert.NotNull(specification.EncryptedPayload);

            specification.AssociatedRelationshipType = PdfAssociatedFileRelationshipType.Unspecified;
            // Unspecified is stored by removing the AFRelationship key, and reading the property
            // back still gives Unspecified.
            Assert.False(specification.GetDictionary().ContainsKey(PdfName.AFRelationship));
            Assert.Equal(PdfAssociatedFileRelationshipType.Unspecified, specification.AssociatedRelationshipType);
        }

        [Fact]
        public void PortfolioFoldersFilesFieldsAndSortLevels()
        {
            using (var document = new PdfDocument())
            {
                document.Pages.Add();
                document.EmbeddedFiles.AddEmpty("before.txt");
                var portfolio = document.SetPortfolio();

                // The portfolio replaces the embedded files and brings eight default columns.
                Assert.Same(portfolio, document.Portfolio);
                Assert.Equal(0, document.EmbeddedFiles.Count);
                Assert.Equal(8, portfolio.Fields.Count);

                var rootFile = portfolio.Files.Add(WriteFile("one.txt", "one"));
                var sub = portfolio.Folders.Add("Sub");
                var inner = sub.Folders.Add("Inner");
                var subFile = sub.Files.Add(WriteFile("two.pdf", "two"));
                var copy = sub.Files.Add(WriteFile("two.pdf", "two"));

                // Files inside a folder get the folder id in angle brackets as a key prefix, and a
                // repeated name gets 1 appended. Keys come back sorted, and '<' sorts before 'o',
                // so both folder entries come before one.txt.
                Assert.Equal(new[] { "<1>two.pdf", "<1>two.pdf1", "one.txt" }, document.EmbeddedFiles.Select(pair => pair.Key.ToString()));
                Assert.Same(rootFile, portfolio.Files.Single());
                Assert.Same(sub, subFile.PortfolioFolder);
                Assert.Same(sub, inner.Parent);
                Assert.Equal(new[] { subFile, copy }, sub.Files.ToArray());

                var column = portfolio.Fields.Add(PdfPortfolioFieldDataType.String, "My Column");
                var number = portfolio.Fields.Add(PdfPortfolioFieldDataType.Number, "My Column");
                // A field key drops the space from the display name and takes a numeric suffix
                // when that key is already in use.
                Assert.Equal(PdfName.Create("MyColumn"), column.Key);
                Assert.Equal(PdfName.Create("MyColumn1"), number.Key);

                // The levels are saved as the S and A arrays checked below: the first level
                // descending, the second ascending by default.
                portfolio.SortLevels.Add(new PdfPortfolioSortLevel(column.Key, false));
                portfolio.SortLevels.Add(new PdfPortfolioSortLevel(number.Key));
                Assert.False(portfolio.SortLevels[0].Ascending);
                portfolio.ViewType = PdfPortfolioViewType.Tree;
                portfolio.SplitDirection = PdfPortfolioSplitDirection.Vertical;
                portfolio.SplitPosition = 30;
                portfolio.InitialFile = rootFile;
                Assert.Equal(PdfPortfolioViewType.Tree, portfolio.ViewType);
                Assert.Same(rootFile, portfolio.InitialFile);

                var text = Save(document);
                Assert.Contains("/Collection ", text);
                Assert.Contains("/S[/MyColumn/MyColumn1]", text);
                Assert.Contains("/A[false true]", text);
                Assert.Contains("/Layout/Tree", text);
                Assert.Contains("/Name(Inner)", text);

                // Removing a file from its folder also removes its embedded entry, so 2 of the 3
                // entries remain.
                Assert.True(sub.Files.Remove(copy));
                Assert.Equal(2, document.EmbeddedFiles.Count);
            }
        }

        [Fact]
        public void PortfolioFieldValuesRoundTripTextNumbersDatesAndPrefixes()
        {
            using (var document = new PdfDocument())
            {
                var portfolio = document.SetPortfolio();
                var key = portfolio.Fields.Add(PdfPortfolioFieldDataType.Date, "When").Key;
                var values = portfolio.Folders.Add("Folder").PortfolioFieldValues;
                var date = new DateTimeOffset(2021, 5, 6, 7, 8, 9, TimeSpan.FromHours(2));

                values[key] = new PdfPortfolioFieldValue(date);
                Assert.Equal(date, values[key].Data);

                // A text value can carry a prefix, which is read back apart from the data.
                values[key] = new PdfPortfolioFieldValue("text", "pre:");
                Assert.Equal("text", values[key].Data);
                Assert.Equal("pre:", values[key].Prefix);

                values[key] = new PdfPortfolioFieldValue(42.5);
                Assert.Equal(42.5, values[key].Data);

                // Assigning the default value removes the key instead of storing an empty value.
                values[key] = default(PdfPortfolioFieldValue);
                Assert.False(values.ContainsKey(key));
            }
        }

        [Fact]
        public void PortfolioFolderRemovalReleasesItsNumber()
        {
            using (var document = new PdfDocument())
            {
                var folders = document.SetPortfolio().Folders;
                var first = folders.Add("First");
                var second = folders.Add("Second");
                // Folder ids start at 1 and follow the order of creation.
                Assert.Equal(new int?[] { 1, 2 }, new[] { first.GetId(), second.GetId() });

                Assert.True(folders.Remove(first));
                Assert.Null(first.Parent);
                // The id freed by removing the first folder is reused by the next folder added.
                Assert.Equal(1, folders.Add("Third").GetId());
                // Enumeration keeps the order of addition among the remaining folders: Third, with
                // id 1, still comes after Second.
                Assert.Equal(new[] { "Second", "Third" }, folders.Select(folder => folder.Name));
            }
        }

        [Fact]
        public void ThumbnailsOfFilesAndFoldersAreStoredAsIndirectImages()
        {
            // A 2 by 2 PNG encoded with SkiaSharp gives the test a real image file to load.
            string png = Path.Combine(folder, "thumb.png");
            using (var bitmap = new SKBitmap(2, 2))
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                File.WriteAllBytes(png, data.ToArray());

            using (var document = new PdfDocument())
            {
                var portfolio = document.SetPortfolio();
                var file = portfolio.Files.Add(png);
                var sub = portfolio.Folders.Add("Pictures");
                file.Thumbnail = PdfImage.Load(png);
                sub.Thumbnail = PdfImage.Load(png);

                // Thumbnails of both files and folders are stored as indirect objects under the
                // Thumb key.
                Assert.IsType<PdfIndirectObject>(file.GetDictionary()[PdfName.Thumb]);
                Assert.IsType<PdfIndirectObject>(sub.GetDictionary()[PdfName.Thumb]);
                Assert.NotNull(file.Thumbnail);
                Assert.NotNull(sub.Thumbnail);
            }
        }
    }
}
