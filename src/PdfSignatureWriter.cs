/*
 * Completes a PDF digital signature after the document has been written. It locates the signature
 * dictionary's bytes in the output stream, sets /ByteRange to cover the whole file except the hex
 * /Contents string, asks the signer for a signature and writes it as hex digits into the space
 * reserved in /Contents. The reserved space is found in one of three ways: scanning the written
 * object, patching an encrypted object in place, or rewriting the dictionary unencrypted with
 * space padding. All stream offsets are kept relative to builder.gwl(), which is added back on
 * every seek.
 */
using System;
using System.IO;
using System.Linq;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Objects;

internal sealed class PdfSignatureWriter
{
    readonly PdfSigner signer;

    readonly PdfSignatureField signatureField;

    readonly bool useExistingContents;

    public PdfSignatureWriter(PdfSigner signer, PdfSignatureField signatureField, bool useExistingContents)
    {
        this.useExistingContents = useExistingContents;
        this.signer = signer;
        this.signatureField = signatureField;
    }

    public PdfSigner GetSigner()
    {
        return this.signer;
    }

    public PdfSignatureField GetSignatureField()
    {
        return this.signatureField;
    }

    public void Sign(DocumentBuilder builder)
    {
        if (builder == null)
        {
            throw ExceptionFactory.hgs();
        }

        // The field must already hold a signature whose dictionary was written as an indirect
        // object; otherwise there is no byte offset to patch.
        PdfSignature signature = this.GetSignatureField().Value;
        if (signature == null)
        {
            throw new InvalidOperationException(StringLookup.Z(-1718248126));
        }

        PdfDictionary dictionary = signature.GetDictionary();
        if (dictionary.Indirect == null)
        {
            throw new InvalidOperationException(StringLookup.Z(-1718248164));
        }

        long objectOffset;
        {
            // The cross-reference entry for the dictionary's object number gives its offset. The
            // reference comparison ensures that the entry's object is this very dictionary and not
            // another object.
            ObjectTable.ObjectEntry xrefEntry = builder.gwn()[dictionary.Indirect.Id.ObjectNumber];
            if ((object)((PdfIndirectObject)xrefEntry.C).Value != dictionary)
            {
                throw new InvalidOperationException(StringLookup.Z(-1718248069));
            }

            objectOffset = xrefEntry.Z;
        }

        long contentsOffset = 0L;
        byte[] signatureBytes;
        if (this.useExistingContents)
        {
            // Existing-contents path: the written object is re-tokenized from its offset to find
            // where the hex string starts. /ByteRange is not rewritten here, and the signature is
            // computed over the stream OpenSignedDataStream returns.
            contentsOffset = new ContentsOffsetScanner(builder.Z(), objectOffset).FindContentsOffset();
            // -1 from the scanner means no /Contents hex string was found in the top-level
            // dictionary.
            if (contentsOffset == -1L)
            {
                throw new InvalidOperationException(StringLookup.Z(-1718247969));
            }

            signatureBytes = this.GetSigner().ComputeSignature(signature.OpenSignedDataStream());
        }
        else if (builder.GetEncryption() != null)
        {
            // The serializer wrote the other strings encrypted, and AES gives them a new length on
            // every write, so the object is patched in place: /Contents, which is never encrypted,
            // and /ByteRange are overwritten and padded with spaces to the length they had.
            Stream stream = builder.Z();
            // written holds every byte from the object's start to the end of the stream, so
            // indexes into it are relative to objectOffset.
            byte[] written = new byte[stream.Length - builder.gwl() - objectOffset];
            stream.Seek(objectOffset + builder.gwl(), SeekOrigin.Begin);
            stream.ReadExactly(written, 0, written.Length);
            // "/Contents<" is 10 bytes long, so contentsOffset lands on the first hex digit.
            contentsOffset = objectOffset + IndexOf(written, "/Contents<") + 10L;
            long contentsEnd = contentsOffset + signature.ContentsLength * 2 + 1L;
            byte[] contents = Enumerable.Repeat((byte)'0', signature.ContentsLength * 2).Append((byte)'>').ToArray();
            // The old hex string runs from the first digit through the first '>' after it. It is
            // replaced by 2 × ContentsLength zero digits and '>', and any shorter replacement is
            // space padded by Overwrite.
            Overwrite(stream, builder.gwl(), contentsOffset, contents, Array.IndexOf(written, (byte)'>', (int)(contentsOffset - objectOffset)) + 1 - (int)(contentsOffset - objectOffset));
            // The two ranges skip the '<', the digits and the '>'. For example, with
            // contentsOffset 1000 and ContentsLength 4096, contentsEnd is 1000 + 8192 + 1 = 9193
            // and the array is [0, 999, 9193, length − 9193].
            long[] byteRange = new long[] { 0L, contentsOffset - 1L, contentsEnd, stream.Length - builder.gwl() - contentsEnd };
            PdfArray byteRangeArray = PdfArray.Create<PdfInteger>(byteRange.Select(value => PdfInteger.Create((int)value)));
            dictionary[PdfName.ByteRange] = byteRangeArray;
            using (var memoryStream = new MemoryStream())
            {
                byteRangeArray.WriteTo(new BitUnpacker(memoryStream));
                // "/ByteRange" is 10 bytes long, so arrayStart points at '['. The old array runs
                // through its first ']' and is overwritten by the newly serialized array.
                int arrayStart = IndexOf(written, "/ByteRange[") + 10;
                Overwrite(stream, builder.gwl(), objectOffset + arrayStart, memoryStream.ToArray(), Array.IndexOf(written, (byte)']', arrayStart) + 1 - arrayStart);
            }
            builder.gwq();
            signatureBytes = this.GetSigner().ComputeSignature(new XV(stream, builder.gwl(), byteRange));
        }
        else
        {
            // Unencrypted path: the object is rewritten from its header at objectOffset with the
            // object number, the generation number and PdfName.d, followed by the dictionary
            // entries.
            builder.Z().Seek(objectOffset + builder.gwl(), SeekOrigin.Begin);
            var writer = new BitUnpacker(builder.Z());
            int number = dictionary.Indirect.Id.ObjectNumber;
            writer.Z(number.ToString());
            writer.Z();
            number = dictionary.Indirect.Id.GenerationNumber;
            writer.Z(number.ToString());
            writer.Z();
            PdfName.d.WriteTo(writer);
            writer.AOFgZ(false);
            writer.u();
            // paddingLength first records the serialized size of the old /ByteRange value. It
            // stays -1 when the dictionary has no /ByteRange, which throws below because the size
            // of the reserved space would be unknown.
            long paddingLength = -1L;

            // /ByteRange is skipped in the loop and written after every other entry, because its
            // numbers depend on where /Contents lands.
            foreach (PdfDictionaryEntry item in dictionary)
            {
                if (item.Key.Equals(PdfName.ByteRange))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        item.Value.WriteTo(new BitUnpacker(memoryStream));
                        paddingLength = memoryStream.Length;
                    }
                    continue;
                }

                item.Key.WriteTo(writer);
                if (!item.Value.IsIndirectTarget())
                {
                    writer.Z();
                }

                if (item.Key.Equals(PdfName.Contents))
                {
                    // The stream position is taken just before the value is written; adding 1 for
                    // the leading '<' gives the first hex digit, relative to gwl().
                    contentsOffset = builder.Z().Position - builder.gwl() + 1L;
                }

                item.Value.WriteTo(writer);
            }

