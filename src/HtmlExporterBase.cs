/*
 * Base class for exporters that write markup pages. Subclasses supply style keys and style
 * declarations, while this class formats lengths and colors, escapes characters, deduplicates
 * styles and images, works out output, image and resource paths from the save options, and writes
 * the page. Text accumulates in two TextBuffers: RegisterStyle appends style rules to body,
 * WriteBase64Image appends encoded images to head, and WriteHtmlHeader either embeds body or has
 * WriteOutputFile save it to a separate file. ResolveFilePaths must run before WriteOutputFile,
 * and ResolveImageDirectory must run before SaveImage, because those methods read the paths these
 * set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SautinSoft.Document;
using SautinSoft.Document.Drawing;

internal abstract class HtmlExporterBase
{
    /// <summary>
    /// Converts from the base unit when hdo selects unit 1, 5, 3 or 4, then truncates toward zero
    /// to a multiple of 0.05; e.g. 12.37 gives (int)247.4 = 247, then 12.35. Unit 0 and any
    /// unlisted unit skip the conversion and use the unit 0 suffix.
    /// </summary>
    protected string FormatMeasure(double value)
    {
        if (this.saveOptions.hdo() == (LengthUnit)0)
        {
            return ((int)(value * 20) / 20.0d).ToString(this.ShortNumberFormat) + StringLookup.Z(-1718197853);
        }
        else if (this.saveOptions.hdo() == (LengthUnit)1)
        {
            value = UnitConverter.u(value, (LengthUnit)1);
            return ((int)(value * 20) / 20.0d).ToString(this.ShortNumberFormat) + StringLookup.Z(-1718197819);
        }
        else if (this.saveOptions.hdo() == (LengthUnit)5)
        {
            value = UnitConverter.u(value, (LengthUnit)5);
            return ((int)(value * 20) / 20.0d).ToString(this.ShortNumberFormat) + StringLookup.Z(-1718197840);
        }
        else if (this.saveOptions.hdo() == (LengthUnit)3)
        {
            value = UnitConverter.u(value, (LengthUnit)3);
            return ((int)(value * 20) / 20.0d).ToString(this.ShortNumberFormat) + StringLookup.Z(-1718197961);
        }
        else if (this.saveOptions.hdo() == (LengthUnit)4)
        {
            value = UnitConverter.u(value, (LengthUnit)4);
            return ((int)(value * 20) / 20.0d).ToString(this.ShortNumberFormat) + StringLookup.Z(-1718197976);
        }
        else
        {
            return ((int)(value * 20) / 20.0d).ToString(this.ShortNumberFormat) + StringLookup.Z(-1718197853);
        }
    }

    protected string FormatNumber(double value, NumberFormatInfo format)
    {
        // Applies the caller's format without FormatMeasure's rounding and always appends the unit
        // 0 suffix.
        return value.ToString(format) + StringLookup.Z(-1718197853);
    }

    protected HtmlExporterBase()
    {
        // Both formats get the same separator from StringLookup.Z and are passed explicitly when
        // formatting, so the output does not depend on the thread culture.
        this.ShortNumberFormat = new NumberFormatInfo();
        this.ShortNumberFormat.NumberDecimalDigits = 2;
        this.ShortNumberFormat.NumberDecimalSeparator = StringLookup.Z(-1718205757);
        this.PreciseNumberFormat = new NumberFormatInfo();
        this.PreciseNumberFormat.NumberDecimalDigits = 9;
        this.PreciseNumberFormat.NumberDecimalSeparator = StringLookup.Z(-1718205757);
        this.exportState = new ExportState();
        this.styleNames = new Dictionary<int, string>();
        this.savedImages = new Dictionary<string, byte[]>();
        this.body = new TextBuffer();
        this.head = new TextBuffer();
        this.imageCounter = 0;
    }

    /// <summary>
    /// Formats that get equal keys share one style name, because RegisterStyle reuses the name of
    /// any key it has already seen.
    /// </summary>
    protected abstract int ComputeStyleKey(ParagraphFormat format, TextLayoutMetrics metrics);
    /// <summary>
    /// Writes the declarations of one style into the buffer; RegisterStyle calls it once per new
    /// key, between its opening and closing strings.
    /// </summary>
    protected abstract void WriteStyleDefinition(TextBuffer buffer, ParagraphFormat format, TextLayoutMetrics metrics);
    /// <summary>
    /// Only four formats are mapped. Any other format gets no extension in SaveImage and falls back
    /// to the Png entry's string in WriteBase64Image.
    /// </summary>
    private static Dictionary<PictureFormat, string> imageExtensions = new Dictionary<PictureFormat, string>(6)
    {
        {
            PictureFormat.Jpeg,
            StringLookup.Z(-1718271932)
        }, {
            PictureFormat.Gif,
            StringLookup.Z(-1718271919)
        }, {
            PictureFormat.Png,
            StringLookup.Z(-1718271905)
        }, {
            PictureFormat.Tiff,
            StringLookup.Z(-1718271789)
        }
    };

    protected string FormatColor(ColorValue color)
    {
        // Joins a prefix with u, C and y, each formatted with one format string from
        // StringLookup.Z; Z is appended only when it differs from 255.
        return StringLookup.Z(-1718205706) + color.u().ToString(StringLookup.Z(-1718271784)) + color.C().ToString(StringLookup.Z(-1718271784)) + color.y().ToString(StringLookup.Z(-1718271784)) + (color.Z() != 255 ? color.Z().ToString(StringLookup.Z(-1718271784)) : string.Empty);
    }

    protected string FormatColor(ColorValue color, ColorFormat format)
    {
        if (format == (ColorFormat)0)
        {
            return this.FormatColor(color);
        }
        else
        {
            // u, C and y are inserted unchanged, and Z is scaled to 0–1 (e.g. 51 becomes 0.2).
            // Commas in the result are replaced with dots, so a culture that uses a decimal comma
            // still yields a dot.
            return string.Format(StringLookup.Z(-1718271769), color.u(), color.C(), color.y(), (color.Z() / 255f).ToString(StringLookup.Z(-1718271869)).Replace(',', '.'));
        }
    }

    /// <summary>
    /// Precedence: D from the save options whenever it is non-null, even if empty; then the
    /// document's Title if it is not whitespace; then a fixed string from StringLookup.Z.
    /// </summary>
    protected string GetDocumentTitle()
    {
        if (this.saveOptions.D() != null)
        {
            return this.saveOptions.D();
        }

        if (!string.IsNullOrWhiteSpace(this.document.hqq().Z()[BuiltInDocumentProperty.Title]))
        {
            return this.document.hqq().Z()[BuiltInDocumentProperty.Title];
        }

        return StringLookup.Z(-1718271864);
    }
    /// <summary>
    /// Numbers new image files; SaveImage increments it only when it writes a new image, so
    /// duplicate images leave no gaps.
    /// </summary>
    private int imageCounter;

    /// <summary>
    /// A tab becomes three non-breaking spaces. For any other char whose code is a key in gj.Z, the
    /// key's value is written between '&amp;' and ';'. Printable ASCII is otherwise written raw.
    /// Other chars, including controls below space, are written raw when hdx is false, or as
    /// decimal references when hdx is true, e.g. 'é' (233) becomes &amp;#233;.
    /// </summary>
    protected void WriteCharacter(TextBuffer writer, char value)
    {
        if (value == '\t')
        {
            writer.Z('\u00A0');
            writer.Z('\u00A0');
            writer.Z('\u00A0');
        }
        else if ((value >= ' ') && (value < 128))
        {
            string entity;
            if (gj.Z.TryGetValue((int)value, out entity))
            {
                writer.Z('&');
                writer.Z(entity);
                writer.Z(';');
            }
            else
            {
                writer.Z(value);
            }
        }
        else if (this.saveOptions.hdx())
        {
            string entity;
            if (gj.Z.TryGetValue((int)value, out entity))
            {
                writer.Z('&');
                writer.Z(entity);
                writer.Z(';');
            }
            else
            {
                int code = (int)value;
                writer.Z('&');
                writer.Z('#');
                writer.Z(code.ToString());
                writer.Z(';');
            }
        }
        else
        {
            string entity;
            if (gj.Z.TryGetValue((int)value, out entity))
            {
                writer.Z('&');
                writer.Z(entity);
                writer.Z(';');
            }
            else
            {
                writer.Z(value);
            }
        }
    }

    /// <summary>
    /// Writes the array as given, with none of WriteCharacter's escaping.
    /// </summary>
    protected void WriteCharacters(TextBuffer writer, char[] chars)
    {
        writer.Z(chars);
    }

    /// <summary>
    /// Printable ASCII passes through. Every other char becomes a backslash, its code formatted
    /// with a format string from StringLookup.Z, and one trailing space.
    /// </summary>
    protected void WriteUnicodeEscaped(TextBuffer writer, string text)
    {
        foreach (var c in text.ToCharArray())
        {
            if ((c >= ' ') && (c < 128))
            {
                writer.Z(c);
            }
            else
            {
                var num = (int)c;
                writer.Z('\\');
                writer.Z(num.ToString(StringLookup.Z(-1718271840)));
                writer.Z(' ');
            }
        }
    }

    /// <summary>
    /// Returns the stored name for a repeated key. Otherwise it builds a name from a prefix and the
    /// 1-based count, so the third distinct key gets prefix+"3", records it, and appends the full
    /// rule to body.
    /// </summary>
    protected string RegisterStyle(ParagraphFormat format, TextLayoutMetrics metrics)
    {
        var num = this.ComputeStyleKey(format, metrics);
        string s;
        if (this.styleNames.TryGetValue(num, out s))
        {
            return s;
        }

        s = StringLookup.Z(-1718198779) + (this.styleNames.Count + 1);
        this.styleNames.Add(num, s);

        // The rule goes into body, not head; WriteHtmlHeader later decides whether body is
        // embedded or saved as a separate file.
        this.body.Z(StringLookup.Z(-1718205757) + s);
        this.body.Z(StringLookup.Z(-1718336459));
        this.WriteStyleDefinition(this.body, format, metrics);
        this.body.Z(StringLookup.Z(-1718267353));
        return s;
    }

    /// <summary>
    /// Sets filePath, where WriteOutputFile writes, and relativeFilePath, the text WriteHtmlHeader
    /// writes into the page, from option u and the main output path Z of FileSaveOptions.
    /// </summary>
    protected void ResolveFilePaths()
    {
        if (string.IsNullOrWhiteSpace(this.saveOptions.u()))
        {
            // With no main path there is no directory to place the file beside, so one random name
            // serves as both paths.
            if (string.IsNullOrWhiteSpace(((FileSaveOptions)this.saveOptions).Z()))
            {
                this.filePath = this.relativeFilePath = Path.GetRandomFileName() + StringLookup.Z(-1718208227);
                return;
            }

            var text = Path.GetDirectoryName(((FileSaveOptions)this.saveOptions).Z());
            if (string.IsNullOrWhiteSpace(text))
            {
                text = Directory.GetCurrentDirectory();
            }

            // Null and whitespace u differ here. Null places the file in a subfolder named after
            // the main file plus a suffix, e.g. main C:\out\doc.x gives C:\out\doc+suffix\doc with
            // the new extension. Whitespace puts it beside the main file with only the extension
            // changed.
            if (this.saveOptions.u() == null)
            {
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(((FileSaveOptions)this.saveOptions).Z());
                var s = fileNameWithoutExtension + StringLookup.Z(-1718271832);
                this.filePath = Path.Combine(text, s, Path.ChangeExtension(fileNameWithoutExtension, StringLookup.Z(-1718271813)));
                this.relativeFilePath = Path.Combine(s, Path.GetFileName(this.filePath));
                return;
            }

            this.filePath = Path.ChangeExtension(((FileSaveOptions)this.saveOptions).Z(), StringLookup.Z(-1718271813));
            this.relativeFilePath = Path.GetFileName(this.filePath);
            return;
        }

        // A u ending in a separator has no file name, so it is treated as a folder, and the name
        // comes from the main file or is random.
        this.filePath = Path.GetFileName(this.saveOptions.u());
        if (string.IsNullOrWhiteSpace(this.filePath))
        {
            if (string.IsNullOrWhiteSpace(((FileSaveOptions)this.saveOptions).Z()))
            {
                this.filePath = Path.GetRandomFileName();
            }
            else
            {
                this.filePath = Path.GetFileNameWithoutExtension(((FileSaveOptions)this.saveOptions).Z());
            }

            this.filePath = Path.Combine(this.saveOptions.u(), Path.ChangeExtension(this.filePath, StringLookup.Z(-1718271813)));
        }
        else
        {
            this.filePath = this.saveOptions.u();
        }

        // A rooted path is used for both write and reference. A relative one is kept verbatim for
        // the reference and combined with the main file's directory for writing.
        if (Path.IsPathRooted(this.filePath))
        {
            this.relativeFilePath = this.filePath;
            return;
        }

        string directoryName;
        if (string.IsNullOrWhiteSpace(((FileSaveOptions)this.saveOptions).Z()))
        {
            // Combining with an empty directory leaves the relative path unchanged, so File.Create
            // resolves it against the process's current directory.
            directoryName = string.Empty;
        }
        else
        {
            directoryName = Path.GetDirectoryName(((FileSaveOptions)this.saveOptions).Z());
            if (string.IsNullOrWhiteSpace(directoryName))
            {
                directoryName = Directory.GetCurrentDirectory();
            }
        }

        this.relativeFilePath = this.filePath;
        this.filePath = Path.Combine(directoryName, this.relativeFilePath);
    }

    /// <summary>
    /// Sets imageDirectory, where SaveImage writes, and imageUrlPrefix, which SaveImage puts before
    /// each file name. Both come from option C and the main output path, with y able to override
    /// the prefix.
    /// </summary>
    protected void ResolveImageDirectory()
    {
        string text2;
        if (string.IsNullOrWhiteSpace(this.saveOptions.C()))
        {
            if (string.IsNullOrWhiteSpace(((FileSaveOptions)this.saveOptions).Z()))
            {
                // With no option and no main path, images are written relative to the current
                // directory, and the URLs are bare file names.
                this.imageDirectory = text2 = string.Empty;
            }
            else
            {
                var text = Path.GetDirectoryName(((FileSaveOptions)this.saveOptions).Z());
                if (string.IsNullOrWhiteSpace(text))
                {
                    text = Directory.GetCurrentDirectory();
                }

                // A null C gives a subfolder beside the main file whose name is also the URL
                // prefix. A whitespace C stores images beside the main file with an empty prefix.
                if (this.saveOptions.C() == null)
                {
                    var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(((FileSaveOptions)this.saveOptions).Z());
                    text2 = fileNameWithoutExtension + StringLookup.Z(-1718271832);
                    this.imageDirectory = Path.Combine(text, text2);
                }
                else
                {
                    text2 = string.Empty;
                    this.imageDirectory = text;
                }
            }
        }
        else if (Path.IsPathRooted(this.saveOptions.C()))
        {
            // A rooted C serves both as the folder and as the URL prefix.
            this.imageDirectory = (text2 = this.saveOptions.C());
        }
        else
        {
            string text3 = null;
            if (!string.IsNullOrWhiteSpace(((FileSaveOptions)this.saveOptions).Z()))
            {
                text3 = Path.GetDirectoryName(((FileSaveOptions)this.saveOptions).Z());
            }

            if (string.IsNullOrWhiteSpace(text3))
            {
                text3 = Directory.GetCurrentDirectory();
            }

            text2 = this.saveOptions.C();
            this.imageDirectory = Path.Combine(text3, text2);
        }

        // Option y overrides the derived prefix: null keeps it, whitespace clears it, and any
        // other value replaces it verbatim.
        if (this.saveOptions.y() == null)
        {
            this.imageUrlPrefix = text2;
            return;
        }

        if (string.IsNullOrWhiteSpace(this.saveOptions.y()))
        {
            this.imageUrlPrefix = string.Empty;
            return;
        }

        this.imageUrlPrefix = this.saveOptions.y();
    }

    /// <summary>
    /// Applies the same rules as ResolveImageDirectory, using U for the folder and b for the URL
    /// prefix, and sets resourceDirectory and resourceUrlPrefix.
    /// </summary>
    protected void ResolveResourceDirectory()
    {
        string text2;
        if (string.IsNullOrWhiteSpace(this.saveOptions.U()))
        {
            if (string.IsNullOrWhiteSpace(((FileSaveOptions)this.saveOptions).Z()))
            {
                this.resourceDirectory = (text2 = string.Empty);
            }
            else
            {
                var text = Path.GetDirectoryName(((FileSaveOptions)this.saveOptions).Z());
                if (string.IsNullOrWhiteSpace(text))
                {
                    text = Directory.GetCurrentDirectory();
                }

                if (this.saveOptions.U() == null)
                {
                    var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(((FileSaveOptions)this.saveOptions).Z());
                    text2 = fileNameWithoutExtension + StringLookup.Z(-1718271832);
                    this.resourceDirectory = Path.Combine(text, text2);
                }
                else
                {
                    text2 = string.Empty;
                    this.resourceDirectory = text;
                }
            }
        }
        else if (Path.IsPathRooted(this.saveOptions.U()))
        {
            this.resourceDirectory = (text2 = this.saveOptions.U());
        }
        else
        {
            string text3 = null;
            if (!string.IsNullOrWhiteSpace(((FileSaveOptions)this.saveOptions).Z()))
            {
                text3 = Path.GetDirectoryName(((FileSaveOptions)this.saveOptions).Z());
            }

            if (string.IsNullOrWhiteSpace(text3))
            {
                text3 = Directory.GetCurrentDirectory();
            }

            text2 = this.saveOptions.U();
            this.resourceDirectory = Path.Combine(text3, text2);
        }

        if (this.saveOptions.b() == null)
        {
            this.resourceUrlPrefix = text2;
            return;
        }

        if (string.IsNullOrWhiteSpace(this.saveOptions.b()))
        {
            this.resourceUrlPrefix = string.Empty;
            return;
        }

        this.resourceUrlPrefix = this.saveOptions.b();
    }

    /// <summary>
    /// Writes the first body.Z() chars of body.ica(), encoded with hdm, to the stream from hdr when
    /// there is one, otherwise to filePath.
    /// </summary>
    protected void WriteOutputFile()
    {
        if (this.saveOptions.hdr() != null)
        {
            var streamWriter = new StreamWriter(this.saveOptions.hdr(), this.saveOptions.hdm());
            try
            {
                streamWriter.Write(this.body.ica(), 0, this.body.Z());
            }
            finally
            {
                streamWriter.Flush();
                // The stream from hdr is flushed, and it is disposed unless hds is true. The
                // StreamWriter is not disposed in this branch, because disposing it would also
                // close that stream.
                if (!this.saveOptions.hds())
                {
                    this.saveOptions.hdr().Dispose();
                }
            }

            return;
        }

        else
        {
            // The folder is created first because File.Create throws when the directory is
            // missing.
            var directoryName = Path.GetDirectoryName(this.filePath);
            if (!string.IsNullOrWhiteSpace(directoryName) && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            using (var fileStream = File.Create(this.filePath))
            {
                var streamWriter2 = new StreamWriter(fileStream, this.saveOptions.hdm());
                try
                {
                    streamWriter2.Write(this.body.ica(), 0, this.body.Z());
                    // The finally still runs after this return, so disposing the writer flushes it
                    // before the using block closes the file.
                    return;
                }
                finally
                {
                    streamWriter2.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Returns a URL for the image, reusing an earlier URL when the bytes match a saved image
    /// exactly. Otherwise it names a new file, lets hdt rename or replace it, writes it to
    /// imageDirectory and records it under its URL.
    /// </summary>
    protected string SaveImage(Stream stream, DrawableBase drawable, PictureFormat format)
    {
        var matcher = new StreamContentMatcher();
        matcher.Content = stream;
        var content = matcher.Content;
        // A candidate must match in length, and then every byte is compared after the stream is
        // rewound. When nothing matches, FirstOrDefault yields a default pair with a null Key,
        // which the check below treats as a miss.
        var text = System.Linq.Enumerable.FirstOrDefault<KeyValuePair<string, byte[]>>(this.savedImages, value => {
            if (value.Value.Length != content.Length)
            {
                return false;
            }

            content.Position = 0L;
            for (var i = 0; i < value.Value.Length; i++)
            {
                if (content.ReadByte() != value.Value[i])
                {
                    return false;
                }
            }

            return true;
        }).Key;
        if (!string.IsNullOrEmpty(text))
        {
            return text;
        }

        this.imageCounter++;
        // E.g. the third new image is prefix+"3", plus a dot and the extension when the format is
        // mapped.
        var text2 = StringLookup.Z(-1718190456) + this.imageCounter;
        string b;
        if (imageExtensions.TryGetValue(format, out b))
        {
            text2 = text2 + StringLookup.Z(-1718205757) + b;
        }

        // The ImageExporter receives the proposed name, the stream and the format before
        // hdt().DZFgZ is called; the name used from then on is read back from iyd().
        if (this.saveOptions.hdt() != null)
        {
            var imageExporter = new ImageExporter(this.document, drawable);
            imageExporter.Z(text2);
            imageExporter.Z(matcher.Content);
            imageExporter.Z(format);
            this.saveOptions.hdt().DZFgZ(imageExporter);
            text2 = imageExporter.iyd();
            // The stream from iyb() replaces the image bytes only when the original stream is
            // non-empty, and the cast requires it to be a MemoryStream. It is flushed, and it is
            // disposed unless iye() is true.
            if (imageExporter.iyb() != null)
            {
                try
                {
                    if (matcher.Content.Length > 0L)
                    {
                        imageExporter.Z((int)matcher.Content.Length);
                        matcher.Content.Dispose();
                        var array = ((imageExporter.iyb() as MemoryStream)).ToArray();
                        matcher.Content = new MemoryStream(array);
                    }
                }
                finally
                {
                    imageExporter.iyb().Flush();
                    if (!imageExporter.iye())
                    {
                        imageExporter.iyb().Dispose();
                    }
                }
            }
        }

        if (!string.IsNullOrWhiteSpace(this.imageDirectory) && !Directory.Exists(this.imageDirectory))
        {
            Directory.CreateDirectory(this.imageDirectory);
        }

        // ToArray copies the whole MemoryStream regardless of the position left by the comparison,
        // and the cast requires Content to be a MemoryStream.
        var array2 = ((matcher.Content as MemoryStream)).ToArray();
        File.WriteAllBytes(Path.Combine(this.imageDirectory, text2), array2);
        // Backslashes become forward slashes so URLs are uniform. The URL is also the dedup key,
        // so a later identical image returns it.
        var text3 = Path.Combine(this.imageUrlPrefix, text2).Replace('\\', '/');
        this.savedImages.Add(text3, array2);
        return text3;
    }

    /// <summary>
    /// Appends to head an opening string, the extension (the Png entry by default), a separator
    /// string, and the stream as base64 with line breaks every 76 chars. An empty stream adds no
    /// data.
    /// </summary>
    protected void WriteBase64Image(Stream stream, PictureFormat format)
    {
        this.head.Z(StringLookup.Z(-1718271580));
        var text = StringLookup.Z(-1718271905);
        if (!imageExtensions.TryGetValue(format, out text))
        {
            text = StringLookup.Z(-1718271905);
        }

        if (this.saveOptions.hdt() != null)
        {
            var imageExporter = new ImageExporter(this.document, null);
            imageExporter.Z(StringLookup.Z(-1718255807) + text);
            imageExporter.Z(stream);
            imageExporter.Z(format);
            this.saveOptions.hdt().DZFgZ(imageExporter);
            // With hdt set, the extension comes from the returned name with its leading dot
            // removed, e.g. "pic.jpeg" gives "jpeg". An empty stream is never replaced.
            text = Path.GetExtension(imageExporter.iyd()).TrimStart(new char[]
            {
                '.'
            });
            if (imageExporter.iyb() != null)
            {
                try
                {
                    if (stream.Length > 0L)
                    {
                        stream.Dispose();
                        var array = ((imageExporter.iyb() as MemoryStream)).ToArray();
                        stream = new MemoryStream(array);
                    }
                }
                finally
                {
                    imageExporter.iyb().Flush();
                    if (!imageExporter.iye())
                    {
                        imageExporter.iyb().Dispose();
                    }
                }
            }
        }

        this.head.Z(text);
        this.head.Z(StringLookup.Z(-1718255795));
        if (stream.Length > 0L)
        {
            // Seeks to 0 so the whole stream is encoded whatever its current position.
            stream.Seek(0L, SeekOrigin.Begin);
            var array2 = new byte[stream.Length];
            stream.Read(array2, 0, array2.Length);
            this.head.Z(System.Convert.ToBase64String(array2, 0, array2.Length, Base64FormattingOptions.InsertLineBreaks));
        }
    }

    /// <summary>
    /// Chooses one of four declarations by hdn; any value other than 1, 2 or 3 uses the default.
    /// </summary>
    protected void WriteDocType(StreamWriter writer)
    {
        switch (this.saveOptions.hdn())
        {
            case (DocTypeKind)3:
                writer.Write(StringLookup.Z(-1718255778));
                return;
            case (DocTypeKind)2:
                writer.Write(StringLookup.Z(-1718255848));
                return;
            case (DocTypeKind)1:
                writer.Write(StringLookup.Z(-1718255646));
                return;
            default:
                writer.Write(StringLookup.Z(-1718255628));
                return;
        }
    }

    /// <summary>
    /// Writes the page start in this order: an opening string, a string chosen from the encoding's
    /// BodyName, a line built from DocumentDefaults.Z's formats, the title, and then body, either
    /// embedded between two strings or saved to a file and referenced.
    /// </summary>
    protected void WriteHtmlHeader(StreamWriter writer, string title)
    {
        writer.Write(StringLookup.Z(-1718256012));
        var text = StringLookup.Z(-1718131384);
        var bodyName = this.saveOptions.hdm().BodyName;
        // Two BodyName values map to the same output string, and any unmatched name keeps the
        // initial default.
        if (bodyName == StringLookup.Z(-1718131060))
        {
            text = StringLookup.Z(-1718256077);
        }
        else if (bodyName == StringLookup.Z(-1718131711))
        {
            text = StringLookup.Z(-1718130761);
        }
        else if (bodyName == StringLookup.Z(-1718256117) || bodyName == StringLookup.Z(-1718131342))
        {
            text = StringLookup.Z(-1718131342);
        }
        else if (bodyName == StringLookup.Z(-1718256108))
        {
            text = StringLookup.Z(-1718256108);
        }
        else if (bodyName == StringLookup.Z(-1718256089))
        {
            text = StringLookup.Z(-1718256089);
        }

        writer.Write(StringLookup.Z(-1718256065) + text + StringLookup.Z(-1718255997));

        writer.Write(StringLookup.Z(-1718255986));
        string format;
        string format2;
        string text2;
        DocumentDefaults.Z(out format, out format2, out text2);
        // With an empty argument list, string.Format only turns doubled braces into single ones,
        // and it throws FormatException on any placeholder in the joined formats.
        writer.Write(StringLookup.Z(-1718256303) + string.Format(format + StringLookup.Z(-1718199544) + format2, Array.Empty<object>()) + StringLookup.Z(-1718268519));


        writer.Write(StringLookup.Z(-1718256263) + title + StringLookup.Z(-1718256376));
        // An empty body writes nothing here, so no separate file is created.
        if (this.body.Z() > 0)
        {
            // When hdp is 3, body is written to filePath, so ResolveFilePaths must already have
            // run.
            if (this.saveOptions.hdp() == (ImageStorageMode)3)
            {
                this.WriteOutputFile();
                writer.Write(StringLookup.Z(-1718256359) + this.relativeFilePath + StringLookup.Z(-1718256333));
            }
            else
            {
                writer.Write(StringLookup.Z(-1718256149));
                writer.Write(this.body.ica(), 0, this.body.Z());
                writer.Write(StringLookup.Z(-1718256135));
            }
        }

        writer.Write(StringLookup.Z(-1718256246));
    }

    protected DocumentModel document;
    protected SaveOptions2 saveOptions;
    protected NumberFormatInfo ShortNumberFormat;
    protected NumberFormatInfo PreciseNumberFormat;
    /// <summary>
    /// Receives style rules from RegisterStyle; WriteHtmlHeader either embeds it or has
    /// WriteOutputFile save it.
    /// </summary>
    protected TextBuffer body;
    /// <summary>
    /// Receives encoded image data from WriteBase64Image.
    /// </summary>
    protected TextBuffer head;
    protected ExportState exportState;
    protected string filePath;
    protected string relativeFilePath;
    protected string imageDirectory;
    protected string imageUrlPrefix;
    protected string resourceDirectory;
    protected string resourceUrlPrefix;
    /// <summary>
    /// Maps ComputeStyleKey results to generated names; its Count drives the numbering in
    /// RegisterStyle.
    /// </summary>
    private readonly Dictionary<int, string> styleNames;
    /// <summary>
    /// Maps each saved image URL to its bytes so SaveImage can find duplicates.
    /// </summary>
    private readonly Dictionary<string, byte[]> savedImages;
    /// <summary>
    /// Holds the current image stream so SaveImage can swap in the hdt replacement.
    /// </summary>
    private sealed class StreamContentMatcher
    {
        public StreamContentMatcher()
        {
        }

        public Stream Content;
    }
}
