using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Forms;
using Xunit;

namespace SautinSoft.Pdf.Tests
{
    public class FormsTests
    {
        private static string Save(PdfDocument document)
        {
            var stream = new MemoryStream();
            document.Save(stream);
            return Encoding.Latin1.GetString(stream.ToArray());
        }

        // The text of indirect object n in a saved file.
        private static string Obj(string pdf, string reference)
        {
            return Regex.Match(pdf, "(?<![0-9])" + reference.Replace(" R", "") + @" obj\s*(.*?)endobj", RegexOptions.Singleline).Groups[1].Value;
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

            var pdf = Save(document);

            Assert.Equal("Hello", ((PdfTextField)fields["Name"]).Value);
            Assert.Equal(new[] { "A", "C" }, (string[])listBox.Value);
            Assert.Matches(@"/AcroForm<<.*/Fields\[\d+ 0 R \d+ 0 R \d+ 0 R \d+ 0 R\]", pdf);
            Assert.Matches(@"/V\(Hello\)/T\(Name\)/Subtype/Widget/AP<</N \d+ 0 R>>/FT/Tx", pdf);
            Assert.Contains("/V/Yes/AS/Yes/T(CheckBox1)", pdf);
            Assert.Contains("/I[1]/V(Two)/T(Dropdown1)", pdf);
            Assert.Contains("/Opt[[(One)(One)][(Two)(Two)]]", pdf);
            Assert.Contains("/I[0 2]/V[(A)(C)]", pdf);
            // The text field's normal appearance shows its value.
            Assert.Contains("(Hello)", Encoding.Latin1.GetString(ReadDecoded(text.Appearance.Get())));
        }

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
        public void RadioButtonsWithOneNameFormAGroupWithDistinctOnStates()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var fields = document.Form.Fields;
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
            var onStates = new[] { first, second }.Select(radio => radio.Appearance.Get(PdfAppearanceTrigger.Normal).Single(state => state.Key != PdfAppearanceState.Off).Key).ToArray();
            Assert.NotEqual(onStates[0], onStates[1]);
            var parent = Regex.Match(pdf, @"<</Kids\[\d+ 0 R \d+ 0 R\]/Ff 49152/V/([^/]+)/T\(Group\)/FT/Btn/Opt\[\(A\)\(B\)\]>>");
            Assert.True(parent.Success, pdf);
            // Every stream is saved with a /Length, also the empty Off appearances.
            Assert.Equal(Regex.Matches(pdf, ">>stream").Count, Regex.Matches(pdf, @"/Length \d+[^>]*>>stream").Count);
        }

        [Fact]
        public void PushButtonKeepsItsLabelAndFieldActions()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var text = document.Form.Fields.AddText(page, 10, 10, 100, 20);
            var button = document.Form.Fields.AddButton(page, 10, 100, 60, 20);
            button.Appearance.SetLabel(PdfAppearanceTrigger.Normal, "Go");
            var reset = button.Actions.AddResetForm();
            reset.SelectedFields.Add(text);
            var submit = button.Actions.MouseDown.AddSubmitForm("https://example.com/submit");
            submit.ExportFormat = PdfFormDataFormat.XFDF;

            var pdf = Save(document);

            Assert.Equal("Go", button.Appearance.GetLabel(PdfAppearanceTrigger.Normal));
            Assert.Contains("/MK<</CA(Go)", pdf);
            Assert.Contains("/S/ResetForm/Fields[(TextBox1)]", pdf);
            // MouseDown goes in the additional-actions dictionary under D; XFDF sets flag 32.
            var additional = Regex.Match(pdf, @"/AA (\d+ 0 R)").Groups[1].Value;
            var down = Regex.Match(Obj(pdf, additional), @"/D (\d+ 0 R)").Groups[1].Value;
            Assert.Equal("<</Flags 32/F(https://example.com/submit)/S/SubmitForm>>", Obj(pdf, down).Trim());
        }

        [Fact]
        public void FieldDataIsExportedAsFdfXfdfAndJson()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var text = document.Form.Fields.AddText(page, 10, 10, 100, 20);
            text.Name = "Name";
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
            Assert.Throws<System.ArgumentException>(() => document.Form.ExportData(new MemoryStream(), PdfFormDataFormat.HTML));
        }

        [Fact]
        public void RemovingFieldsTakesTheirWidgetsOffThePage()
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            var first = document.Form.Fields.AddText(page, 10, 10, 100, 20);
            var second = document.Form.Fields.AddText(page, 10, 40, 100, 20);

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

            Assert.Equal(new PdfAnnotation[] { web, goTo, direct }, first.Annotations.Take(3));
            Assert.Same(second, ((PdfGoToPageViewAction)goTo.Actions[0]).Destination.Page);
            Assert.Contains("<</S/URI/URI(https://example.com/)>>", pdf);
            var target = Regex.Match(pdf, @"<</D\[(\d+ 0 R)/Fit\]/S/GoTo>>").Groups[1].Value;
            Assert.Contains("/Type/Page", Obj(pdf, target));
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

            link.Actions.Remove(middle);
            link.Actions.RemoveAt(2);
            var pdf = Save(document);

            Assert.Equal(new[] { "https://a/", "https://c/" }, link.Actions.Cast<PdfOpenWebLinkAction>().Select(action => action.Url));
            var next = Regex.Match(pdf, @"<</Next (\d+ 0 R)/S/URI/URI\(https://a/\)>>").Groups[1].Value;
            Assert.Equal("<</S/URI/URI(https://c/)>>", Obj(pdf, next).Trim());
            Assert.DoesNotContain("https://b/", pdf);
            // An action that carries its own Next cannot join another chain.
            var other = document.Pages[0].Annotations.AddLink(10, 100, 50, 50);
            Assert.Throws<System.ArgumentException>(() => other.Actions.Add(link.Actions[0]));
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
            var root = Obj(pdf, Regex.Match(pdf, @"/Outlines (\d+ 0 R)").Groups[1].Value);
            // Visible items: Chapter, Section and Closed; a closed item stores minus its kids.
            Assert.Contains("/Count 3", root);
            Assert.Matches(@"/Count 1/Title\(Chapter\)/Dest\[\d+ 0 R/Fit\]", pdf);
            Assert.Matches(@"/Title\(Section\)/Dest\[\d+ 0 R/FitH 300\]", pdf);
            Assert.Contains("/Count -2/Title(Closed)", pdf);
            Assert.DoesNotContain("(Removed)", pdf);
        }
    }
}
