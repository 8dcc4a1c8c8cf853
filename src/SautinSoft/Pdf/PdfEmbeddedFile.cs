/*
 * Wraps the dictionary of an embedded-file stream. MediaType maps to its Subtype name, while
 * CheckSum, Size and the two dates map to entries of its Params sub-dictionary. Reads return null
 * when Params or the entry is absent. Writes create Params on demand, and a null value removes the
 * entry without creating Params. File content is read and written in decoded form through the
 * attached stream. Wrappers come from FromDictionary, which reuses an existing one, or from
 * CreateEmbeddedFile, which builds a new indirect stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
    public partial class PdfEmbeddedFile : PdfObject
    {
        private readonly PdfDictionary dictionary;

        private PdfEmbeddedFile(PdfDictionary dictionary)
        {
            this.dictionary = dictionary;
            // Ties the dictionary to this wrapper, so FromDictionary returns this same instance.
            this.dictionary.SetOwner(this);
        }

        internal override PdfBasicCollection GetCollection() => (dictionary);

        /// <summary>
        /// Resolves Params through indirect references on each call, so a Params dictionary created
        /// by a setter is seen by the next call; null means none is present.
        /// </summary>
        private PdfDictionary GetParameters()
        {
            var fileDictionary = dictionary;

            return ((PdfDictionary)DictionaryChain.GetEntryResolved(fileDictionary, PdfName.Params, true, new PdfBasicObjectType[]
            {
                PdfBasicObjectType.Dictionary
            }));
        }

        public byte[] CheckSum
        {
            get
            {
                var parameters = this.GetParameters();
                var checkSum = (parameters == null ? null : DictionaryChain.GetEntryResolved(parameters, PdfName.CheckSum, true, new PdfBasicObjectType[]
                {
                    PdfBasicObjectType.String
                })) as PdfString;
                if (checkSum == null)
                {
                    return null;
                }
                // Returns a copy of the raw bytes, so a caller who changes the array leaves the
                // stored string unchanged.
                return (byte[])checkSum.GetRawBytes().Clone();
            }
            set
            {
                if (value == null)
                {
                    this.GetParameters()?.Remove(PdfName.CheckSum);
                    return;
                }
                // Params is created before the checksum is written, and the value is stored as a
                // hexadecimal string.
                if (this.GetParameters() == null)
                {
                    dictionary[PdfName.Params] = PdfDictionary.Create();
                }

                this.GetParameters()[PdfName.CheckSum] = PdfString.CreateFromBytes(value, PdfStringForm.Hexadecimal);
            }
        }

        public int CompressedSize
        {
            get
            {
                // Taken from the attached stream, not from the Size entry in Params.
                return dictionary.Stream.Length;
            }
        }

        public DateTimeOffset? CreationDate
        {
            get
            {
                var parameters = this.GetParameters();
                var creationDate = (parameters == null ? null : DictionaryChain.GetEntryResolved(parameters, PdfName.CreationDate, true, new PdfBasicObjectType[]
                {
                    PdfBasicObjectType.String
                })) as PdfString;
                if (creationDate == null)
                {
                    return null;
                }
                return creationDate.ToDateTimeOffset();
            }
            set
            {
                // Only null removes the date; Params itself stays even if this was its last entry.
                if (!value.HasValue)
                {
                    this.GetParameters()?.Remove(PdfName.CreationDate);
                    return;
                }
                if (this.GetParameters() == null)
                {
                    dictionary[PdfName.Params] = PdfDictionary.Create();
                }
                this.GetParameters()[PdfName.CreationDate] = PdfString.Create(value.Value);
            }
        }

        public string MediaType
        {
            get
            {
                // Subtype must resolve to a name; any other type reads as null.
                var subtype = (DictionaryChain.GetEntryResolved(dictionary, PdfName.Subtype, true, new PdfBasicObjectType[]
                {
                    PdfBasicObjectType.Name
                }) as PdfName);
                if (subtype == null)
                {
                    return null;
                }
                return subtype.ToText();
            }
            set
            {
                // Only null removes Subtype; an empty string is still written as a name.
                if (value == null)
                {
                    dictionary.Remove(PdfName.Subtype);
                    return;
                }
                dictionary[PdfName.Subtype] = PdfName.Create((value));
            }
        }

        public DateTimeOffset? ModificationDate
        {
            get
            {
                var parameters = this.GetParameters();
                var modificationDate = (parameters == null ? null : DictionaryChain.GetEntryResolved(parameters, PdfName.ModDate, true, new PdfBasicObjectType[]
                {
                    PdfBasicObjectType.String
                })) as PdfString;
                if (modificationDate == null)
                {
                    return null;
                }
                return modificationDate.ToDateTimeOffset();
            }
            set
            {
                if (!value.HasValue)
                {
                    this.GetParameters()?.Remove(PdfName.ModDate);
                    return;
                }
                if (this.GetParameters() == null)
                {
                    dictionary[PdfName.Params] = PdfDictionary.Create();
                }
                this.GetParameters()[PdfName.ModDate] = PdfString.Create(value.Value);
            }
        }

        public int? Size
        {
            get
            {
                var parameters = this.GetParameters();
                // Requested as a number but kept only if it is a PdfInteger; any other numeric
                // object reads as null.
                var size = (parameters == null ? null : DictionaryChain.GetEntryResolved(parameters, PdfName.Size, true, new PdfBasicObjectType[]
                {
                    PdfBasicObjectType.Number
                })) as PdfInteger;
                if (size == null)
                {
                    return null;
                }
                return new int?(size.Value);
            }
            set
            {
                if (value == null)
                {
                    this.GetParameters()?.Remove(PdfName.Size);
                    return;
                }
                if (this.GetParameters() == null)
                {
                    dictionary[PdfName.Params] = PdfDictionary.Create();
                }

                this.GetParameters()[PdfName.Size] = PdfInteger.Create(value.Value);
            }
        }

        /// <summary>
        /// Returns the decoded content, with the stream's filters undone.
        /// </summary>
        public Stream OpenRead() => dictionary.Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded);

        public Stream OpenWrite(bool compress = true)
        {
            // The write stream is opened before the filter list is changed, and data written to it
            // is decoded content.
            var stream = dictionary.Stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded);
            // Existing filters are dropped, so the content ends up either uncompressed or
            // FlateDecode-encoded, never under an earlier filter chain.
            dictionary.Stream.Filters.Clear();
            if (compress)
            {
                dictionary.Stream.Filters.AddFilter(PdfFilterType.FlateDecode);
            }
            return stream;
        }

        internal static PdfEmbeddedFile FromDictionary(PdfDictionary dictionary)
        {
            // GetOrCreate returns the wrapper that already owns this dictionary, or builds one
            // whose constructor registers itself as owner.
            return dictionary.GetOrCreate(() => new PdfEmbeddedFile((dictionary)));
        }

        internal static PdfEmbeddedFile CreateEmbeddedFile()
        {
            var stream = PdfStream.Create();
            ((PdfBasicContainer)stream).MakeIndirect(true);
            var streamDictionary = stream.Dictionary;
            // Sets Type to EmbeddedFile; Params and Subtype stay absent until their setters run.
            streamDictionary[PdfName.Type] = PdfName.EmbeddedFile;
            return (new PdfEmbeddedFile(streamDictionary));
        }
    }
}
