using System;
using System.IO;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;

// Writes a one-page PDF with a line of text to the given path, and the same page as PNG beside it.
internal static class Program
{
    private static int Main(string[] args)
    {
        string pdfPath = Path.GetFullPath(args.Length > 0 ? args[0] : "hello.pdf");
        string pngPath = Path.ChangeExtension(pdfPath, ".png");

        using (var document = new PdfDocument())
        {
            PdfPage page = document.Pages.Add();
            using (var text = new PdfFormattedText())
            {
                text.FontSize = 24;
                text.Append("Hello from SautinSoft.Pdf!");
                page.Content.DrawText(text, new PdfPoint(100, 700));
            }

            // The page is drawn to PNG first: saving as PDF writes the content stream, and the page
            // is read back from it afterwards.
            document.Save(pngPath);
            document.Save(pdfPath);
        }

        Console.WriteLine("Wrote {0} ({1} bytes)", pdfPath, new FileInfo(pdfPath).Length);
        Console.WriteLine("Wrote {0} ({1} bytes)", pngPath, new FileInfo(pngPath).Length);
        return 0;
    }
}
