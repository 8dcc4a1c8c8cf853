/*
 * Wraps a PDF file specification dictionary and exposes its entries as typed properties: the file
 * name, description, flags, thumbnail, associated-file relationship, encrypted payload, portfolio
 * data and the embedded file stream. Every getter reads the wrapped dictionary through
 * DictionaryChain and every setter writes it back, so the dictionary is the only state, apart from
 * two helper collections built over it in the constructor. The name and embedded-file lookups try
 * the UF and F keys first, then the DOS, Mac and Unix keys in an order chosen by the host
 * platform. CreateFromFile builds a new specification by creating an empty indirect dictionary,
 * setting the name, copying the file's bytes into a new embedded file and filling in its size,
 * dates and media type.
 */
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Portfolios;
using SautinSoft.Pdf.Security;
using SautinSoft.Pdf.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SautinSoft.Pdf;

public sealed partial class PdfFileSpecification : PdfObject
{
    /// <summary>
    /// The underlying PDF dictionary; all properties read and write its entries directly.
    /// </summary>
    private readonly PdfDictionary dictionary;

    private readonly EmbeddedFileCollection relatedFiles;

    private readonly PdfPortfolioFieldValueDictionary portfolioFieldValues;

    /// <summary>
    /// The wrapper registers itself as owner of the dictionary, and the related-file collection
    /// receives this wrapper while the portfolio field values receive only the dictionary.
    /// </summary>
    private PdfFileSpecification(PdfDictionary value)
    {
        dictionary = value;
        dictionary.SetOwner(this);
        relatedFiles = new EmbeddedFileCollection(this);
        portfolioFieldValues = new PdfPortfolioFieldValueDictionary(dictionary);
    }

    internal override PdfBasicCollection GetCollection()
    {
        return dictionary;
    }

    /// <summary>
    /// Maps the AFRelationship name entry to the enum; a missing entry, the Unspecified name or any
    /// name not matched below all read as Unspecified.
    /// </summary>
    public PdfAssociatedFileRelationshipType AssociatedRelationshipType
    {
        get
        {
            PdfName aFRelationship = (PdfName)DictionaryChain.GetEntryResolved(dictionary, PdfName.AFRelationship, true, new PdfBasicObjectType[] { PdfBasicObjectType.Name });
            if (aFRelationship == null || PdfName.Unspecified.Equals(aFRelationship))
            {
                return PdfAssociatedFileRelationshipType.Unspecified;
            }
            if (PdfName.Source.Equals(aFRelationship))
            {
                return PdfAssociatedFileRelationshipType.Source;
            }
            if (PdfName.Data.Equals(aFRelationship))
            {
                return PdfAssociatedFileRelationshipType.Data;
            }
            if (PdfName.Alternative.Equals(aFRelationship))
            {
                return PdfAssociatedFileRelationshipType.Custom;
            }
            if (PdfName.Supplement.Equals(aFRelationship))
            {
                return PdfAssociatedFileRelationshipType.Supplement;
            }
            if (PdfName.EncryptedPayload.Equals(aFRelationship))
            {
                return PdfAssociatedFileRelationshipType.EncryptedPayload;
            }
            if (PdfName.FormData.Equals(aFRelationship))
            {
                return PdfAssociatedFileRelationshipType.FormData;
            }
            if (PdfName.Schema.Equals(aFRelationship))
            {
                return PdfAssociatedFileRelationshipType.Schema;
            }
            return PdfAssociatedFileRelationshipType.Unspecified;
        }
        set
        {
            // Any value not listed here, including Unspecified, removes the entry instead of
            // writing a name.
            switch (value)
            {
                case PdfAssociatedFileRelationshipType.Source:
                    dictionary[PdfName.AFRelationship] = PdfName.Source;
                    break;
                case PdfAssociatedFileRelationshipType.Data:
                    dictionary[PdfName.AFRelationship] = PdfName.Data;
                    break;
                case PdfAssociatedFileRelationshipType.Supplement:
                    dictionary[PdfName.AFRelationship] = PdfName.Supplement;
                    break;
                case PdfAssociatedFileRelationshipType.EncryptedPayload:
                    dictionary[PdfName.AFRelationship] = PdfName.EncryptedPayload;
                    // Choosing EncryptedPayload also adds a default EP dictionary when none
                    // exists, so the relationship never points at a missing payload description;
                    // an existing one is kept unchanged.
                    if (this.EncryptedPayload == null)
                    {
                        dictionary[PdfName.EP] = PdfEncryptedPayload.CreateDefault().GetDictionary();
                    }
                    break;
                case PdfAssociatedFileRelationshipType.FormData:
                    dictionary[PdfName.AFRelationship] = PdfName.FormData;
                    break;
                case PdfAssociatedFileRelationshipType.Schema:
                    dictionary[PdfName.AFRelationship] = PdfName.Schema;
                    break;
                case PdfAssociatedFileRelationshipType.Custom:
                    // Custom cannot be written through this enum setter and always throws.
                    throw new ArgumentOutOfRangeException("value", "Please use 'anyName' object for add custom relationship.");
                default:
                    dictionary.Remove(PdfName.AFRelationship);
                    break;
            }
        }
    }

