/// <summary>
/// Parses an inline image: dictionary entries, a keyword starting the data, the raw bytes, and a
/// closing object. ReadInlineImage collects the entries, expanding keys through KeyAliases and
/// normalizing Filter and ColorSpace values. It then reads either an exact byte count computed from
/// Width, Height, BitsPerComponent and the colour space, or, when that cannot be computed, the
/// bytes up to an end marker. The data goes into a new PdfStream in encoded state, which is tied to
/// the interpreter's document and returned as a PdfImage. ReadObject turns unrecognised keywords
/// into plain names, which is how keywords are told apart from keys.
/// </summary>
internal sealed class InlineImageReader : CalculatorTokenReader
{
    /// <summary>
    /// Maps both full and abbreviated key spellings to the full name, so one lookup expands either
    /// spelling; keys not in the map are stored as read.
    /// </summary>
    private static readonly System.Collections.Generic.IDictionary<SautinSoft.Pdf.Objects.PdfName, SautinSoft.Pdf.Objects.PdfName> KeyAliases;

    private static readonly System.Collections.Generic.IDictionary<SautinSoft.Pdf.Objects.PdfName, SautinSoft.Pdf.Objects.PdfName> ColorSpaceAliases;

    /// <summary>
    /// Applied to Filter values, both to single names and to each element of a filter array.
    /// </summary>
    private static readonly System.Collections.Generic.IDictionary<SautinSoft.Pdf.Objects.PdfName, SautinSoft.Pdf.Objects.PdfName> FilterAliases;

    public InlineImageReader(System.IO.Stream stream) : base(stream)
    {
    }

    public InlineImageReader(byte[] data) : this(new System.IO.MemoryStream(data))
    {
    }

