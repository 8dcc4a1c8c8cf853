/*
 * Builds form fields, annotations, actions and outlines in memory, saves each document, and checks
 * the written PDF syntax with regular expressions. Save turns the output into a Latin-1 string, so
 * every byte becomes exactly one char. Obj and ObjWith then cut single indirect object bodies out
 * of that text, and ReadDecoded reads a form XObject's content stream with its filters undone.
 * Every test builds its own PdfDocument, so the tests share no state and can run in any order.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Objects;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class FormsTests
    {
        /// <summary>
        /// Saves with default options. Latin-1 maps each byte 0–255 to the char of the same value,
        /// so compressed stream data cannot break the string and plain-text regexes see the file as
        /// written.
        /// </summary>
        private static string Save(PdfDocument document)
        {
            var stream = new MemoryStream();
            document.Save(stream);
            return Encoding.Latin1.GetString(stream.ToArray());
        }

        // The text of the indirect object that a reference such as "12 0 R" points to.
        private static string Obj(string pdf, string reference)
        {
            // The lookbehind stops "2 0" from matching inside "12 0 obj". Replacing " R" turns "12
            // 0 R" into "12 0", which is then followed by " obj". The lazy .*? with Singleline
            // stops at the first endobj. When nothing matches, Groups[1].Value is empty, so a
            // later Contains assertion fails instead of this helper throwing.
            return Regex.Match(pdf, "(?<![0-9])" + reference.Replace(" R", "") + @" obj\s*(.*?)endobj", RegexOptions.Singleline).Groups[1].Value;
        }

        // The text of the first indirect object that contains the marker.
        private static string ObjWith(string pdf, string marker)
        {
            // Walks the generation-0 object bodies in file order and returns the first one that
            // contains the marker. First throws when no object contains it, which fails the
            // calling test.
            return Regex.Matches(pdf, @"\d+ 0 obj\s*(.*?)endobj", RegexOptions.Singleline).Select(match => match.Groups[1].Value).First(text => text.Contains(marker));
        }

        /// <summary>
        /// Opens the stream behind a form XObject in decoded state, so Flate or other filters are
        /// removed, and copies it out. The tests use it to look for text operators such as
        /// "(Hello)" in generated appearances.
        /// </summary>
        private static byte[] ReadDecoded(SautinSoft.Pdf.Content.PdfForm form)
        {
            using (var source = ((SautinSoft.Pdf.Objects.PdfDictionary)form.GetCollection()).Stream.Open(SautinSoft.Pdf.Objects.PdfStreamDataMode.Read, SautinSoft.Pdf.Objects.PdfStreamDataState.Decoded))
            {
                var target = new MemoryStream();
                source.CopyTo(target);
                return target.ToArray();
            }
        }

        [Fact]
        public void TextCheckBoxAndChoiceFieldsAreSavedWithValuesAndAppearances()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var fields = document.Form.Fields;
            var text = fields.AddText(page, 100, 600, 200, 20);
            text.Name = "Name";
            text.Value = "Hello";
            var checkBox = fields.AddCheckBox(page, 100, 560, 15, 15);
            checkBox.Checked = true;
            var dropdown = fields.AddDropdown(page, 100, 500, 100, 20);
            dropdown.Items.Add("One");
            dropdown.Items.Add("Two");
            dropdown.SelectedIndex = 1;
            var listBox = fields.AddListBox(page, 100, 400, 100, 60);
            listBox.Items.Add("A");
            listBox.Items.Add("B");
            listBox.Items.Add("C");
            listBox.MultipleSelection = true;
            listBox.SelectedIndices.Add(2);
            listBox.SelectedIndices.Add(0);

            // Saving comes before the assertions on purpose; the appearance streams read at the
            // end are checked only after the save.
            var pdf = Save(document);

            Assert.Equal("Hello", ((PdfTextField)fields["Name"]).Value);
            Assert.Equal(new[] { "A", "C" }, (string[])listBox.Value);
            // There is one reference per field (text, check box, dropdown and list box), so
            // exactly four, with an optional space after each.
            Assert.Matches(@"/Fields\[(\d+ 0 R ?){4}\]", ObjWith(pdf, "/AcroForm"));
            var textWidget = ObjWith(pdf, "/T(Name)");
            Assert.Contains("/V(Hello)", textWidget);
            Assert.Contains("/FT/Tx", textWidget);
            Assert.Matches(@"/AP<</N \d+ 0 R>>", textWidget);
            // CheckBox1, Dropdown1 and ListBox1 are names this test never sets, so they come from
            // the library's default naming.
            Assert.Contains("/V/Yes", ObjWith(pdf, "/T(CheckBox1)"));
            Assert.Contains("/AS/Yes", ObjWith(pdf, "/T(CheckBox1)"));
            var dropdownWidget = ObjWith(pdf, "/T(Dropdown1)");
            // SelectedIndex 1 picks the second item. /I holds that index and /V holds its text,
            // and /Opt pairs each item's export value with its display text, which are equal here.
            Assert.Contains("/I[1]", dropdownWidget);
            Assert.Contains("/V(Two)", dropdownWidget);
            Assert.Contains("/Opt[[(One)(One)][(Two)(Two)]]", dropdownWidget);
            Assert.Contains("/I[0 2]", ObjWith(pdf, "/T(ListBox1)"));
            Assert.Contains("/V[(A)(C)]", ObjWith(pdf, "/T(ListBox1)"));
            // The text field's normal appearance shows its value.
            Assert.Contains("(Hello)", Encoding.Latin1.GetString(ReadDecoded(text.Appearance.Get())));
        }

        [Fact]
        public void DefaultAppearanceIsWrittenInPdfSyntaxUnderAnyCulture()
        {
            // A clone of the invariant culture with a comma as decimal separator. Any number
            // formatted with the current culture would print as "10,5" and break the PDF
            // operators.
            var culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            var previous = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = culture;
            try
            {
                var document = new PdfDocument();
                var text = document.Form.Fields.AddText(document.Pages.Add(), 10, 10, 100, 20);
                text.Appearance.FontSize = 10.5;
                text.Appearance.FontColor = SautinSoft.Pdf.Content.PdfColor.FromGray(0.5);

                // Both the gray level and the font size must use a dot: "0.5 g" sets the fill gray
                // and "10.5 Tf" sets the font size.
                Assert.Contains("/DA(0.5 g/Helvetica 10.5 Tf)", Save(document));
            }
            finally
            {
                // Restores the thread's culture even if an assertion fails, so later tests on the
                // same thread do not inherit the comma separator.
                System.Globalization.CultureInfo.CurrentCulture = previous;
            }
        }

        [Fact]
        public void RadioButtonsWithOneNameFormAGroupWithDistinctOnStates()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var fields = document.Form.Fields;
            // Every radio button added after this gets the name "Group", which makes the buttons
            // kids of one parent field instead of separate fields.
            fields.NewRadioButtonName = "Group";
            var first = fields.AddRadioButton(page, 100, 520, 15, 15);
            first.Choice = "A";
            var second = fields.AddRadioButton(page, 130, 520, 15, 15);
            second.Choice = "B";
            second.Checked = true;
            first.Checked = true;

            var pdf = Save(document);

            Assert.True(first.Checked);
            Assert.False(second.Checked);
            Assert.Equal("A", first.Value);
            // Each button's Normal appearance has exactly one state besides Off; Single throws if
            // there are more. Comparing the two on-state keys shows the buttons cannot both be on.
            var onStates = new[] { first, second }.Select(radio => radio.Appearance.Get(PdfAppearanceTrigger.Normal).Single(state => state.Key != PdfAppearanceState.Off).Key).ToArray();
            Assert.NotEqual(onStates[0], onStates[1]);
            var parent = ObjWith(pdf, "/T(Group)");
            Assert.Matches(@"/Kids\[\d+ 0 R \d+ 0 R\]", parent);
            // The parent's /Opt lists the choices in kid order: A for the first button, B for the
            // second.
            Assert.Contains("/Opt[(A)(B)]", parent);
            // Every stream is saved with a /Length, also the empty Off appearances.
            var streams = Regex.Matches(pdf, @"\d+ 0 obj\s*(<<(?:(?!endobj).)*?)stream\r?\n", RegexOptions.Singleline);
            Assert.NotEmpty(streams);
            Assert.All(streams, stream => Assert.Contains("/Length ", stream.Groups[1].Value));
        }

        [Fact]
        public void PushButtonKeepsItsLabelAndFieldActions()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var text = document.Form.Fields.AddText(page, 10, 10, 100, 20);
            var button = document.Form.Fields.AddButton(page, 10, 100, 60, 20);
            button.Appearance.SetLabel(PdfAppearanceTrigger.Normal, "Go");
            // AddResetForm goes directly on the button's actions, while AddSubmitForm goes on the
            // MouseDown trigger. The two end up in different places in the file.
            var reset = button.Actions.AddResetForm();
            reset.SelectedFields.Add(text);
            var submit = button.Actions.MouseDown.AddSubmitForm("https://example.com/submit");
            submit.ExportFormat = PdfFormDataFormat.XFDF;

            var pdf = Save(document);

            Assert.Equal("Go", button.Appearance.GetLabel(PdfAppearanceTrigger.Normal));
            Assert.Contains("/CA(Go)", ObjWith(pdf, "/T(Button1)"));
            // The reset action names its target field by its default name, TextBox1, inside
            // /Fields.
            Assert.Contains("/Fields[(TextBox1)]", ObjWith(pdf, "/S/ResetForm"));
            // MouseDown goes in the additional-actions dictionary under D; XFDF sets flag 32.
            var additional = Regex.Match(pdf, @"/AA (\d+ 0 R)").Groups[1].Value;
            var down = Regex.Match(Obj(pdf, additional), @"/D (\d+ 0 R)").Groups[1].Value;
            Assert.Contains("/S/SubmitForm", Obj(pdf, down));
            Assert.Contains("/F(https://example.com/submit)", Obj(pdf, down));
            Assert.Contains("/Flags 32", Obj(pdf, down));
        }

        [Fact]
        public void FieldDataIsExportedAsFdfXfdfAndJson()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var text = document.Form.Fields.AddText(page, 10, 10, 100, 20);
            text.Name = "Name";
            // The parentheses check escaping: FDF must write them as \( and \), while the JSON
            // value keeps them as they are.
            text.Value = "Ann (B)";
            document.Form.Fields.AddCheckBox(page, 10, 40, 15, 15).Checked = true;
            document.Form.Fields.AddButton(page, 10, 70, 60, 20);

            var fdf = new MemoryStream();
            document.Form.ExportData(fdf, PdfFormDataFormat.FDF);
            var xfdf = new MemoryStream();
            document.Form.ExportData(xfdf, PdfFormDataFormat.XFDF);
            var json = new MemoryStream();
            document.Form.ExportData(json, PdfFormDataFormat.JSON);

            var fdfText = Encoding.Latin1.GetString(fdf.ToArray());
            Assert.StartsWith("%FDF-1.2", fdfText);
            Assert.Contains(@"<< /T (Name) /V (Ann \(B\)) >>", fdfText);
            Assert.Contains("<< /T (CheckBox1) /V /Yes >>", fdfText);
            Assert.DoesNotContain("Button1", fdfText);
            Assert.Contains("<field name=\"Name\">", Encoding.UTF8.GetString(xfdf.ToArray()));
            var parsed = System.Text.Json.JsonDocument.Parse(json.ToArray()).RootElement;
            Assert.Equal("Ann (B)", parsed.GetProperty("Name").GetString());
            Assert.Equal("Yes", parsed.GetProperty("CheckBox1").GetString());
            // HTML is a PdfFormDataFormat value but not one ExportData writes, so the call throws
            // ArgumentException.
            Assert.Throws<System.ArgumentException>(() => document.Form.ExportData(new MemoryStream(), PdfFormDataFormat.HTML));
        }

        [Fact]
        public void RemovingFieldsTakesTheirWidgetsOffThePage()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var first = document.Form.Fields.AddText(page, 10, 10, 100, 20);
            var second = document.Form.Fields.AddText(page, 10, 40, 100, 20);

            // The two removals come from opposite sides. Removing a field drops its widget from
            // the page, and removing a widget annotation drops its field; both collections end up
            // empty.
            document.Form.Fields.Remove(first);
            page.Annotations.Remove(second);

            Assert.Empty(document.Form.Fields);
            Assert.Empty(page.Annotations);
            // Without fields the AcroForm dictionary is gone as well.
            Assert.DoesNotContain("/AcroForm", Save(document));
        }

        [Fact]
        public void LinkAnnotationsOpenWebLinksAndGoToPages()
        {
            var document = new PdfDocument();
            var first = document.Pages.Add();
            var second = document.Pages.Add();
            var web = first.Annotations.AddLink(10, 10, 100, 20);
            web.Actions.AddOpenWebLink("https://example.com/");
            var goTo = first.Annotations.AddLink(10, 40, 100, 20);
            goTo.Actions.AddGoToPageView(second, PdfDestinationViewType.FitPage);
            var direct = first.Annotations.AddLink(10, 70, 100, 20);
            direct.SetDestination(second, PdfDestinationViewType.LeftTopZoom, 0, 500, 0);
            var removed = first.Annotations.AddLink(10, 100, 100, 20);
            first.Annotations.Remove(removed);

            var pdf = Save(document);

            // The remaining links keep the order they were added in.
            Assert.Equal(new PdfAnnotation[] { web, goTo, direct }, first.Annotations.Take(3));
            Assert.Same(second, ((PdfGoToPageViewAction)goTo.Actions[0]).Destination.Page);
            Assert.Contains("/S/URI", ObjWith(pdf, "/URI(https://example.com/)"));
            var target = Regex.Match(ObjWith(pdf, "/S/GoTo"), @"/D\[(\d+ 0 R)/Fit\]").Groups[1].Value;
            Assert.Contains("/Type/Page", Obj(pdf, target));
            // SetDestination writes /Dest straight into the annotation, with no action. The XYZ
            // view carries left 0, top 500 and zoom 0 in that order.
            Assert.Contains("/Dest[" + target + "/XYZ 0 500 0]", pdf);
            Assert.DoesNotContain("/Rect[10 100 110 120]", pdf);
        }

        [Fact]
        public void ActionsAreChainedThroughNext()
        {
            var document = new PdfDocument();
            var link = document.Pages.Add().Annotations.AddLink(10, 10, 50, 50);
            link.Actions.AddOpenWebLink("https://a/");
            var middle = link.Actions.AddOpenWebLink("https://b/");
            link.Actions.AddOpenWebLink("https://c/");
            link.Actions.AddOpenWebLink("https://d/");

            // After removing b the list is a, c, d; RemoveAt(2) then drops d, leaving a and c.
            link.Actions.Remove(middle);
            link.Actions.RemoveAt(2);
            var pdf = Save(document);

            Assert.Equal(new[] { "https://a/", "https://c/" }, link.Actions.Cast<PdfOpenWebLinkAction>().Select(action => action.Url));
            // a's /Next must point at c, and c must end the chain with no /Next of its own.
            var next = Regex.Match(ObjWith(pdf, "/URI(https://a/)"), @"/Next (\d+ 0 R)").Groups[1].Value;
            Assert.Contains("/URI(https://c/)", Obj(pdf, next));
            Assert.DoesNotContain("/Next", Obj(pdf, next));
            Assert.DoesNotContain("https://b/", pdf);
            // An action that carries its own Next cannot join another chain.
            var other = document.Pages[0].Annotations.AddLink(10, 100, 50, 50);
            // link.Actions[0] is a, whose /Next still leads to c, so adding it to a second link is
            // refused with ArgumentException.
            Assert.Throws<System.ArgumentException>(() => other.Actions.Add(link.Actions[0]));
        }

        /// <summary>
        /// Builds a direct URI action dictionary. The optional next value goes into /Next, and it
        /// can be a single action or an array made by Actions.
        /// </summary>
        private static PdfDictionary UriAction(string url, PdfBasicObject next = null)
        {
            var action = PdfDictionary.Create();
            action[PdfName.S] = PdfName.URI;
            action[PdfName.URI] = PdfString.Create(url);
            if (next != null)
                action[PdfName.Next] = next;
            return action;
        }

        private static PdfArray Actions(params PdfBasicObject[] actions) => PdfArray.Create(actions);

        [Fact]
        public void RemovingTheFirstActionKeepsTheChainOfTheActionThatTakesItsPlace()
        {
            var link = new PdfDocument().Pages.Add().Annotations.AddLink(10, 10, 50, 50);
            // Chains as a file holds them, with direct dictionaries: a -> [b -> d, c] and a -> [b -> [x], c].
            foreach (var (b, expected) in new[] { (UriAction("b", UriAction("d")), "b d c"), (UriAction("b", Actions(UriAction("x"))), "b x c") })
            {
                // /A is replaced on each pass, so each case starts from a fresh chain.
                link.GetDictionary()[PdfName.A] = UriAction("a", Actions(b, UriAction("c")));
                // Removing a promotes b to the front. The flattened order a, b, d, c becomes "b d
                // c": b's own /Next (d or [x]) must survive and still come before c.
                link.Actions.RemoveAt(0);
                Assert.Equal(expected, string.Join(" ", link.Actions.Cast<PdfOpenWebLinkAction>().Select(action => action.Url)));
            }
        }

        [Fact]
        public void RemovingAnActionInANextArrayKeepsTheArrayThatFollowsIt()
        {
            var link = new PdfDocument().Pages.Add().Annotations.AddLink(10, 10, 50, 50);
            // Flattened, this chain reads a, b, x, y, c. Removing index 1 removes b, and b's /Next
            // array x, y must stay in place before c.
            link.GetDictionary()[PdfName.A] = UriAction("a", Actions(UriAction("b", Actions(UriAction("x"), UriAction("y"))), UriAction("c")));

            link.Actions.RemoveAt(1);

            Assert.Equal(new[] { "a", "x", "y", "c" }, link.Actions.Cast<PdfOpenWebLinkAction>().Select(action => action.Url));
        }

        [Fact]
        public void LaunchActionWithoutFileSpecificationHasNoFilePath()
        {
            var link = new PdfDocument().Pages.Add().Annotations.AddLink(10, 10, 50, 50);
            // A Launch action may name its target only in a platform dictionary such as Win.
            var win = PdfDictionary.Create();
            win[PdfName.F] = PdfString.Create("app.exe");
            var launch = PdfDictionary.Create();
            launch[PdfName.S] = PdfName.Launch;
            launch[PdfName.Win] = win;
            link.GetDictionary()[PdfName.A] = launch;

            // The action has no /F at its top level, so it is still read as PdfOpenFileAction but
            // FilePath is null.
            Assert.Null(Assert.IsType<PdfOpenFileAction>(link.Actions.Single()).FilePath);
        }

        [Fact]
        public void BeveledRadioButtonShadesTheUpperAndLowerHalvesOfItsRing()
        {
            var document = new PdfDocument();
            var radio = document.Form.Fields.AddRadioButton(document.Pages.Add(), 100, 520, 20, 20);
            radio.Appearance.BorderStyle = PdfBorderStyle.Beveled;
            radio.Appearance.BorderWidth = 2;
            // The save builds the appearances.
            Save(document);
            // The Off state is used because it holds only the border, without the on mark.
            var form = radio.Appearance.Get(PdfAppearanceTrigger.Normal).Single(state => state.Key == PdfAppearanceState.Off).Value;
            // Keeps stroked paths that have at least one segment, which are the two bevel arcs.
            // Single on Subpaths assumes each path has one subpath.
            var arcs = form.Content.Elements.All().OfType<SautinSoft.Pdf.Content.PdfPathContent>().Where(path => path.Format.Stroke.IsApplied && path.Subpaths.Single().Segments.Count > 0).ToArray();
            // Both arcs run from the 225 degree point to the 45 degree point: the light one over the
            // upper left half, the dark one over the lower right half.
            var light = arcs.Single(path => path.Format.Stroke.Color.Equals(SautinSoft.Pdf.Content.PdfColors.White));
            var dark = arcs.Single(path => !path.Format.Stroke.Color.Equals(SautinSoft.Pdf.Content.PdfColors.White));
            // Returns dy − dx from an arc's start to the end of its first segment. Starting at the
            // lower-left 225° point, a move up and to the left (e.g. dx 0, dy 1) gives a positive
            // value, and a move down and to the right gives a negative one.
            double Side(SautinSoft.Pdf.Content.PdfPathContent path)
            {
                var start = path.Subpaths.Single().StartPoint;
                var middle = path.Subpaths.Single().Segments.First().EndPoint;
                return middle.Y - start.Y - (middle.X - start.X);
            }
            Assert.True(Side(light) > 0);
            Assert.True(Side(dark) < 0);
        }

        [Fact]
        public void OutlinesNestPointToPagesAndCountOpenItems()
        {
            var document = new PdfDocument();
            var first = document.Pages.Add();
            var second = document.Pages.Add();
            var chapter = document.Outlines.AddLast("Chapter");
            chapter.SetDestination(first, PdfDestinationViewType.FitPage);
            var section = chapter.Outlines.AddLast("Section");
            section.SetDestination(second, PdfDestinationViewType.FitPageHorizontal, 300);
            var closed = document.Outlines.AddLast("Closed");
            closed.Outlines.AddLast("Hidden 1");
            closed.Outlines.AddLast("Hidden 2");
            closed.Closed = true;
            document.Outlines.AddFirst("Removed");
            document.Outlines.RemoveFirst();

            var pdf = Save(document);

            Assert.Equal(new[] { "Chapter", "Closed" }, document.Outlines.Select(outline => outline.Title));
            Assert.Same(chapter, section.Parent);
            Assert.Same(second, section.Destination.Page);
            Assert.Equal(300, section.Destination.Top);
            // A view takes a fixed number of parameters, none of them null.
            Assert.Throws<System.ArgumentException>(() => section.SetDestination(second, PdfDestinationViewType.FitRectangle, 1, 2));
            Assert.Throws<System.ArgumentNullException>(() => section.SetDestination(second, PdfDestinationViewType.LeftTopZoom, 0, null, 1));
            Assert.Equal(PdfDestinationViewType.FitPageHorizontal, section.Destination.ViewType);
            var root = Obj(pdf, Regex.Match(pdf, @"/Outlines (\d+ 0 R)").Groups[1].Value);
            // Visible items: Chapter, Section and Closed; a closed item stores minus its kids.
            Assert.Contains("/Count 3", root);
            Assert.Contains("/Count 1", ObjWith(pdf, "/Title(Chapter)"));
            Assert.Matches(@"/Dest\[\d+ 0 R/Fit\]", ObjWith(pdf, "/Title(Chapter)"));
            Assert.Matches(@"/Dest\[\d+ 0 R/FitH 300\]", ObjWith(pdf, "/Title(Section)"));
            Assert.Contains("/Count -2", ObjWith(pdf, "/Title(Closed)"));
            Assert.DoesNotContain("(Removed)", pdf);

            // Inserting at Count appends, as Add does.
            var last = document.Outlines.AddFirst("Last");
            document.Outlines.Remove(last);
            document.Outlines.Insert(document.Outlines.Count, last);
            Assert.Equal(new[] { "Chapter", "Closed", "Last" }, document.Outlines.Select(outline => outline.Title));
        }

        [Fact]
        public void NamedDestinationsRebuiltWithoutMergingHoldOnlyTheGivenEntries()
        {
            var document = new PdfDocument();
            document.Pages.Add();
            var destinations = (NameTreeStore<PdfDestination>)document.Names.Destinations;
            destinations.Add(PdfString.Create("Old"), PdfDestination.CreateDefault());

            // Passing false for the merge flag replaces the whole tree, so "Old" is gone and only
            // "New" is left.
            destinations.RebuildNames(new[] { new System.Collections.Generic.KeyValuePair<PdfString, PdfDestination>(PdfString.Create("New"), PdfDestination.CreateDefault()) }, false);

            Assert.Equal(new[] { "New" }, destinations.Select(entry => entry.Key.ToString(SautinSoft.Pdf.Text.PdfEncoding.Byte)));
        }

        [Fact]
        public void CheckBoxIsCheckedByItsExportValue()
        {
            var document = new PdfDocument();
            var checkBox = document.Form.Fields.AddCheckBox(document.Pages.Add(), 100, 560, 15, 15);
            checkBox.ExportValue = "Agree";

            // Setting Value to the export value checks the box. The saved /V is still /Yes, not
            // /Agree.
            checkBox.Value = "Agree";

            Assert.True(checkBox.Checked);
            Assert.Contains("/V/Yes", ObjWith(Save(document), "/T(CheckBox1)"));
        }

        [Fact]
        public void CombOfCharactersOfAFieldUnderAParentIsReadAndDrawnInCells()
        {
            var document = new PdfDocument();
            var text = document.Form.Fields.AddText(document.Pages.Add(), 100, 600, 100, 20);
            text.Name = "Group.Code";
            text.CombOfCharacters = 5;
            text.Value = "ABC";

            Save(document);

            Assert.Equal(5, text.CombOfCharacters);
            // Comb layout draws each character on its own.
            Assert.Contains("(A)", Encoding.Latin1.GetString(ReadDecoded(text.Appearance.Get())));
        }
    }
}