            if (paddingLength == -1L)
            {
                throw new InvalidOperationException(StringLookup.Z(-1718248025));
            }

            long contentsEnd = contentsOffset + signature.ContentsLength * 2 + 1L;
            // This is the same layout as on the encrypted path: the ranges cover everything before
            // '<' and everything after '>'.
            long[] byteRange = new long[]
            {
                0L,
                contentsOffset - 1L,
                contentsEnd,
                builder.Z().Length - builder.gwl() - contentsEnd
            };

            PdfArray byteRangeArray = PdfArray.Create<PdfInteger>(byteRange.Select(value => PdfInteger.Create((int)value)));

            dictionary[PdfName.ByteRange] = byteRangeArray;
            PdfName.ByteRange.WriteTo(writer);
            using (var memoryStream = new MemoryStream())
            {
                byteRangeArray.WriteTo(new BitUnpacker(memoryStream));
                // paddingLength becomes the old size minus the new size. For example, an old value
                // of 30 bytes and a new one of 24 leaves 6 spaces, written after writer.C(), so
                // the dictionary keeps its length.
                paddingLength -= memoryStream.Length;
                writer.Z(memoryStream.ToArray());
            }

            writer.C();
            writer.Z(Enumerable.Repeat<byte>(32, (int)paddingLength));
            builder.gwq();
            signatureBytes = this.GetSigner().ComputeSignature(new XV(builder.Z(), builder.gwl(), byteRange));
        }

        // Each signature byte takes two hex digits of the 2 × ContentsLength reserved, so the
        // signature may be at most ContentsLength bytes.
        if (signatureBytes.Length > signature.ContentsLength)
        {
            throw new InvalidOperationException(StringLookup.Z(-1718248338));
        }

        builder.Z().Seek(contentsOffset + builder.gwl(), SeekOrigin.Begin);
        // Each byte is written high nibble first, then low nibble, each through BitUnpacker.Z; for
        // example, 0xA7 is written as the digits for 10, then 7. Digits beyond the signature keep
        // what was already in the stream.
        foreach (byte value in signatureBytes)
        {
            builder.Z().WriteByte(BitUnpacker.Z(value >> 4 & 15));
            builder.Z().WriteByte(BitUnpacker.Z(value & 15));
        }

        builder.gwq();
        // The in-memory dictionary is updated to match the bytes just written, with the zeros
        // that are left of the reserved space.
        dictionary[PdfName.Contents] = PdfString.CreateFromBytes(signatureBytes.Concat(new byte[signature.ContentsLength - signatureBytes.Length]).ToArray(), PdfStringForm.Hexadecimal);
        dictionary.Indirect.SetCleared(false);
        signature.LoadContent();
    }

    /// <summary>
    /// Checks every start position in order and returns the first index where the ASCII bytes of
    /// text occur; it throws instead of returning -1 when there is no match.
    /// </summary>
    static int IndexOf(byte[] data, string text)
    {
        byte[] pattern = System.Text.Encoding.ASCII.GetBytes(text);
        for (int i = 0; i + pattern.Length <= data.Length; i++)
        {
            if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern))
            {
                return i;
            }
        }
        throw new InvalidOperationException(StringLookup.Z(-1718247969));
    }

    /// <summary>
    /// Writes the bytes at the offset and fills the rest of the old value's length with spaces.
    /// </summary>
    static void Overwrite(Stream stream, long baseOffset, long offset, byte[] value, int oldLength)
    {
        stream.Seek(baseOffset + offset, SeekOrigin.Begin);
        stream.Write(value, 0, value.Length);
        for (int i = value.Length; i < oldLength; i++)
        {
            stream.WriteByte(32);
        }
    }

    /// <summary>
    /// A tokenizer placed at the object's offset that finds the start of the /Contents hex string.
    /// NOFgZ returns null for every identifier it is given.
    /// </summary>
    sealed class ContentsOffsetScanner : CalculatorTokenReader
    {
        public ContentsOffsetScanner(Stream stream, long offset) : base(stream)
        {
            this.Z(offset);
        }

        protected override PdfBasicObject NOFgZ(PdfIndirectObjectIdentifier id)
        {
            return null;
        }

        public long FindContentsOffset()
        {
            // depth counts open dictionaries, so only a /Contents key at depth 1 counts, not one
            // inside a nested dictionary. Closing the outer dictionary or running out of tokens
            // returns -1.
            int depth = 0;
            while (NOFgu())
            {
                if (base.Z() == TokenKind.DictionaryStart)
                {
                    depth++;
                }
                else if (base.Z() == TokenKind.DictionaryEnd)
                {
                    depth--;
                    if (depth <= 0)
                    {
                        return -1L;
                    }
                }
                else if (depth == 1 && base.Z() == TokenKind.Name && global::D.Z(this.hia(), PdfName.Contents.GetBytes()))
                {
                    int next;
                    // Characters for which CalculatorTokenReader.Z(next, true) holds are skipped.
                    // A value that then starts with anything but '<', or hits end of input,
                    // returns -1.
                    do
                    {
                        next = this.hhw();
                    }
                    while (next != -1 && CalculatorTokenReader.Z(next, true));
                    if (next != '<')
                    {
                        return -1L;
                    }
                    return this.hhz();
                }
            }
            return -1L;
        }
    }
}