    static InlineImageReader()
    {
        KeyAliases = new System.Collections.Generic.Dictionary<SautinSoft.Pdf.Objects.PdfName, SautinSoft.Pdf.Objects.PdfName>();
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.BitsPerComponent] = SautinSoft.Pdf.Objects.PdfName.BitsPerComponent;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.ColorSpace] = SautinSoft.Pdf.Objects.PdfName.ColorSpace;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.Decode] = SautinSoft.Pdf.Objects.PdfName.Decode;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.DecodeParms] = SautinSoft.Pdf.Objects.PdfName.DecodeParms;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.Filter] = SautinSoft.Pdf.Objects.PdfName.Filter;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.Height] = SautinSoft.Pdf.Objects.PdfName.Height;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.ImageMask] = SautinSoft.Pdf.Objects.PdfName.ImageMask;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.Intent] = SautinSoft.Pdf.Objects.PdfName.Intent;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.Interpolate] = SautinSoft.Pdf.Objects.PdfName.Interpolate;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.Width] = SautinSoft.Pdf.Objects.PdfName.Width;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718226400))] = SautinSoft.Pdf.Objects.PdfName.BitsPerComponent;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.CS] = SautinSoft.Pdf.Objects.PdfName.ColorSpace;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.D] = SautinSoft.Pdf.Objects.PdfName.Decode;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.DP] = SautinSoft.Pdf.Objects.PdfName.DecodeParms;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.F] = SautinSoft.Pdf.Objects.PdfName.Filter;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.H] = SautinSoft.Pdf.Objects.PdfName.Height;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718226386))] = SautinSoft.Pdf.Objects.PdfName.ImageMask;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.I] = SautinSoft.Pdf.Objects.PdfName.Interpolate;
        KeyAliases[SautinSoft.Pdf.Objects.PdfName.W] = SautinSoft.Pdf.Objects.PdfName.Width;
        ColorSpaceAliases = new System.Collections.Generic.Dictionary<SautinSoft.Pdf.Objects.PdfName, SautinSoft.Pdf.Objects.PdfName>();
        ColorSpaceAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718226379))] = SautinSoft.Pdf.Objects.PdfName.DeviceGray;
        ColorSpaceAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718226371))] = SautinSoft.Pdf.Objects.PdfName.DeviceRGB;
        ColorSpaceAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718226229))] = SautinSoft.Pdf.Objects.PdfName.DeviceCMYK;
        ColorSpaceAliases[SautinSoft.Pdf.Objects.PdfName.I] = SautinSoft.Pdf.Objects.PdfName.Indexed;
        FilterAliases = new System.Collections.Generic.Dictionary<SautinSoft.Pdf.Objects.PdfName, SautinSoft.Pdf.Objects.PdfName>();
        FilterAliases[SautinSoft.Pdf.Objects.PdfName.AHx] = SautinSoft.Pdf.Objects.PdfName.ASCIIHexDecode;
        FilterAliases[SautinSoft.Pdf.Objects.PdfName.A85] = SautinSoft.Pdf.Objects.PdfName.ASCII85Decode;
        FilterAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718101097))] = SautinSoft.Pdf.Objects.PdfName.LZWDecode;
        FilterAliases[SautinSoft.Pdf.Objects.PdfName.Fl] = SautinSoft.Pdf.Objects.PdfName.FlateDecode;
        FilterAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718226224))] = SautinSoft.Pdf.Objects.PdfName.RunLengthDecode;
        FilterAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718226209))] = SautinSoft.Pdf.Objects.PdfName.CCITTFaxDecode;
        FilterAliases[SautinSoft.Pdf.Objects.PdfName.Create(StringLookup.Z(-1718226203))] = SautinSoft.Pdf.Objects.PdfName.DCTDecode;
    }

    /// <summary>
    /// Clears objects, then collects operands until a plain name arrives and returns that name. At
    /// end of input it returns null, leaving the operands read so far in the list.
    /// </summary>
    public SautinSoft.Pdf.Objects.PdfName ReadUntilKeyword(System.Collections.Generic.List<SautinSoft.Pdf.Objects.PdfBasicObject> objects)
    {
        objects.Clear();
        SautinSoft.Pdf.Objects.PdfBasicObject item;
        while ((item = ReadObject(SautinSoft.Pdf.Objects.PdfIndirectObjectIdentifier.Undefined)) != null)
        {
            if (item is SautinSoft.Pdf.Objects.PdfName pdfName && pdfName.IsPlain())
            {
                return pdfName;
            }
            objects.Add(item);
        }
        return null;
    }

    /// <summary>
    /// Only Filter and ColorSpace values change. A Filter name found in FilterAliases is expanded,
    /// and a Filter array is rebuilt element by element through this method. A ColorSpace name is
    /// expanded by ColorSpaceAliases, or else resolved through interpreter.GetColorSpace. If that
    /// space is backed by an array, the array's indirect object is returned when it has one, and a
    /// clone otherwise. Everything else, including unresolved names, stays as read.
    /// </summary>
    private static SautinSoft.Pdf.Objects.PdfBasicObject NormalizeValue(SautinSoft.Pdf.Objects.PdfName key, SautinSoft.Pdf.Objects.PdfBasicObject value, ContentStreamInterpreter interpreter)
    {
        int index;
        if (key == SautinSoft.Pdf.Objects.PdfName.Filter)
        {
            if (value is SautinSoft.Pdf.Objects.PdfName pdfName && FilterAliases.TryGetValue(pdfName, out var filterName))
            {
                return filterName;
            }
            if (value is SautinSoft.Pdf.Objects.PdfArray pdfArray)
            {
                SautinSoft.Pdf.Objects.PdfArray pdfArray2 = SautinSoft.Pdf.Objects.PdfArray.Create();
                for (index = 0; index < pdfArray.Count; index++)
                {
                    pdfArray2.Add(NormalizeValue(key, pdfArray[index], interpreter));
                }
                return pdfArray2;
            }
        }
        else if (key == SautinSoft.Pdf.Objects.PdfName.ColorSpace && value is SautinSoft.Pdf.Objects.PdfName pdfName2)
        {
            if (ColorSpaceAliases.TryGetValue(pdfName2, out var colorSpaceName))
            {
                return colorSpaceName;
            }
            SautinSoft.Pdf.Content.Colors.PdfColorSpace pdfColorSpace = interpreter.GetColorSpace(pdfName2);
            if (pdfColorSpace != null && pdfColorSpace.GetCollection() is SautinSoft.Pdf.Objects.PdfArray pdfArray3)
            {
                if (pdfArray3.Indirect != null)
                {
                    return pdfArray3.Indirect;
                }
                return pdfArray3.Clone(true);
            }
        }
        return value;
    }

    public SautinSoft.Pdf.Content.PdfImage ReadInlineImage(ContentStreamInterpreter interpreter)
    {
        // pdfStream.Dictionary collects the image entries, and pdfStream later receives the raw
        // data.
        SautinSoft.Pdf.Objects.PdfStream pdfStream = SautinSoft.Pdf.Objects.PdfStream.Create();
        byte[] buffer = null;
        while (true)
        {
            SautinSoft.Pdf.Objects.PdfBasicObject pdfBasicObject = ReadObject(SautinSoft.Pdf.Objects.PdfIndirectObjectIdentifier.Undefined);
            if (pdfBasicObject is SautinSoft.Pdf.Objects.PdfName pdfName)
            {
                // A plain name here is a keyword, not a key: PdfName.mh ends the dictionary loop,
                // and any other plain name is reported through this.Z.
                if (pdfName.IsPlain())
                {
                    if (pdfName.Equals(SautinSoft.Pdf.Objects.PdfName.mh))
                    {
                        break;
                    }
                    this.Z(StringLookup.Z(-1718226298));
                    continue;
                }
                // The object after a key is its value. A missing value is reported, and a PDF null
                // drops the entry.
                pdfBasicObject = ReadObject(SautinSoft.Pdf.Objects.PdfIndirectObjectIdentifier.Undefined);
                if (pdfBasicObject == null)
                {
                    this.Z(StringLookup.Z(-1718226189));
                }
                if (pdfBasicObject == SautinSoft.Pdf.Objects.PdfBasicObject.Null)
                {
                    continue;
                }
                // The key is expanded before NormalizeValue runs, so an abbreviated filter or
                // colour-space key still gets its value normalized.
                if (KeyAliases.TryGetValue(pdfName, out var keyName))
                {
                    pdfName = keyName;
                }
                pdfStream.Dictionary[pdfName] = NormalizeValue(pdfName, pdfBasicObject, interpreter);
            }
            else
            {
                this.Z(StringLookup.Z(-1718226298));
            }
        }
        // The byte after the keyword is read with hhw() and checked with
        // CalculatorTokenReader.Z(..., true); a failed check is reported.
        if (!CalculatorTokenReader.Z(hhw(), true))
        {
            this.Z(StringLookup.Z(-1718226269));
        }
        // Derives the colorant count. A name or array is resolved to a PdfColorSpace, an
        // unrecognised one gives 0, and a missing entry gives 1. A count of 0 forces the scanning
        // path below.
        SautinSoft.Pdf.Objects.PdfBasicObject colorSpaceObject = DictionaryChain.GetEntryResolved(pdfStream.Dictionary, SautinSoft.Pdf.Objects.PdfName.ColorSpace, true, new SautinSoft.Pdf.Objects.PdfBasicObjectType[] { SautinSoft.Pdf.Objects.PdfBasicObjectType.Name, SautinSoft.Pdf.Objects.PdfBasicObjectType.Array });
        int colorantCount;
        if (colorSpaceObject is SautinSoft.Pdf.Objects.PdfName colorSpaceName)
        {
            SautinSoft.Pdf.Content.Colors.PdfColorSpace pdfColorSpace = SautinSoft.Pdf.Content.Colors.PdfColorSpace.FromName(colorSpaceName);
            colorantCount = ((pdfColorSpace != null) ? pdfColorSpace.ColorantCount : 0);
        }
        else if (colorSpaceObject is SautinSoft.Pdf.Objects.PdfArray pdfArray)
        {
            SautinSoft.Pdf.Content.Colors.PdfColorSpace pdfColorSpace2 = SautinSoft.Pdf.Content.Colors.PdfColorSpace.FromArray(pdfArray);
            colorantCount = ((pdfColorSpace2 != null) ? pdfColorSpace2.ColorantCount : 0);
        }
        else
        {
            colorantCount = 1;
        }
        // BitsPerComponent defaults to 1 when absent.
        int bitsPerComponent = DictionaryChain.GetEntryOrDefault(pdfStream.Dictionary, SautinSoft.Pdf.Objects.PdfName.BitsPerComponent, SautinSoft.Pdf.Objects.PdfInteger.Create(1)).Value;
        long expectedLength = 0;
        // An exact length is computed only for unfiltered data with both dimensions present.
        // Example: Width 10, BitsPerComponent 8 and 3 colorants give rowBits 80 and rowBytes (240
        // + 7) / 8 = 30, so Height 5 needs 150 bytes. The two range checks keep rowBytes and
        // rowBytes * height within int.MaxValue; if either fails, expectedLength stays 0. Width
        // and Height below 1 count as 1.
        if (!pdfStream.Dictionary.ContainsKey(SautinSoft.Pdf.Objects.PdfName.Filter) && pdfStream.Dictionary.ContainsKey(SautinSoft.Pdf.Objects.PdfName.Height) && pdfStream.Dictionary.ContainsKey(SautinSoft.Pdf.Objects.PdfName.Width) && colorantCount > 0)
        {
            int height = System.Math.Max(1, DictionaryChain.GetEntryOrDefault(pdfStream.Dictionary, SautinSoft.Pdf.Objects.PdfName.Height, SautinSoft.Pdf.Objects.PdfInteger.Zero2).Value);
            int width = System.Math.Max(1, DictionaryChain.GetEntryOrDefault(pdfStream.Dictionary, SautinSoft.Pdf.Objects.PdfName.Width, SautinSoft.Pdf.Objects.PdfInteger.Zero2).Value);
            long rowBits = (long)width * bitsPerComponent;
            if (bitsPerComponent > 0 && rowBits <= (long)int.MaxValue * 8 / colorantCount)
            {
                long rowBytes = (rowBits * colorantCount + 7) / 8;
                if (rowBytes <= int.MaxValue / height)
                {
                    expectedLength = rowBytes * height;
                }
            }
        }
        if (expectedLength > 0)
        {
            System.IO.MemoryStream imageData = new System.IO.MemoryStream();
            // A second byte accepted by CalculatorTokenReader.Z(..., false) is dropped; any other
            // byte is the first data byte and counts toward the length.
            int first = hhw();
            long start = 0;
            if (!CalculatorTokenReader.Z(first, false))
            {
                imageData.WriteByte((byte)first);
                start++;
            }
            for (long index = start; index < expectedLength; index++)
            {
                int next = hhw();
                // -1 from hhw() marks end of input before the expected count is reached, and it is
                // reported.
                if (next == -1)
                {
                    this.Z(StringLookup.Z(-1718226608));
                }
                imageData.WriteByte((byte)next);
            }
            buffer = imageData.ToArray();
            // PdfName.kh must equal one of the next two objects; the second object is read only
            // when the first does not match.
            if (!SautinSoft.Pdf.Objects.PdfName.kh.Equals(ReadObject(SautinSoft.Pdf.Objects.PdfIndirectObjectIdentifier.Undefined)) && !SautinSoft.Pdf.Objects.PdfName.kh.Equals(ReadObject(SautinSoft.Pdf.Objects.PdfIndirectObjectIdentifier.Undefined)))
            {
                this.Z(StringLookup.Z(-1718226571));
            }
        }
        else
        {
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            // State 1 follows byte 10, 13 or 32, state 2 follows byte 69, and state 3 follows 73
            // right after 69; count holds the bytes since the last whitespace. Whitespace in state
            // 3 ends the data when it is 32 or when count exceeds 2, and the marker is cut
            // together with its whitespace. Example: data then 10, 69, 73, 32 has count 3 at the
            // 32, so 4 bytes are removed. Without the leading 10, a 32 still ends the data with
            // count 2, but a 10 does not.
            int state = 0;
            int count = 0;
            int current;
            while ((current = hhw()) != -1)
            {
                memoryStream.WriteByte((byte)current);
                if (current == 10 || current == 13 || current == 32)
                {
                    if (state == 3 && (current == 32 || count > 2))
                    {
                        memoryStream.SetLength(memoryStream.Length - count - 1);
                        buffer = memoryStream.ToArray();
                        break;
                    }
                    count = 1;
                    state = 1;
                }
                else if (current == 69)
                {
                    state = 2;
                    count++;
                }
                else if (state == 2 && current == 73)
                {
                    state = 3;
                    count++;
                }
                else
                {
                    state = 0;
                    count = 0;
                }
            }
            // buffer stays null when the input ends without the marker.
            if (buffer == null)
            {
                this.Z(StringLookup.Z(-1718226670));
            }
            // Only one missing dimension is filled from the data length. Example: Width 10, 8 bits
            // and 1 colorant give rowLength 10, so 50 bytes yield Height 5. When Height is known
            // instead, Width is (8 * length - 7 * height) / (bits * colorants * height).
            if (!pdfStream.Dictionary.ContainsKey(SautinSoft.Pdf.Objects.PdfName.Height))
            {
                int rowLength = (System.Math.Max(1, DictionaryChain.GetEntryOrDefault(pdfStream.Dictionary, SautinSoft.Pdf.Objects.PdfName.Width, SautinSoft.Pdf.Objects.PdfInteger.Zero2).Value) * bitsPerComponent * colorantCount + 7) / 8;
                pdfStream.Dictionary[SautinSoft.Pdf.Objects.PdfName.Height] = SautinSoft.Pdf.Objects.PdfInteger.Create(buffer.Length / rowLength);
            }
            else if (!pdfStream.Dictionary.ContainsKey(SautinSoft.Pdf.Objects.PdfName.Width))
            {
                int knownHeight = System.Math.Max(1, DictionaryChain.GetEntryOrDefault(pdfStream.Dictionary, SautinSoft.Pdf.Objects.PdfName.Height, SautinSoft.Pdf.Objects.PdfInteger.Zero2).Value);
                pdfStream.Dictionary[SautinSoft.Pdf.Objects.PdfName.Width] = SautinSoft.Pdf.Objects.PdfInteger.Create((8 * buffer.Length - 7 * knownHeight) / (bitsPerComponent * colorantCount * knownHeight));
            }
        }
        // The bytes are stored exactly as read and in encoded state, since any Filter entry in the
        // dictionary still describes them.
        System.IO.Stream stream = pdfStream.Open(SautinSoft.Pdf.Objects.PdfStreamDataMode.Write, SautinSoft.Pdf.Objects.PdfStreamDataState.Encoded);
        try
        {
            stream.Write(buffer, 0, buffer.Length);
        }
        finally
        {
            stream?.Dispose();
        }
        // The stream is wrapped in an indirect object tied to the interpreter's document before
        // the image is built from it.
        SautinSoft.Pdf.Objects.PdfIndirectObject.Create(pdfStream).SetDocument(interpreter.GetDocument());
        return SautinSoft.Pdf.Content.PdfImage.FromStream(pdfStream);
    }

    protected override SautinSoft.Pdf.Objects.PdfBasicObject ReadObject(SautinSoft.Pdf.Objects.PdfIndirectObjectIdentifier id)
    {
        // End of input, meaning NOFgu is false, and unknown token kinds give null. Arrays and
        // dictionaries go through hih, and strings are literal or hexadecimal according to v.
        // Keywords matching k, p or m become True, False and Null. Every other keyword becomes a
        // plain PdfName, which ReadUntilKeyword and ReadInlineImage treat as a keyword.
        if (!NOFgu())
        {
            return null;
        }
        switch (this.Z())
        {
            default:
                return null;
            case CalculatorTokenReader.TokenKind.ArrayStart:
                return hih(id);
            case CalculatorTokenReader.TokenKind.DictionaryStart:
                return hih(id);
            case CalculatorTokenReader.TokenKind.Number:
                return SautinSoft.Pdf.Objects.PdfNumber.Parse(hib());
            case CalculatorTokenReader.TokenKind.String:
                return SautinSoft.Pdf.Objects.PdfString.CreateFromBytes(hia(), v ? SautinSoft.Pdf.Objects.PdfStringForm.Literal : SautinSoft.Pdf.Objects.PdfStringForm.Hexadecimal);
            case CalculatorTokenReader.TokenKind.Name:
                return SautinSoft.Pdf.Objects.PdfName.FromSlashBytes(hia());
            case CalculatorTokenReader.TokenKind.Keyword:
                if (global::D.Z(hia(), CalculatorTokenReader.k))
                {
                    return SautinSoft.Pdf.Objects.PdfBoolean.True;
                }
                if (global::D.Z(hia(), CalculatorTokenReader.p))
                {
                    return SautinSoft.Pdf.Objects.PdfBoolean.False;
                }
                if (global::D.Z(hia(), CalculatorTokenReader.m))
                {
                    return SautinSoft.Pdf.Objects.PdfBasicObject.Null;
                }
                return SautinSoft.Pdf.Objects.PdfName.FromPlainBytes(hia());
        }
    }
}