    public string Description
    {
        get
        {
            PdfString pdfString = DictionaryChain.GetEntryResolved(dictionary, PdfName.Desc, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
            if (pdfString == null)
            {
                return null;
            }
            return pdfString.ToString();
        }
        set
        {
            // Null and the empty string both delete the Desc entry rather than storing an empty
            // string.
            if (string.IsNullOrEmpty(value))
            {
                dictionary.Remove(PdfName.Desc);
            }
            else
            {
                dictionary[PdfName.Desc] = PdfString.Create(value);
            }
        }
    }

    /// <summary>
    /// Resolves the EF dictionary, then returns the first stream it finds under UF, then F, then
    /// the platform keys; returns null when EF is absent or no key holds a stream.
    /// </summary>
    public PdfEmbeddedFile EmbeddedFile
    {
        get
        {
            PdfDictionary pdfDictionary = (PdfDictionary)DictionaryChain.GetEntryResolved(dictionary, PdfName.EF, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary });
            if (pdfDictionary == null)
            {
                return null;
            }
            PdfStream pdfStream = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.UF, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
            if (pdfStream != null)
            {
                return PdfEmbeddedFile.FromDictionary(pdfStream.Dictionary);
            }
            PdfStream pdfStream2 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.F, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
            if (pdfStream2 != null)
            {
                return PdfEmbeddedFile.FromDictionary(pdfStream2.Dictionary);
            }
            // The fallback order depends on the platform: Mac, DOS, Unix when IsMacOs is true;
            // Unix, DOS, Mac when IsUnix is true; otherwise DOS, Mac, Unix.
            if (FontCatalog.IsMacOs())
            {
                PdfStream pdfStream3 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Mac, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream3 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream3.Dictionary);
                }
                PdfStream pdfStream4 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.DOS, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream4 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream4.Dictionary);
                }
                PdfStream pdfStream5 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Unix, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream5 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream5.Dictionary);
                }
            }
            else if (FontCatalog.IsUnix())
            {
                PdfStream pdfStream6 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Unix, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream6 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream6.Dictionary);
                }
                PdfStream pdfStream7 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.DOS, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream7 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream7.Dictionary);
                }
                PdfStream pdfStream8 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Mac, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream8 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream8.Dictionary);
                }
            }
            else
            {
                PdfStream pdfStream9 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.DOS, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream9 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream9.Dictionary);
                }
                PdfStream pdfStream10 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Mac, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream10 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream10.Dictionary);
                }
                PdfStream pdfStream11 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Unix, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (pdfStream11 != null)
                {
                    return PdfEmbeddedFile.FromDictionary(pdfStream11.Dictionary);
                }
            }
            return null;
        }
    }

    public PdfEncryptedPayload EncryptedPayload
    {
        get
        {
            // Returns a new wrapper over the EP dictionary when present, else null;
            // SetEncryptedPayload and the relationship setter rely on this null to decide whether
            // to create one.
            if (DictionaryChain.GetEntryResolved(dictionary, PdfName.EP, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) is PdfDictionary payloadDictionary)
            {
                return PdfEncryptedPayload.FromDictionary(payloadDictionary);
            }
            return null;
        }
    }

    public bool IsUrl
    {
        get
        {
            // A missing FS entry falls back to the empty name, so only an FS value equal to URL
            // reads as true.
            return PdfName.URL.Equals(DictionaryChain.GetEntryOrDefault<PdfName>(dictionary, PdfName.FS, PdfName.Empty));
        }
        set
        {
            if (value)
            {
                dictionary[PdfName.FS] = PdfName.URL;
            }
            else
            {
                // Clearing the flag removes FS entirely, whatever name it held.
                dictionary.Remove(PdfName.FS);
            }
        }
    }

    public bool IsVolatile
    {
        get
        {
            // An absent Volatile entry reads as false, so the setter stores only true and deletes
            // the key for false.
            return DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.Volatile, PdfBoolean.False).Value;
        }
        set
        {
            if (value)
            {
                dictionary[PdfName.Volatile] = PdfBoolean.True;
            }
            else
            {
                dictionary.Remove(PdfName.Volatile);
            }
        }
    }

    /// <summary>
    /// Uses the same key order as EmbeddedFile, but looks for string values in the specification
    /// dictionary itself rather than streams in EF.
    /// </summary>
    public string Name
    {
        get
        {
            PdfString pdfString = DictionaryChain.GetEntryResolved(dictionary, PdfName.UF, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
            if (pdfString != null)
            {
                // UF is decoded from its raw bytes with DecodeBytes, while the F and platform keys
                // below are read with the byte encoding.
                return PdfString.DecodeBytes(pdfString.GetRawBytes());
            }
            PdfString pdfString2 = DictionaryChain.GetEntryResolved(dictionary, PdfName.F, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
            if (pdfString2 != null)
            {
                return pdfString2.ToString(PdfEncoding.Byte);
            }
            if (FontCatalog.IsMacOs())
            {
                PdfString pdfString3 = DictionaryChain.GetEntryResolved(dictionary, PdfName.Mac, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString3 != null)
                {
                    return pdfString3.ToString(PdfEncoding.Byte);
                }
                PdfString pdfString4 = DictionaryChain.GetEntryResolved(dictionary, PdfName.DOS, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString4 != null)
                {
                    return pdfString4.ToString(PdfEncoding.Byte);
                }
                PdfString pdfString5 = DictionaryChain.GetEntryResolved(dictionary, PdfName.Unix, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString5 != null)
                {
                    return pdfString5.ToString(PdfEncoding.Byte);
                }
            }
            else if (FontCatalog.IsUnix())
            {
                PdfString pdfString6 = DictionaryChain.GetEntryResolved(dictionary, PdfName.Unix, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString6 != null)
                {
                    return pdfString6.ToString(PdfEncoding.Byte);
                }
                PdfString pdfString7 = DictionaryChain.GetEntryResolved(dictionary, PdfName.DOS, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString7 != null)
                {
                    return pdfString7.ToString(PdfEncoding.Byte);
                }
                PdfString pdfString8 = DictionaryChain.GetEntryResolved(dictionary, PdfName.Mac, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString8 != null)
                {
                    return pdfString8.ToString(PdfEncoding.Byte);
                }
            }
            else
            {
                PdfString pdfString9 = DictionaryChain.GetEntryResolved(dictionary, PdfName.DOS, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString9 != null)
                {
                    return pdfString9.ToString(PdfEncoding.Byte);
                }
                PdfString pdfString10 = DictionaryChain.GetEntryResolved(dictionary, PdfName.Mac, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString10 != null)
                {
                    return pdfString10.ToString(PdfEncoding.Byte);
                }
                PdfString pdfString11 = DictionaryChain.GetEntryResolved(dictionary, PdfName.Unix, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString11 != null)
                {
                    return pdfString11.ToString(PdfEncoding.Byte);
                }
            }
            return null;
        }
        set
        {
            // Both null and empty throw ArgumentNullException, so a specification can never be
            // renamed to nothing.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }
            // Writes the name twice, as a text string in UF and as ASCII bytes in a literal string
            // in F, and drops the platform keys so the getter cannot return a stale value from
            // them.
            dictionary[PdfName.UF] = PdfString.Create(value);
            dictionary[PdfName.F] = PdfString.CreateFromBytes(PdfEncoding.ASCII.GetBytes(value), PdfStringForm.Literal);
            dictionary.Remove(PdfName.DOS);
            dictionary.Remove(PdfName.Mac);
            dictionary.Remove(PdfName.Unix);
        }
    }

    public PdfPortfolioFieldValueDictionary PortfolioFieldValues
    {
        get
        {
            return portfolioFieldValues;
        }
    }

    /// <summary>
    /// Returns null when there is no document, no portfolio, no folders dictionary, no
    /// EmbeddedFiles entry whose value is this instance, or no folder id in that entry's key.
    /// </summary>
    public PdfPortfolioFolder PortfolioFolder
    {
        get
        {
            if (((PdfBasicContainer)dictionary).GetDocument() == null || ((PdfBasicContainer)dictionary).GetDocument().Portfolio == null)
            {
                return null;
            }
            PdfDictionary portfolioDictionary = ((PdfBasicContainer)dictionary).GetDocument().Portfolio.GetFoldersDictionary();
            if (portfolioDictionary == null)
            {
                return null;
            }
            // Matches by reference, so only the entry holding this exact wrapper counts; a default
            // pair means no entry matched.
            KeyValuePair<PdfString, PdfFileSpecification> keyValuePair = ((PdfBasicContainer)dictionary).GetDocument().EmbeddedFiles.FirstOrDefault((KeyValuePair<PdfString, PdfFileSpecification> pair) => pair.Value == this);
            if (keyValuePair.Equals(default(KeyValuePair<PdfString, PdfFileSpecification>)))
            {
                return null;
            }
            int? folder = null;
            // The folder id is taken from the key text only when the key starts with "<",
            // contains '>', and the text from index 1 up to '>' parses as an int. Otherwise the
            // result is null.
            string text = keyValuePair.Key.ToString().TrimStart(Array.Empty<char>());
            if (text.StartsWith("<"))
            {
                // For a key "<3>report.pdf" the '>' is at index 2, so Substring(1, 1) gives "3"
                // and the folder id is 3; a key "<x>a.pdf" fails to parse and yields null.
                int num = text.IndexOf('>');
                if (num > 0 && int.TryParse(text.Substring(1, num - 1), out int result))
                {
                    folder = result;
                }
            }
            if (!folder.HasValue)
            {
                return null;
            }
            // Searches the folder tree for the first descendant whose id equals the parsed number,
            // returning null if none matches.
            return PdfPortfolioFolder.FromDictionary(portfolioDictionary).GetDescendants(false).FirstOrDefault((PdfPortfolioFolder x) => x.GetId() == folder);
        }
    }

    public PdfCollection<KeyValuePair<PdfString, PdfEmbeddedFile>> RelatedFiles
    {
        get
        {
            return relatedFiles;
        }
    }

    public PdfImage Thumbnail
    {
        get
        {
            PdfStream pdfStream = DictionaryChain.GetEntryResolved(dictionary, PdfName.Thumb, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
            if (pdfStream == null)
            {
                return null;
            }
            return PdfImage.FromStream(pdfStream);
        }
        set
        {
            if (value == null)
            {
                dictionary.Remove(PdfName.Thumb);
            }
            else
            {
                // The thumbnail image dictionary is made indirect before it is stored under Thumb;
                // null removes the entry.
                dictionary[PdfName.Thumb] = value.GetDictionary().MakeIndirect(true);
            }
        }
    }

    /// <summary>
    /// Creates a new empty embedded file and adds it to RelatedFiles under the given key; it
    /// requires a non-null key and an embedded file already set on this specification, and throws
    /// otherwise.
    /// </summary>
    public PdfEmbeddedFile AddRelatedFile(PdfString key)
    {
        if (key == null)
        {
            throw new ArgumentNullException("key");
        }
        if (this.EmbeddedFile == null)
        {
            throw new InvalidOperationException("Please set EmbeddedFile firstly.");
        }
        PdfEmbeddedFile value = PdfEmbeddedFile.CreateEmbeddedFile();
        RelatedFiles.Add(new KeyValuePair<PdfString, PdfEmbeddedFile>(key, value));
        return value;
    }

    /// <summary>
    /// Reuses an existing EF dictionary after clearing it, or creates and attaches a new one, so
    /// that afterwards EF holds only the F entry, pointing at the indirect reference of the new
    /// file's stream.
    /// </summary>
    private void AssignEmbeddedFile(PdfEmbeddedFile embeddedFile)
    {
        PdfDictionary value = (PdfDictionary)DictionaryChain.GetEntryResolved(dictionary, PdfName.EF, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary });
        if (value == null)
        {
            value = PdfDictionary.Create();
            dictionary[PdfName.EF] = value;
        }
        else
        {
            value.Clear();
        }
        // Only F is written, so the EmbeddedFile getter finds this stream through its F lookup.
        value[PdfName.F] = embeddedFile.GetDictionary().Stream.Indirect;
    }

    /// <summary>
    /// Replaces any current embedded file with a new empty one that the caller fills in.
    /// </summary>
    public PdfEmbeddedFile SetEmbeddedFile()
    {
        PdfEmbeddedFile pdfEmbeddedFile = PdfEmbeddedFile.CreateEmbeddedFile();
        this.AssignEmbeddedFile(pdfEmbeddedFile);
        return pdfEmbeddedFile;
    }

    /// <summary>
    /// Opens the file for reading and copies all its bytes into a new embedded file; the write
    /// stream is disposed before the file is attached to EF, and the source stream stays open until
    /// the method returns.
    /// </summary>
    public PdfEmbeddedFile SetEmbeddedFile(string filePath)
    {
        using FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        PdfEmbeddedFile pdfEmbeddedFile = PdfEmbeddedFile.CreateEmbeddedFile();
        using (Stream destination = pdfEmbeddedFile.OpenWrite(true))
        {
            fileStream.CopyTo(destination);
        }
        this.AssignEmbeddedFile(pdfEmbeddedFile);
        return pdfEmbeddedFile;
    }

    /// <summary>
    /// Creates an empty EP dictionary when none exists, then sets the filter name and clears the
    /// filter version; an existing payload dictionary is updated in place.
    /// </summary>
    public PdfEncryptedPayload SetEncryptedPayload(string cryptographicFilterName)
    {
        if (this.EncryptedPayload == null)
        {
            dictionary[PdfName.EP] = PdfDictionary.Create();
        }
        this.EncryptedPayload.CryptographicFilterName = cryptographicFilterName;
        this.EncryptedPayload.CryptographicFilterVersion = null;
        return this.EncryptedPayload;
    }

    /// <summary>
    /// Returns the Name value, which is null when no name key holds a string.
    /// </summary>
    public override string ToString()
    {
        return this.Name;
    }

    /// <summary>
    /// Asks the dictionary for its wrapper through GetOrCreate, constructing a new
    /// PdfFileSpecification over it only when the factory is invoked.
    /// </summary>
    internal static PdfFileSpecification FromDictionary(PdfDictionary dictionary)
    {
        return dictionary.GetOrCreate<PdfFileSpecification>(() => new PdfFileSpecification(dictionary));
    }

    /// <summary>
    /// Rejects a null or empty path, then builds the specification in a fixed order: empty indirect
    /// dictionary, name from the path's last segment, contents copied from disk, then size and
    /// creation and modification times read from FileInfo.
    /// </summary>
    internal static PdfFileSpecification CreateFromFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            throw new ArgumentNullException("filePath");
        }
        PdfFileSpecification pdfFileSpecification = PdfFileSpecification.CreateEmpty();
        pdfFileSpecification.Name = Path.GetFileName(filePath);
        PdfEmbeddedFile pdfEmbeddedFile = pdfFileSpecification.SetEmbeddedFile(filePath);
        FileInfo fileInfo = new FileInfo(filePath);
        pdfEmbeddedFile.Size = (int)fileInfo.Length;
        pdfEmbeddedFile.CreationDate = fileInfo.CreationTime;
        pdfEmbeddedFile.ModificationDate = fileInfo.LastWriteTime;
        // The media type is set only when the value derived from the file extension differs from
        // m7.p; otherwise MediaType is left untouched.
        string text = m7.Z(Path.GetExtension(filePath));
        if (!string.Equals(text, m7.p))
        {
            pdfEmbeddedFile.MediaType = text;
        }
        return pdfFileSpecification;
    }

    /// <summary>
    /// The new dictionary is made indirect and typed as Filespec before it is wrapped, and carries
    /// no name or embedded file yet.
    /// </summary>
    internal static PdfFileSpecification CreateEmpty()
    {
        PdfDictionary pdfDictionary = PdfDictionary.Create();
        ((PdfBasicContainer)pdfDictionary).MakeIndirect(true);
        pdfDictionary[PdfName.Type] = PdfName.Filespec;
        return new PdfFileSpecification(pdfDictionary);
    }
}
