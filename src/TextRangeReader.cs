/*
 * Reads a CMap token stream and turns its mapping sections into (code, code length, value)
 * triples. ReadMappings ignores tokens until the first ch name, tracks nesting with ch and Ah, and
 * handles four section kinds opened by gh, Qh, hh and ih, each read until its own closing name.
 * Codes, and values given as strings, are read as big-endian numbers; Z and GetMappings both just
 * return ReadMappings.
 */
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

internal sealed partial class TextRangeReader : CalculatorTokenReader
{
    public TextRangeReader(System.IO.Stream stream) : base(stream)
    {
    }

    /// <summary>The (code, code length, value) triples of the CMap, in the order written.</summary>
    internal new IEnumerable<(int code, int length, long value)> Z() => ReadMappings();

    internal IEnumerable<(int code, int length, long value)> GetMappings() => ReadMappings();

    /// <summary>The string's bytes read as one big-endian number.</summary>
    private static long Z(PdfString text)
    {
        long value = 0;
        foreach (byte b in text)
        {
            // Each byte shifts the earlier ones left, e.g. <01 2C> gives 1 then 0x12C = 300; bytes
            // beyond eight push the first ones out of the long.
            value = value << 8 | b;
        }
        return value;
    }

    /// <summary>A string as its big-endian number, an integer as its value.</summary>
    private static long Z(PdfBasicObject item)
    {
        PdfString text = item as PdfString;
        if (text != null)
        {
            return Z(text);
        }
        // Anything that is not a string is cast to PdfNumber.
        return (long)((PdfNumber)item).Value;
    }

    internal IEnumerable<(int code, int length, long value)> ReadMappings()
    {
        Z(0L);
        bool beforeFirstSection = true;
        int depth = 0;
        PdfBasicObject token;
        // The loop runs until a ch has been seen and every ch has been closed by an Ah, or until
        // NOFgZ returns null.
        while ((beforeFirstSection || depth > 0) && (token = NOFgZ(PdfIndirectObjectIdentifier.Undefined)) != null)
        {
            PdfName name = token as PdfName;
            // Only plain names steer parsing; other tokens and non-plain names are skipped.
            if (name == null || !name.IsPlain())
            {
                continue;
            }
            if (PdfName.ch.Equals(name))
            {
                beforeFirstSection = false;
                depth++;
                continue;
            }
            if (PdfName.Ah.Equals(name))
            {
                depth--;
                continue;
            }
            if (PdfName.gh.Equals(name))
            {
                // Reads code/value pairs until nh; the value may be a string or a number, and the
                // length is the code string's byte count, e.g. <0041> has length 2.
                while (true)
                {
                    PdfBasicObject pdfObject = NOFgZ(PdfIndirectObjectIdentifier.Undefined);
                    if (pdfObject is PdfName endName && endName.IsPlain() && PdfName.nh.Equals(endName))
                    {
                        break;
                    }
                    PdfString pdfString = (PdfString)pdfObject;
                    yield return ((int)Z(pdfString), pdfString.Length, Z(NOFgZ(PdfIndirectObjectIdentifier.Undefined)));
                }
            }
            else if (PdfName.Qh.Equals(name))
            {
                while (true)
                {
                    PdfBasicObject pdfObject2 = NOFgZ(PdfIndirectObjectIdentifier.Undefined);
                    if (pdfObject2 is PdfName endName && endName.IsPlain() && PdfName.rh.Equals(endName))
                    {
                        break;
                    }
                    PdfString pdfString2 = (PdfString)pdfObject2;
                    int code = (int)Z(pdfString2);
                    int last = (int)Z((PdfString)NOFgZ(PdfIndirectObjectIdentifier.Undefined));
                    PdfBasicObject target = NOFgZ(PdfIndirectObjectIdentifier.Undefined);
                    PdfArray values = target as PdfArray;
                    if (values != null)
                    {
                        // An array lists one value per code from the range start, bounded by the
                        // array length rather than the range end, e.g. <10> <12> [5 6 7] gives
                        // codes 16, 17, 18 with values 5, 6, 7.
                        for (int i = 0; i < values.Count; i++, code++)
                        {
                            yield return (code, pdfString2.Length, Z(values[i]));
                        }
                    }
                    else
                    {
                        // Otherwise the value rises with the code, e.g. <20> <22> <0041> gives
                        // codes 32 to 34 with values 65, 66, 67, all with the first code's length.
                        for (long value = Z(target); code <= last; code++, value++)
                        {
                            yield return (code, pdfString2.Length, value);
                        }
                    }
                }
            }
            else if (PdfName.hh.Equals(name))
            {
                while (true)
                {
                    PdfBasicObject pdfObject3 = NOFgZ(PdfIndirectObjectIdentifier.Undefined);
                    if (pdfObject3 is PdfName endName && endName.IsPlain() && PdfName.jh.Equals(endName))
                    {
                        break;
                    }
                    PdfString pdfString3 = (PdfString)pdfObject3;
                    // Unlike gh sections, values here must be integers.
                    long num = ((PdfInteger)NOFgZ(PdfIndirectObjectIdentifier.Undefined)).Value;
                    yield return ((int)Z(pdfString3), pdfString3.Length, num);
                }
            }
            else if (PdfName.ih.Equals(name))
            {
                while (true)
                {
                    PdfBasicObject pdfObject4 = NOFgZ(PdfIndirectObjectIdentifier.Undefined);
                    if (pdfObject4 is PdfName endName && endName.IsPlain() && PdfName.Wh.Equals(endName))
                    {
                        break;
                    }
                    PdfString pdfString4 = (PdfString)pdfObject4;
                    int code = (int)Z(pdfString4);
                    int last = (int)Z((PdfString)NOFgZ(PdfIndirectObjectIdentifier.Undefined));
                    long value = ((PdfInteger)NOFgZ(PdfIndirectObjectIdentifier.Undefined)).Value;
                    // Like the Qh range form but the start must be an integer, e.g. <00> <02> 10
                    // gives codes 0, 1, 2 with values 10, 11, 12.
                    for (; code <= last; code++, value++)
                    {
                        yield return (code, pdfString4.Length, value);
                    }
                }
            }
        }
    }
}
