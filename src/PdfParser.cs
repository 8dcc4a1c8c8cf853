/*
 * Turns a PDF byte stream into a PdfDocument whose objects load lazily. Load checks the header and
 * version. ReadCrossReference then fills the shared ObjectTable from cross-reference streams or,
 * failing that, from classic tables along the Prev chain. When that fails and the options allow
 * it, RebuildCrossReference scans the whole file instead. Each entry that holds an object stores a
 * PdfIndirectObject whose loader is LoadIndirectObject, which parses at the recorded offset or
 * inside an object stream that ReadObjectStream indexes once. While the cross-reference pass runs,
 * allowReferencePlaceholders lets ReadObject register placeholder entries for references that
 * later table data fills in.
 */
using SautinSoft.Pdf;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Security;
using SautinSoft.Pdf.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Table entries go through up to three stages during a load: placeholders with U set to true,
/// created by ReadObject for references met before their table entry; entries written from table,
/// stream or scan data; and, for object streams, the stream's entry whose C is swapped for an
/// ObjectStreamIndex on first use.
/// </summary>
internal sealed class PdfParser : CalculatorTokenReader
{
    /// <summary>
    /// Load looks up the three characters that start five characters after the header match, and a
    /// key not found here makes Load throw an IOException.
    /// </summary>
    public static readonly Dictionary<string, PdfVersion> VersionMap = new Dictionary<string, PdfVersion>
    {
        {
            StringLookup.Z(-1718219873),
            PdfVersion.PDF_1_0
        },
        {
            StringLookup.Z(-1718226948),
            PdfVersion.PDF_1_1
        },
        {
            StringLookup.Z(-1718224237),
            PdfVersion.PDF_1_2
        },
        {
            StringLookup.Z(-1718227062),
            PdfVersion.PDF_1_3
        },
        {
            StringLookup.Z(-1718227056),
            PdfVersion.PDF_1_4
        },
        {
            StringLookup.Z(-1718227042),
            PdfVersion.PDF_1_5
        },
        {
            StringLookup.Z(-1718227036),
            PdfVersion.PDF_1_6
        },
        {
            StringLookup.Z(-1718227022),
            PdfVersion.PDF_1_7
        },
        {
            StringLookup.Z(-1718219867),
            PdfVersion.PDF_2_0
        }
    };

    private PdfDocument document;

    /// <summary>
    /// Created in Load only after the cross-reference pass, from the trailer's Encrypt entry, so
    /// trailers and cross-reference streams parsed during the pass go through ReadObject with this
    /// still null.
    /// </summary>
    private PdfEncryption encryption;

    /// <summary>
    /// Filled by ReadIndirectObjectHeader when it folds a number, number, bvv keyword sequence into
    /// a Reference token, and read by the Reference case of ReadObject right after.
    /// </summary>
    private PdfIndirectObjectIdentifier referenceId;

    /// <summary>
    /// Shared by reference with the child parsers that ReadObjectStream creates, so entries and
    /// cached ObjectStreamIndex values written by either are seen by both.
    /// </summary>
    private ObjectTable objectTable;

    /// <summary>
    /// Set from the number after the match found by FindStartXref, reset to 0 by a rebuild, and
    /// passed to DocumentBuilder.u in Load.
    /// </summary>
    private long xrefOffset;

    /// <summary>
    /// True only inside the try blocks around the cross-reference read and the rebuild; each
    /// finally block resets it and calls objectTable.hak.
    /// </summary>
    private bool allowReferencePlaceholders;

    /// <summary>
    /// Load reads RebuildXrefIfCorrupted and AuthorizationOnDocumentOpen from these options and
    /// also passes them to PdfEncryption.Create.
    /// </summary>
    private PdfLoadOptions loadOptions;

    /// <summary>
    /// Becomes Stream when the first cross-reference stream read succeeds and Table when the
    /// classic table pass starts; Load copies it into the document's SaveOptions.
    /// </summary>
    private PdfCrossReferenceType crossReferenceType;

    /// <summary>
    /// Offsets of cross-reference streams already read, so a Prev chain that points back to one
    /// ends the recursion; cleared before falling back to tables.
    /// </summary>
    private HashSet<long> visitedXrefStreams = new HashSet<long>();

    /// <summary>The trailer dictionary read so far.</summary>
    private PdfDictionary C { get; set; }

    /// <summary>Offset of the PDF header in the stream.</summary>
    private int E { get; set; }

    /// <summary>
    /// Used by ReadObjectStream for a parser over an object stream's decoded bytes; it shares the
    /// parent's object table, trailer and load options, while its other fields keep their defaults,
    /// so allowReferencePlaceholders is false and a reference to an unknown object gives
    /// PdfBasicObject.Null.
    /// </summary>
    private PdfParser(Stream stream, PdfParser parent) : base(stream)
    {
        this.objectTable = parent.objectTable;
        this.C = parent.C;
        this.loadOptions = parent.loadOptions;
    }

    /// <summary>
    /// Starts with an empty ObjectTable; nothing is read from the stream until Load.
    /// </summary>
    public PdfParser(Stream stream, PdfLoadOptions options) : base(stream)
    {
        this.loadOptions = options;
        this.objectTable = new ObjectTable();
    }

    /// <summary>
    /// Scans backward in blocks of 1024, starting at base.u() minus 1024 (raised to 1 if lower),
    /// and returns the position 9 past the last match inside the first block that has one. Example:
    /// with base.u() at 5000 the first block starts at 3976, and a match at index 100 there returns
    /// 4085.
    /// </summary>
    private long FindStartXref()
    {
        int blockSize = 1024;
        long position = base.u() - (long)blockSize;
        if (position < 1L)
        {
            position = 1L;
        }
        // Each step moves back by 1015 rather than 1024, so neighbouring blocks overlap by 9
        // characters and a match that straddles a block edge still lies whole inside one block.
        for (; position > 0L; position -= (long)blockSize - 9L)
        {
            base.Z(position);
            int index = this.hif(blockSize).LastIndexOf(StringLookup.Z(-1718230613));
            if (index >= 0)
            {
                return position + (long)index + 9L;
            }
        }
        throw new IOException(StringLookup.Z(-1718230899));
    }

