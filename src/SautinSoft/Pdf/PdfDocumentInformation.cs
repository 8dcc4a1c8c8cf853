/*
 * Reads and writes the metadata strings and dates kept in the Info dictionary, which is referenced
 * from the document's own dictionary. Every getter resolves Info again through GetCollection and
 * returns null when Info or the key is missing or has the wrong type. Every setter removes its key
 * on null input, or on empty input for text. Otherwise it first creates Info through
 * GetBasicCollection if Info is absent, then writes the key, so Info appears only when something
 * is set. Clear drops the whole Info entry.
 */
using System;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
    public sealed class PdfDocumentInformation : PdfObject
    {
        /// <summary>
        /// The owning document; no metadata is cached here, so changes made elsewhere to Info are
        /// seen at once.
        /// </summary>
        private readonly PdfDocument document;

        internal PdfDocumentInformation(PdfDocument document) => this.document = document;

        internal override PdfBasicCollection GetCollection()
        {
            var documentDictionary = this.document.GetDictionary();

            // Resolves an indirect Info entry; the callers below treat a null result as Info being
            // absent.
            return (PdfDictionary) DictionaryChain.GetEntryResolved(documentDictionary, PdfName.Info, true, PdfBasicObjectType.Dictionary);
        }

        internal override PdfBasicCollection GetBasicCollection()
        {
            var info = PdfDictionary.Create();

            var documentDictionary = this.document.GetDictionary();

            // The new dictionary is stored as an indirect object under Info, replacing any
            // existing entry, and is returned so it can be filled directly.
            documentDictionary[PdfName.Info] = info.MakeIndirect(true);

            return info;
        }

        public string Author
        {
            get
            {
                // Both Info and the Author entry are resolved through indirect references, and
                // only a string value counts; any other type reads as null.
                if (this.GetCollection() is PdfDictionary info && DictionaryChain.GetEntryResolved(info, PdfName.Author, true, PdfBasicObjectType.String) is PdfString entry)
                {
                    return entry.ToString();
                }

                return null;
            }
            set
            {
                // Null or empty text removes the key and does nothing when Info does not exist, so
                // clearing a value never creates Info.
                if (string.IsNullOrEmpty(value))
                {
                    (this.GetCollection() as PdfDictionary)?.Remove(PdfName.Author);
                    return;
                }
                var info = this.GetCollection();
                if (info == null)
                {
                    // Called only to create and attach Info; its return value is discarded, and
                    // the write below goes through GetDictionary.
                    this.GetBasicCollection();
                }
                this.GetDictionary()[PdfName.Author] = PdfString.Create(value);
            }
        }

        public DateTimeOffset? CreationDate
        {
            get
            {
                if (this.GetCollection() is PdfDictionary info && DictionaryChain.GetEntryResolved(info, PdfName.CreationDate, true, PdfBasicObjectType.String) is PdfString entry)
                {
                    // The stored date string is converted with PdfString.ToDateTimeOffset; a
                    // missing entry reads as null.
                    return entry.ToDateTimeOffset();
                }

                return null;
            }
            set
            {
                // Only a null value removes the date; unlike the text properties, there is no
                // empty case.
                if (!value.HasValue)
                {
                    (this.GetCollection() as PdfDictionary)?.Remove(PdfName.CreationDate);
                    return;
                }
                var info = this.GetCollection();
                if (info == null)
                {
                    this.GetBasicCollection();
                }
                // Uses the DateTimeOffset overload of PdfString.Create to build the stored date
                // string.
                this.GetDictionary()[PdfName.CreationDate] = PdfString.Create(value.Value);
            }
        }

        public string Creator
        {
            get
            {
                // Same pattern as Author, keyed by Creator.
                if (this.GetCollection() is PdfDictionary info && DictionaryChain.GetEntryResolved(info, PdfName.Creator, true, PdfBasicObjectType.String) is PdfString entry)
                {
                    return entry.ToString();
                }

                return null;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    (this.GetCollection() as PdfDictionary)?.Remove(PdfName.Creator);
                    return;
                }
                var info = this.GetCollection();
                if (info == null)
                {
                    this.GetBasicCollection();
                }
                this.GetDictionary()[PdfName.Creator] = PdfString.Create(value);
            }
        }

        public string Keywords
        {
            get
            {
                // Same pattern as Author, keyed by Keywords; the whole value is kept as one
                // string.
                if (this.GetCollection() is PdfDictionary info && DictionaryChain.GetEntryResolved(info, PdfName.Keywords, true, PdfBasicObjectType.String) is PdfString entry)
                {
                    return entry.ToString();
                }

                return null;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    (this.GetCollection() as PdfDictionary)?.Remove(PdfName.Keywords);
                    return;
                }
                var info = this.GetCollection();
                if (info == null)
                {
                    this.GetBasicCollection();
                }
                this.GetDictionary()[PdfName.Keywords] = PdfString.Create(value);
            }
        }

        public DateTimeOffset? ModificationDate
        {
            get
            {
                // The key is ModDate, not ModificationDate, so the property name and the PDF key
                // differ.
                if (this.GetCollection() is PdfDictionary info && DictionaryChain.GetEntryResolved(info, PdfName.ModDate, true, PdfBasicObjectType.String) is PdfString entry)
                {
                    return entry.ToDateTimeOffset();
                }

                return null;
            }
            set
            {
                // A null value removes ModDate; Info stays in place even when this was its last
                // entry.
                if (!value.HasValue)
                {
                    (this.GetCollection() as PdfDictionary)?.Remove(PdfName.ModDate);
                    return;
                }
                var info = this.GetCollection();
                if (info == null)
                {
                    this.GetBasicCollection();
                }
                this.GetDictionary()[PdfName.ModDate] = PdfString.Create(value.Value);
            }
        }

        public string Producer
        {
            get
            {
                // Same pattern as Author, keyed by Producer.
                if (this.GetCollection() is PdfDictionary info && DictionaryChain.GetEntryResolved(info, PdfName.Producer, true, PdfBasicObjectType.String) is PdfString entry)
                {
                    return entry.ToString();
                }

                return null;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    (this.GetCollection() as PdfDictionary)?.Remove(PdfName.Producer);
                    return;
                }
                var info = this.GetCollection();
                if (info == null)
                {
                    this.GetBasicCollection();
                }
                this.GetDictionary()[PdfName.Producer] = PdfString.Create(value);
            }
        }

        public string Subject
        {
            get
            {
                if (this.GetCollection() is PdfDictionary info && DictionaryChain.GetEntryResolved(info, PdfName.Subject, true, PdfBasicObjectType.String) is PdfString entry)
                {
                    return entry.ToString();
                }

                return null;
            }
            set
            {
                // As with the other text properties, an empty string is treated like null and
                // removes Subject.
                if (string.IsNullOrEmpty(value))
                {
                    (this.GetCollection() as PdfDictionary)?.Remove(PdfName.Subject);
                    return;
                }
                var info = this.GetCollection();
                if (info == null)
                {
                    this.GetBasicCollection();
                }
                this.GetDictionary()[PdfName.Subject] = PdfString.Create(value);
            }
        }

        public string Title
        {
            get
            {
                // Same pattern as Author, keyed by Title.
                if (this.GetCollection() is PdfDictionary info && DictionaryChain.GetEntryResolved(info, PdfName.Title, true, PdfBasicObjectType.String) is PdfString entry)
                {
                    return entry.ToString();
                }

                return null;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    (this.GetCollection() as PdfDictionary)?.Remove(PdfName.Title);
                    return;
                }
                var info = this.GetCollection();
                if (info == null)
                {
                    this.GetBasicCollection();
                }
                this.GetDictionary()[PdfName.Title] = PdfString.Create(value);
            }
        }

        /// <summary>
        /// Removes the Info entry itself rather than its keys; the getters then return null, and
        /// the next setter builds a fresh Info dictionary.
        /// </summary>
        public void Clear() => this.document.GetDictionary().Remove(PdfName.Info);
    }
}