    /// <summary>
    /// Collects one line into line, keeping only the first of each run of tab, form feed and space,
    /// e.g. "a  b" becomes "a b". The line ends at a line feed, a carriage return, a carriage
    /// return plus line feed, or -1 from hhw. Returns false only when the last value read was -1
    /// and nothing was collected.
    /// </summary>
    private bool ReadLine(ByteBuffer line, bool skipLeadingWhitespace)
    {
        int current;
        do
        {
            current = this.hhw();
        }
        while (CalculatorTokenReader.Z(current, skipLeadingWhitespace));
        bool done = false;
        bool lastWasSpace = false;
        while (!done)
        {
            switch (current)
            {
                case -1:
                case 10:
                    done = true;
                    break;
                // After a carriage return one extra value is read; unless it is a line feed, the
                // hhz value taken before that read is passed to base.Z, so both CR and CR LF end
                // the line as one break.
                case 13:
                    {
                        done = true;
                        long position = this.hhz();
                        if (this.hhw() != 10)
                        {
                            base.Z(position);
                        }
                        break;
                    }
                case 9:
                case 12:
                case 32:
                    if (!lastWasSpace)
                    {
                        lastWasSpace = true;
                        line.Add((byte)current);
                    }
                    break;
                default:
                    lastWasSpace = false;
                    line.Add((byte)current);
                    break;
            }
            // Once line.Count reaches line.hbb() the loop stops with the last byte already stored,
            // and the block below handles the rest of the line.
            if (done || line.Count == line.hbb())
            {
                done = true;
            }
            else
            {
                current = this.hhw();
            }
        }
        // An overlong line is read on to its end and the extra bytes are dropped, so the next call
        // starts on the following line while this buffer keeps only the prefix.
        if (line.Count == line.hbb())
        {
            done = false;
            while (!done)
            {
                current = this.hhw();
                if (current == -1 || current == 10)
                {
                    done = true;
                }
                else if (current == 13)
                {
                    done = true;
                    long position = this.hhz();
                    if (this.hhw() != 10)
                    {
                        base.Z(position);
                    }
                }
            }
        }
        return current != -1 || line.Count != 0;
    }

    /// <summary>
    /// Reads the number after the located match and first tries the cross-reference stream chain
    /// from that offset. When that returns false or throws, it discards partial results and reads
    /// classic tables, following each trailer's Prev until -1. C keeps the first trailer read, and
    /// tables further down the chain only fill numbers that are still empty or placeholders.
    /// </summary>
    private void ReadCrossReference()
    {
        base.Z(this.FindStartXref());
        // The token found there must be a number; any other kind throws an IOException.
        this.hhx();
        if (base.Z() != TokenKind.Number)
        {
            throw new IOException(StringLookup.Z(-1718230866));
        }
        this.xrefOffset = this.C();
        try
        {
            // Forward references may create placeholders while streams and trailers are parsed;
            // the finally block clears the flag and calls objectTable.hak on every exit path,
            // including exceptions.
            this.allowReferencePlaceholders = true;
            this.C = null;
            try
            {
                if (this.ReadCrossReferenceStream(this.xrefOffset))
                {
                    this.crossReferenceType = PdfCrossReferenceType.Stream;
                    return;
                }
            }
            catch
            {
            }
            // A failed or thrown stream attempt may already have set C, entries and visited
            // offsets, so all three are reset before the table pass.
            this.C = null;
            this.objectTable.u();
            this.visitedXrefStreams.Clear();
            this.crossReferenceType = PdfCrossReferenceType.Table;
            long offset = this.xrefOffset;
            // Offsets already read; a Prev that points back to one throws instead of looping.
            // Example: tables at 900 and 400, where 400's Prev is 900, throw on the third step.
            HashSet<long> visitedTables = new HashSet<long> { offset };
            this.C = this.ReadCrossReferenceTable(offset);
            PdfDictionary trailer = this.C;
            for (; ; )
            {
                // A missing Prev defaults to -1 and ends the chain; later trailers are used only
                // for their Prev, not stored in C.
                PdfInteger previousEntry = DictionaryChain.GetEntryOrDefault<PdfInteger>(trailer, PdfName.Prev, PdfInteger.Create(-1));
                int previous = previousEntry.Value;
                if (previous == -1)
                {
                    return;
                }
                if (!visitedTables.Add((long)previous))
                {
                    throw new IOException(StringLookup.Z(-1718247591));
                }
                offset = (long)previous;
                trailer = this.ReadCrossReferenceTable(offset);
            }
        }
        finally
        {
            this.allowReferencePlaceholders = false;
            this.objectTable.hak();
        }
    }

    /// <summary>
    /// Parses one classic table at offset: a first token checked against CalculatorTokenReader.y,
    /// then subsections of two numbers followed by entries of offset, generation and a keyword,
    /// until a token matching CalculatorTokenReader.t, then the dictionary after it. An entry is
    /// written only for a number with no entry or a placeholder, so a table read earlier in the
    /// Prev chain is never overridden. Returns the dictionary after following any XRefStm offset it
    /// names.
    /// </summary>
    private PdfDictionary ReadCrossReferenceTable(long offset)
    {
        base.Z(offset);
        this.ReadIndirectObjectHeader();
        if (!global::D.Z(this.hia(), CalculatorTokenReader.y))
        {
            this.Z(StringLookup.Z(-1718247651));
        }
        for (; ; )
        {
            this.ReadIndirectObjectHeader();
            if (global::D.Z(this.hia(), CalculatorTokenReader.t))
            {
                break;
            }
            if (base.Z() != TokenKind.Number)
            {
                this.Z(StringLookup.Z(-1718247619));
            }
            int firstNumber = this.hii();
            this.ReadIndirectObjectHeader();
            if (base.Z() != TokenKind.Number)
            {
                this.Z(StringLookup.Z(-1718247545));
            }
            // endNumber is exclusive: the header "5 3" covers objects 5, 6 and 7.
            int endNumber = this.hii() + firstNumber;
            // A subsection declared as starting at 1 whose first entry has offset 0 and generation
            // of at least 65535 is renumbered to start at 0, so "1 4" then covers objects 0 to 3.
            // The hhz value saved before the look-ahead is passed back to base.Z, so the loop
            // below reads that first entry again.
            if (firstNumber == 1)
            {
                long position = this.hhz();
                this.ReadIndirectObjectHeader();
                long firstOffset = this.C();
                this.ReadIndirectObjectHeader();
                int firstGeneration = this.hii();
                if (firstOffset == 0L && firstGeneration >= 65535)
                {
                    firstNumber--;
                    endNumber--;
                }
                base.Z(position);
            }
            // The exclusive end goes to objectTable.haj before any number in the subsection is
            // used as an index.
            this.objectTable.haj(endNumber);
            for (int objectNumber = firstNumber; objectNumber < endNumber; objectNumber++)
            {
                this.ReadIndirectObjectHeader();
                long entryOffset = this.C();
                this.ReadIndirectObjectHeader();
                int generation = this.hii();
                this.ReadIndirectObjectHeader();
                // Entries whose keyword matches CalculatorTokenReader.M get a lazily loaded
                // PdfIndirectObject; those matching CalculatorTokenReader.e keep only offset and
                // generation with C left null; any other token goes to this.Z.
                if (global::D.Z(this.hia(), CalculatorTokenReader.M))
                {
                    ObjectTable.ObjectEntry entry = this.objectTable[objectNumber];
                    if (entry == null)
                    {
                        this.objectTable[objectNumber] = new ObjectTable.ObjectEntry
                        {
                            Z = entryOffset,
                            u = generation,
                            C = new PdfIndirectObject(this.document, new PdfIndirectObjectIdentifier(objectNumber, generation), new Func<PdfIndirectObject, PdfBasicObject>(this.LoadIndirectObject))
                        };
                    }
                    else if (entry.U)
                    {
                        // A placeholder keeps its PdfIndirectObject when the generations agree, so
                        // objects that already hold that reference stay bound to it; with a
                        // different generation a new object replaces it.
                        PdfIndirectObject placeholder = entry.C as PdfIndirectObject;
                        if (placeholder != null)
                        {
                            entry.U = false;
                            entry.Z = entryOffset;
                            entry.u = generation;
                            if (placeholder.Id.GenerationNumber != generation)
                            {
                                entry.C = new PdfIndirectObject(this.document, new PdfIndirectObjectIdentifier(objectNumber, generation), new Func<PdfIndirectObject, PdfBasicObject>(this.LoadIndirectObject));
                            }
                        }
                    }
                }
                else if (global::D.Z(this.hia(), CalculatorTokenReader.e))
                {
                    ObjectTable.ObjectEntry freeEntry = this.objectTable[objectNumber];
                    if (freeEntry == null)
                    {
                        this.objectTable[objectNumber] = new ObjectTable.ObjectEntry
                        {
                            Z = entryOffset,
                            u = generation
                        };
                    }
                    else if (freeEntry.U)
                    {
                        // A placeholder whose number turns out to be listed under
                        // CalculatorTokenReader.e loses its object: C becomes null, so its loader
                        // later returns PdfBasicObject.Null.
                        PdfIndirectObject freePlaceholder = freeEntry.C as PdfIndirectObject;
                        if (freePlaceholder != null)
                        {
                            freeEntry.U = false;
                            freeEntry.Z = entryOffset;
                            freeEntry.u = generation;
                            freeEntry.C = null;
                        }
                    }
                }
                else
                {
                    this.Z(StringLookup.Z(-1718247495));
                }
            }
        }
        // The dictionary after the table is parsed with an undefined identifier, and its Size goes
        // to objectTable.haj; a missing Size takes PdfInteger.Zero2.
        PdfDictionary trailer = (PdfDictionary)this.ReadObject(PdfIndirectObjectIdentifier.Undefined);
        int size = DictionaryChain.GetEntryOrDefault<PdfInteger>(trailer, PdfName.Size, PdfInteger.Zero2).Value;
        this.objectTable.haj(size);
        // An XRefStm offset is read right after this table's own entries, so those entries take
        // precedence over the stream's; the stream's return value is not checked here.
        PdfInteger xrefStreamOffset = DictionaryChain.GetEntryResolved(trailer, PdfName.XRefStm, true, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Number
        }) as PdfInteger;
        if (xrefStreamOffset != null)
        {
            this.ReadCrossReferenceStream((long)xrefStreamOffset.Value);
        }
        return trailer;
    }

    /// <summary>
    /// Checks for a header of number, number and a token matching CalculatorTokenReader.bvt at
    /// offset, then requires a stream whose Type is XRef; these checks return false, which makes
    /// ReadCrossReference fall back to tables. Entries are decoded from binary fields sized by W
    /// over the subsections in Index, and the Prev chain is followed recursively until -1 or an
    /// offset already visited.
    /// </summary>
    private bool ReadCrossReferenceStream(long offset)
    {
        // Recorded before anything is parsed, so a Prev pointing back to this offset stops the
        // recursion even if this read fails.
        this.visitedXrefStreams.Add(offset);
        base.Z(offset);
        if (!this.hhx())
        {
            return false;
        }
        if (base.Z() != TokenKind.Number)
        {
            return false;
        }
        int streamObjectNumber = this.hii();
        if (!this.hhx())
        {
            return false;
        }
        if (base.Z() != TokenKind.Number)
        {
            return false;
        }
        int streamGeneration = this.hii();
        if (!this.hhx() || !global::D.Z(this.hia(), CalculatorTokenReader.bvt))
        {
            return false;
        }
        PdfStream xrefStream = this.ReadObject(new PdfIndirectObjectIdentifier(streamObjectNumber, streamGeneration)) as PdfStream;
        if (xrefStream == null || !DictionaryChain.GetEntryOrDefault<PdfName>(xrefStream.Dictionary, PdfName.Type, PdfName.Empty).Equals(PdfName.XRef))
        {
            return false;
        }
        // Only the first stream of the chain sets the trailer, and the deep clone keeps C separate
        // from that stream's dictionary.
        if (this.C == null)
        {
            this.C = (PdfDictionary)xrefStream.Dictionary.Clone(true);
        }
        int size = DictionaryChain.GetEntryOrDefault<PdfInteger>(xrefStream.Dictionary, PdfName.Size, PdfInteger.Zero2).Value;
        this.objectTable.haj(size);
        PdfArray sections = DictionaryChain.GetEntryResolved(xrefStream.Dictionary, PdfName.Index, true, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Array
        }) as PdfArray;
        // Without Index, one subsection covers objects 0 to Size minus 1.
        if (sections == null)
        {
            sections = PdfArray.Create<PdfInteger>(new PdfInteger[]
            {
                PdfInteger.Create(0),
                PdfInteger.Create(size)
            });
        }
        PdfArray widthArray = DictionaryChain.GetEntryResolved(xrefStream.Dictionary, PdfName.W, true, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Array
        }) as PdfArray;
        // A missing W makes the stream unusable; missing items inside W take PdfInteger.Zero2 as
        // their width.
        if (widthArray == null)
        {
            return false;
        }
        int[] widths = new int[3];
        for (int i = 0; i < 3; i++)
        {
            widths[i] = ObjectEnumerations.GetItemOrDefault<PdfInteger>(widthArray, i, PdfInteger.Zero2).Value;
        }
        // A missing Prev defaults to -1, which ends the chain after this stream.
        long previous = DictionaryChain.GetEntryOrDefault<PdfInteger>(xrefStream.Dictionary, PdfName.Prev, PdfInteger.Create(-1)).Value;
        using (Stream data = xrefStream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
        {
            // Index is read as pairs of first object number and count; a missing item takes
            // PdfInteger.Zero2.
            for (int j = 0; j < sections.Count; j += 2)
            {
                int objectNumber = ObjectEnumerations.GetItemOrDefault<PdfInteger>(sections, j, PdfInteger.Zero2).Value;
                int remaining = ObjectEnumerations.GetItemOrDefault<PdfInteger>(sections, j + 1, PdfInteger.Zero2).Value;
                this.objectTable.haj(objectNumber + remaining);
                while (remaining-- > 0)
                {
                    // With a zero-width first field the type stays 1. Each field is read
                    // big-endian, so with W [1 2 1] the bytes 01 00 0F 00 give type 1, offset 15,
                    // generation 0. Running out of data mid-entry returns false from the whole
                    // chain, leaving the entries already written for ReadCrossReference to
                    // discard.
                    int entryType = 1;
                    if (widths[0] > 0)
                    {
                        entryType = 0;
                        for (int k = 0; k < widths[0]; k++)
                        {
                            int nextByte = data.ReadByte();
                            if (nextByte == -1)
                            {
                                return false;
                            }
                            entryType = (entryType << 8) + (nextByte & 255);
                        }
                    }
                    long entryOffset = 0L;
                    for (int l = 0; l < widths[1]; l++)
                    {
                        int nextByte = data.ReadByte();
                        if (nextByte == -1)
                        {
                            return false;
                        }
                        entryOffset = (entryOffset << 8) + (long)(nextByte & 255);
                    }
                    int entryGeneration = 0;
                    for (int m = 0; m < widths[2]; m++)
                    {
                        int nextByte = data.ReadByte();
                        if (nextByte == -1)
                        {
                            return false;
                        }
                        entryGeneration = (entryGeneration << 8) + (nextByte & 255);
                    }
                    ObjectTable.ObjectEntry entry = this.objectTable[objectNumber];
                    PdfIndirectObject placeholder = null;
                    // As with tables, only an empty number or a placeholder is written, so entries
                    // from streams read earlier in the chain win over those read later.
                    if (entry == null || (entry.U && (placeholder = (entry.C as PdfIndirectObject)) != null))
                    {
                        if (entry == null)
                        {
                            entry = new ObjectTable.ObjectEntry();
                            this.objectTable[objectNumber] = entry;
                        }
                        entry.U = false;
                        // Type 0 keeps the two numbers with C null. Type 1 stores the offset and
                        // generation and reuses a placeholder with the same generation. Type 2
                        // sets y, keeps in Z the object number that LoadIndirectObject looks up as
                        // the containing stream and in u the index into its offsets, and always
                        // uses generation 0 for the object. Other types leave only U changed on
                        // the entry.
                        switch (entryType)
                        {
                            case 0:
                                entry.C = null;
                                entry.Z = entryOffset;
                                entry.u = entryGeneration;
                                break;
                            case 1:
                                entry.C = ((placeholder != null && placeholder.Id.GenerationNumber == entryGeneration) ? placeholder : new PdfIndirectObject(this.document, new PdfIndirectObjectIdentifier(objectNumber, entryGeneration), new Func<PdfIndirectObject, PdfBasicObject>(this.LoadIndirectObject)));
                                entry.Z = entryOffset;
                                entry.u = entryGeneration;
                                break;
                            case 2:
                                entry.C = ((placeholder != null && placeholder.Id.GenerationNumber == 0) ? placeholder : new PdfIndirectObject(this.document, new PdfIndirectObjectIdentifier(objectNumber, 0), new Func<PdfIndirectObject, PdfBasicObject>(this.LoadIndirectObject)));
                                entry.Z = entryOffset;
                                entry.u = entryGeneration;
                                entry.y = true;
                                break;
                        }
                    }
                    // The number advances for every decoded entry, including entries left
                    // untouched because they were already set.
                    objectNumber++;
                }
            }
        }
        if (previous == -1L || this.visitedXrefStreams.Contains(previous))
        {
            return true;
        }
        return this.ReadCrossReferenceStream(previous);
    }

    /// <summary>
    /// Replaces the whole table by scanning the file line by line from the start. Lines whose first
    /// bytes equal CalculatorTokenReader.t are parsed as a dictionary and kept as the trailer only
    /// when it contains Root; lines starting with an ASCII digit are tried as object headers
    /// through hid. The last qualifying trailer in the file wins, and if none is found an
    /// IOException is thrown.
    /// </summary>
    private void RebuildCrossReference()
    {
        this.C = null;
        this.objectTable.u();
        this.xrefOffset = 0L;
        base.Z(0L);
        // Created with 24; ReadLine drains and drops the rest of a line once line.Count reaches
        // line.hbb(), which is enough because each branch below parses again from lineStart.
        ByteBuffer line = new ByteBuffer(24);
        for (; ; )
        {
            long lineStart = this.hhz();
            line.Clear();
            if (!this.ReadLine(line, true))
            {
                break;
            }
            if (line.Count != 0)
            {
                // The first-byte test is a cheap filter before the full prefix comparison with
                // CalculatorTokenReader.t.
                if (line[0] == 116)
                {
                    if (line.Take(CalculatorTokenReader.t.Length).SequenceEqual(CalculatorTokenReader.t))
                    {
                        // One token is read by hhx after lineStart goes to base.Z, and the hhz
                        // value after it becomes lineStart; when parsing fails or the dictionary
                        // lacks Root, that value goes back to base.Z and the scan carries on from
                        // after the token.
                        base.Z(lineStart);
                        this.hhx();
                        lineStart = this.hhz();
                        try
                        {
                            PdfDictionary trailer = this.ReadObject(PdfIndirectObjectIdentifier.Undefined) as PdfDictionary;
                            if (trailer != null && trailer.ContainsKey(PdfName.Root))
                            {
                                this.C = trailer;
                            }
                            else
                            {
                                base.Z(lineStart);
                            }
                        }
                        catch
                        {
                            base.Z(lineStart);
                        }
                    }
                }
                else if (line[0] >= 48 && line[0] <= 57)
                {
                    // The next line's hhz value is saved before hid parses from lineStart, then
                    // handed back to base.Z, so the scan resumes at the next line however far hid
                    // read.
                    long nextLine = this.hhz();
                    base.Z(lineStart);
                    PdfIndirectObjectIdentifier identifier = this.hid();
                    base.Z(nextLine);
                    if (!identifier.Equals(PdfIndirectObjectIdentifier.Undefined))
                    {
                        this.objectTable.haj(identifier.ObjectNumber + 1);
                        ObjectTable.ObjectEntry existing = this.objectTable[identifier.ObjectNumber];
                        // A later header with an equal or higher generation replaces an earlier
                        // one: "7 0 obj" at 100 and again at 900 leaves offset 900 for object 7,
                        // while a lower generation keeps the earlier entry.
                        if (existing == null || existing.u <= identifier.GenerationNumber)
                        {
                            ObjectTable table = this.objectTable;
                            int objectNumber = identifier.ObjectNumber;
                            ObjectTable.ObjectEntry entry = new ObjectTable.ObjectEntry();
                            entry.Z = lineStart;
                            entry.u = identifier.GenerationNumber;
                            PdfIndirectObject indirectObject;
                            // A placeholder with the same generation keeps its PdfIndirectObject
                            // so existing references stay bound; in all other cases a new object
                            // is made, and the entry itself is always a fresh ObjectEntry with its
                            // other fields at their defaults.
                            if (existing == null || !existing.U || (indirectObject = (existing.C as PdfIndirectObject)) == null || indirectObject.Id.GenerationNumber != identifier.GenerationNumber)
                            {
                                indirectObject = new PdfIndirectObject(this.document, identifier, new Func<PdfIndirectObject, PdfBasicObject>(this.LoadIndirectObject));
                            }
                            entry.C = indirectObject;
                            table[objectNumber] = entry;
                        }
                    }
                }
            }
        }
        if (this.C == null)
        {
            throw new IOException(StringLookup.Z(-1718247820));
        }
    }

    /// <summary>
    /// Used when a stream's Length is missing, runs past the data, or is not followed by one of
    /// four expected strings. Reads lines from start until one begins with CalculatorTokenReader.D
    /// or CalculatorTokenReader.bvu and takes the distance to that line, subtracting a preceding
    /// carriage return and line feed; with neither found the result is 0. Example: start 1000 and a
    /// marker line at 1050 after CR LF gives 48.
    /// </summary>
    private int ComputeStreamLength(long start)
    {
        base.Z(start);
        int length = 0;
        long position;
        ByteBuffer line = new ByteBuffer(16);
        for (; ; )
        {
            position = this.hhz();
            line.Clear();
            if (!this.ReadLine(line, false))
            {
                break;
            }
            if (line.Take(CalculatorTokenReader.D.Length).SequenceEqual(CalculatorTokenReader.D))
            {
                length = (int)(position - start);
                break;
            }
            if (line.Take(CalculatorTokenReader.bvu.Length).SequenceEqual(CalculatorTokenReader.bvu))
            {
                // In the bvu case the 16 bytes before that line are searched, and a match moves
                // the end to it: bvu at 2000 with a match at index 10 of the bytes read from 1984
                // ends the data at 1994.
                base.Z(position - 16L);
                int index = this.hif(16).IndexOf(StringLookup.Z(-1718230970), StringComparison.Ordinal);
                if (index >= 0)
                {
                    position = position - 16L + (long)index;
                }
                length = (int)(position - start);
                break;
            }
        }
        base.Z(position - 2L);
        if (this.hhw() == 13)
        {
            length--;
        }
        base.Z(position - 1L);
        if (this.hhw() == 10)
        {
            length--;
        }
        // Math.Max keeps the result from going negative when the subtraction above goes below 0.
        return Math.Max(0, length);
    }

    /// <summary>
    /// Copies an object stream's decoded data into memory and wraps it in a child PdfParser that
    /// shares this parser's table and trailer. Reads N pairs of numbers and stores the second
    /// number of each plus First, in order, so the object at index k of the stream starts at
    /// offsets[k]. Example: First 40 and pairs "12 0 13 25" give offsets 40 and 65. A negative N,
    /// an N larger than the data length, or fewer than N parsable pairs throws an IOException.
    /// </summary>
    private PdfParser.ObjectStreamIndex ReadObjectStream(PdfStream stream)
    {
        int first = ((PdfInteger)DictionaryChain.GetEntryResolved(stream.Dictionary, PdfName.First, new PdfBasicObjectType[0])).Value;
        int count = ((PdfInteger)DictionaryChain.GetEntryResolved(stream.Dictionary, PdfName.N, new PdfBasicObjectType[0])).Value;
        PdfParser parser;
        using (Stream data = stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = new byte[4096];
            int read;
            while ((read = data.Read(buffer, 0, buffer.Length)) > 0)
            {
                memoryStream.Write(buffer, 0, read);
            }
            memoryStream.Seek(0L, SeekOrigin.Begin);
            if (count < 0 || (long)count > memoryStream.Length)
            {
                throw new IOException(StringLookup.Z(-1718247917));
            }
            parser = new PdfParser(memoryStream, this);
        }
        int[] offsets = new int[count];
        int index = 0;
        while (index < count)
        {
            // Each pair needs two number tokens; the first number of the pair is read but not
            // stored.
            if (!parser.hhx() || parser.Z() != TokenKind.Number || !parser.hhx() || parser.Z() != TokenKind.Number)
            {
                break;
            }
            offsets[index++] = parser.hii() + first;
        }
        if (index < count)
        {
            throw new IOException(StringLookup.Z(-1718247917));
        }
        return new PdfParser.ObjectStreamIndex
        {
            parser = parser,
            offsets = offsets
        };
    }

    /// <summary>
    /// Parses one object after ReadIndirectObjectHeader has folded any reference into a single
    /// Reference token. A dictionary followed by a token matching CalculatorTokenReader.b becomes a
    /// PdfStream; keywords matching k, p and m give true, false and null. An unmatched keyword or
    /// token kind returns null, which LoadIndirectObject turns into PdfBasicObject.Null.
    /// </summary>
    protected override PdfBasicObject ReadObject(PdfIndirectObjectIdentifier id)
    {
        this.ReadIndirectObjectHeader();
        switch (base.Z())
        {
            case TokenKind.DictionaryStart:
                {
                    PdfDictionary dictionary = base.Z(id);
                    long afterDictionary = this.hhz();
                    this.ReadIndirectObjectHeader();
                    if (base.Z() == TokenKind.Keyword && global::D.Z(this.hia(), CalculatorTokenReader.b))
                    {
                        // Spaces, tabs, NUL and form feed bytes are skipped; if the byte reached
                        // is not a line feed one more is read, and if that one is not a line feed
                        // either it goes to hig. So both CR LF and a lone LF end just before the
                        // data.
                        int current;
                        do
                        {
                            current = this.hhw();
                        }
                        while (current == 32 || current == 9 || current == 0 || current == 12);
                        if (current != 10)
                        {
                            current = this.hhw();
                        }
                        if (current != 10)
                        {
                            this.hig(current);
                        }
                        long dataStart = this.hhz();
                        PdfInteger lengthEntry = DictionaryChain.GetEntryResolved(dictionary, PdfName.Length, true, new PdfBasicObjectType[]
                        {
                            PdfBasicObjectType.Number
                        }) as PdfInteger;
                        bool computeLength;
                        // The declared Length is used only if it ends at least 20 bytes before
                        // base.u() and the 20 characters there start with one of four strings.
                        // Example: dataStart 500, Length 300 and base.u() 900 give 800, which is
                        // not past 880, so the text at 800 is checked.
                        if (lengthEntry != null)
                        {
                            if (lengthEntry.Value + dataStart > base.u() - 20L)
                            {
                                computeLength = true;
                            }
                            else
                            {
                                base.Z(dataStart + lengthEntry.Value);
                                string tail = this.hif(20);
                                computeLength = !tail.StartsWith(StringLookup.Z(-1718247888)) && !tail.StartsWith(StringLookup.Z(-1718247737)) && !tail.StartsWith(StringLookup.Z(-1718247723)) && !tail.StartsWith(StringLookup.Z(-1718230970));
                            }
                        }
                        else
                        {
                            computeLength = true;
                        }
                        int length = computeLength ? this.ComputeStreamLength(dataStart) : lengthEntry.Value;
                        base.Z(dataStart);
                        byte[] data = new byte[length];
                        this.Z(data, 0, length);
                        PdfStream stream = new PdfStream(dictionary);
                        // With a password encryption that has EncryptContent, data with no crypt
                        // filter or the StdCF filter goes through encryption.Encrypt after
                        // SetObjectIdentifier(id); other crypt filters keep the bytes as read.
                        PdfPasswordEncryption streamEncryption = this.encryption as PdfPasswordEncryption;
                        if (streamEncryption != null && (streamEncryption.Options & PdfEncryptionOptions.EncryptContent) == PdfEncryptionOptions.EncryptContent)
                        {
                            PdfCryptFilter cryptFilter = stream.Filters.FirstOrDefault(filter => filter is PdfCryptFilter) as PdfCryptFilter;
                            if (cryptFilter == null || cryptFilter.CryptFilterName == PdfCryptFilterName.StdCF)
                            {
                                this.encryption.SetObjectIdentifier(id);
                                data = this.encryption.Encrypt(data);
                            }
                        }
                        // The bytes are written in encoded state, so filters listed in the
                        // dictionary still apply when the stream is later opened decoded.
                        using (Stream output = stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Encoded))
                        {
                            output.Write(data, 0, data.Length);
                        }
                        return stream;
                    }
                    // Without the stream keyword, the hhz value taken right after the dictionary
                    // goes back to base.Z, so the token read to check for it is not consumed.
                    base.Z(afterDictionary);
                    return dictionary;
                }
            case TokenKind.ArrayStart:
                return this.hih(id);
            case TokenKind.Number:
                return PdfNumber.Parse(this.hib());
            case TokenKind.String:
                {
                    byte[] bytes;
                    PdfPasswordEncryption stringEncryption = this.encryption as PdfPasswordEncryption;
                    // Strings follow the same EncryptContent rule as streams, without any crypt
                    // filter check; the form is literal when this.v is true and hexadecimal
                    // otherwise.
                    if (stringEncryption != null && (stringEncryption.Options & PdfEncryptionOptions.EncryptContent) == PdfEncryptionOptions.EncryptContent)
                    {
                        this.encryption.SetObjectIdentifier(id);
                        bytes = this.encryption.Encrypt(this.hia());
                    }
                    else
                    {
                        bytes = this.hia();
                    }
                    return PdfString.CreateFromBytes(bytes, this.v ? PdfStringForm.Literal : PdfStringForm.Hexadecimal);
                }
            case TokenKind.Name:
                return PdfName.FromSlashBytes(this.hia());
            // An unknown number becomes a placeholder during the cross-reference pass and
            // PdfBasicObject.Null outside it, and an entry without a PdfIndirectObject also gives
            // Null. During the pass, a placeholder with a lower generation than the reference is
            // replaced by one for the higher generation. For entries that are not placeholders,
            // the object is returned only when the generations match.
            case TokenKind.Reference:
                {
                    ObjectTable.ObjectEntry entry = this.objectTable[this.referenceId.ObjectNumber];
                    if (entry == null)
                    {
                        if (!this.allowReferencePlaceholders)
                        {
                            return PdfBasicObject.Null;
                        }
                        // The number plus one goes to objectTable.haj before the new slot is
                        // written.
                        this.objectTable.haj(this.referenceId.ObjectNumber + 1);
                        PdfIndirectObject created = new PdfIndirectObject(this.document, this.referenceId, new Func<PdfIndirectObject, PdfBasicObject>(this.LoadIndirectObject));
                        this.objectTable[this.referenceId.ObjectNumber] = new ObjectTable.ObjectEntry
                        {
                            U = true,
                            C = created,
                            u = this.referenceId.GenerationNumber
                        };
                        return created;
                    }
                    PdfIndirectObject existing = entry.C as PdfIndirectObject;
                    if (existing == null)
                    {
                        return PdfBasicObject.Null;
                    }
                    if (this.allowReferencePlaceholders && entry.U)
                    {
                        if (existing.Id.GenerationNumber < this.referenceId.GenerationNumber)
                        {
                            PdfIndirectObject replacement = new PdfIndirectObject(this.document, this.referenceId, new Func<PdfIndirectObject, PdfBasicObject>(this.LoadIndirectObject));
                            entry.C = replacement;
                            return replacement;
                        }
                    }
                    else if (existing.Id.GenerationNumber == this.referenceId.GenerationNumber)
                    {
                        return existing;
                    }
                    return PdfBasicObject.Null;
                }
            case TokenKind.Invalid:
                // Invalid tokens throw an IOException.
                throw new IOException(StringLookup.Z(-1718247708));
            case TokenKind.Keyword:
                if (global::D.Z(this.hia(), CalculatorTokenReader.k))
                {
                    return PdfBoolean.True;
                }
                if (global::D.Z(this.hia(), CalculatorTokenReader.p))
                {
                    return PdfBoolean.False;
                }
                if (global::D.Z(this.hia(), CalculatorTokenReader.m))
                {
                    return PdfBasicObject.Null;
                }
                return null;
            default:
                return null;
        }
    }

    /// <summary>
    /// Reads tokens, skipping comments, and folds number, number, then a keyword matching
    /// CalculatorTokenReader.bvv into one Reference token with its numbers stored in referenceId. A
    /// first non-comment token that is not a number returns at once as the current token. With one
    /// or two numbers only, the hhz value saved after the first number goes back to base.Z, the
    /// kind becomes Number and this.Z restores its bytes, so callers see a plain number. Returns
    /// false only when hhx fails before any non-comment token.
    /// </summary>
    public override bool ReadIndirectObjectHeader()
    {
        int state = 0;
        byte[] objectNumberBytes = null;
        byte[] generationBytes = null;
        long position = 0L;
        while (this.hhx())
        {
            if (base.Z() != TokenKind.Comment)
            {
                switch (state)
                {
                    case 0:
                        if (base.Z() != TokenKind.Number)
                        {
                            return true;
                        }
                        position = this.hhz();
                        objectNumberBytes = this.hia();
                        state++;
                        break;
                    case 1:
                        if (base.Z() != TokenKind.Number)
                        {
                            base.Z(position);
                            base.Z(TokenKind.Number);
                            this.Z(objectNumberBytes);
                            return true;
                        }
                        generationBytes = this.hia();
                        state++;
                        break;
                    default:
                        if (base.Z() != TokenKind.Keyword || !global::D.Z(this.hia(), CalculatorTokenReader.bvv))
                        {
                            base.Z(position);
                            base.Z(TokenKind.Number);
                            this.Z(objectNumberBytes);
                            return true;
                        }
                        base.Z(TokenKind.Reference);
                        try
                        {
                            // Both numbers are parsed as text in the PDFDoc encoding with
                            // int.Parse; if either fails, for instance on a value too large for
                            // int, the identifier becomes object 0, generation 65535.
                            this.referenceId = new PdfIndirectObjectIdentifier(int.Parse(PdfEncodingExtensions.GetString(PdfEncoding.PDFDoc, objectNumberBytes)), int.Parse(PdfEncodingExtensions.GetString(PdfEncoding.PDFDoc, generationBytes)));
                        }
                        catch
                        {
                            this.referenceId = new PdfIndirectObjectIdentifier(0, 65535);
                        }
                        return true;
                }
            }
        }
        if (state > 0)
        {
            base.Z(position);
            base.Z(TokenKind.Number);
            this.Z(objectNumberBytes);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Serves as the loader for every PdfIndirectObject created here. For entries with y set, Z
    /// names the object stream's entry and u the index into its offsets; the first use parses the
    /// stream and stores the ObjectStreamIndex in that entry's C for later calls. Other entries are
    /// read at offset Z once hid confirms the identifier there; a mismatch, a missing entry or a
    /// null parse gives PdfBasicObject.Null.
    /// </summary>
    private PdfBasicObject LoadIndirectObject(PdfIndirectObject indirectObject)
    {
        ObjectTable.ObjectEntry entry = this.objectTable[indirectObject.Id.ObjectNumber];
        if (entry == null || !(entry.C is PdfIndirectObject))
        {
            return PdfBasicObject.Null;
        }
        if (entry.y)
        {
            ObjectTable.ObjectEntry streamEntry = this.objectTable[(int)entry.Z];
            if (streamEntry == null)
            {
                return PdfBasicObject.Null;
            }
            PdfIndirectObject streamObject = streamEntry.C as PdfIndirectObject;
            PdfParser.ObjectStreamIndex index;
            if (streamObject != null)
            {
                index = this.ReadObjectStream((PdfStream)streamObject.Value);
                streamEntry.C = index;
            }
            else
            {
                PdfParser.ObjectStreamIndex cachedIndex = streamEntry.C as PdfParser.ObjectStreamIndex;
                if (cachedIndex == null)
                {
                    return PdfBasicObject.Null;
                }
                index = cachedIndex;
            }
            // An index past the stored offsets gives Null, e.g. u of 3 when the stream listed only
            // 3 objects.
            if (entry.u >= index.offsets.Length)
            {
                return PdfBasicObject.Null;
            }
            index.parser.Z((long)index.offsets[entry.u]);
            // The child parser is moved to the object's start and reads it with an undefined
            // identifier.
            return index.parser.ReadObject(PdfIndirectObjectIdentifier.Undefined);
        }
        else
        {
            base.Z(entry.Z);
            PdfIndirectObjectIdentifier identifier = this.hid();
            if (!identifier.Equals(indirectObject.Id))
            {
                return PdfBasicObject.Null;
            }
            return this.ReadObject(indirectObject.Id) ?? PdfBasicObject.Null;
        }
    }

    /// <summary>
    /// Finds the header within the first 1024 characters, records its index in E and resolves the
    /// version, then reads or rebuilds the cross-reference data. Encryption is created from the
    /// trailer's Encrypt dictionary with the first ID string, or the bytes of Guid.Empty when there
    /// is none. The document is assembled through DocumentBuilder, and its dictionary receives
    /// Root, plus Info and ID when the trailer has them.
    /// </summary>
    public PdfDocument Load()
    {
        base.Z(0L);
        string header = this.hif(1024);
        int headerIndex = header.IndexOf(StringLookup.Z(-1718227016));
        if (headerIndex < 0)
        {
            throw new IOException(StringLookup.Z(-1718247802));
        }
        this.E = headerIndex;
        PdfVersion pdfVersion;
        // Example: a header match at index 3 takes the version key from indices 8 to 10.
        if (!PdfParser.VersionMap.TryGetValue(header.Substring(headerIndex + 5, 3), out pdfVersion))
        {
            throw new IOException(StringLookup.Z(-1718247774));
        }
        this.document = new PdfDocument();
        // The Info entry of the new document is removed so that only the file's own Info, if
        // present, is set below.
        this.document.GetDictionary().Remove(PdfName.Info);
        try
        {
            this.ReadCrossReference();
        }
        catch
        {
            // Any failure of the normal read, including from the table fallback, leads to a full
            // rebuild only when RebuildXrefIfCorrupted is set; otherwise the exception is rethrown
            // as is.
            if (!this.loadOptions.RebuildXrefIfCorrupted)
            {
                throw;
            }
            try
            {
                // Placeholders are allowed during the rebuild as well, and the finally block
                // clears the flag and calls objectTable.hak however the rebuild ends.
                this.allowReferencePlaceholders = true;
                this.RebuildCrossReference();
            }
            finally
            {
                this.allowReferencePlaceholders = false;
                this.objectTable.hak();
            }
        }
        // C now holds the trailer from the table pass, the first cross-reference stream, or the
        // rebuild scan.
        PdfDictionary encryptDictionary = DictionaryChain.GetEntryResolved(this.C, PdfName.Encrypt, true, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Dictionary
        }) as PdfDictionary;
        if (encryptDictionary != null)
        {
            PdfArray ids = (PdfArray)DictionaryChain.GetEntryResolved(this.C, PdfName.ID, true, new PdfBasicObjectType[]
            {
                PdfBasicObjectType.Array
            });
            PdfString firstId = null;
            if (ids != null)
            {
                firstId = ObjectEnumerations.GetResolvedItem(ids, 0, true, new PdfBasicObjectType[]
                {
                    PdfBasicObjectType.String
                }) as PdfString;
            }
            this.encryption = PdfEncryption.Create(encryptDictionary, this.loadOptions, firstId != null ? firstId.ToArray() : Guid.Empty.ToByteArray());
            // With AuthorizationOnDocumentOpen set, encryption.Reset is called right after
            // creation rather than later.
            if (this.encryption != null && this.loadOptions.AuthorizationOnDocumentOpen)
            {
                this.encryption.Reset();
            }
        }
        // The builder receives the value from hhy, the header offset E, the version, the shared
        // object table, xrefOffset and the encryption before SetDocumentCore takes it.
        DocumentBuilder builder = new DocumentBuilder();
        builder.Z(this.hhy());
        builder.Z(this.E);
        builder.Z(pdfVersion);
        builder.Z(this.objectTable);
        builder.u(this.xrefOffset);
        builder.Z(this.encryption);
        this.document.SetDocumentCore(builder);
        // Saving reuses the loaded encryption and the kind of cross-reference data that was read.
        this.document.SaveOptions = new PdfSaveOptions
        {
            Encryption = this.encryption,
            CrossReferenceType = this.crossReferenceType
        };
        PdfDictionary dictionary = this.document.GetDictionary();
        // Root must be an indirect object here; the cast throws for any other value.
        dictionary[PdfName.Root] = (PdfIndirectObject)this.C[PdfName.Root];
        PdfBasicObject info;
        if (this.C.TryGetValue(PdfName.Info, out info))
        {
            // Direct Info and ID values are cloned with Clone(false) instead of being shared with
            // the trailer, while indirect ones are assigned as they are.
            dictionary[PdfName.Info] = ((info is PdfIndirectObject) ? info : ((PdfDictionary)info).Clone(false));
        }
        PdfBasicObject id;
        if (this.C.TryGetValue(PdfName.ID, out id))
        {
            dictionary[PdfName.ID] = ((id is PdfIndirectObject) ? id : ((PdfArray)id).Clone(false));
        }
        return this.document;
    }

    /// <summary>
    /// Stored in an object stream's table entry after first use; offsets[k] is where the object at
    /// index k starts in the decoded data that parser reads.
    /// </summary>
    private sealed class ObjectStreamIndex
    {
        public PdfParser parser;

        public int[] offsets;
    }
}
