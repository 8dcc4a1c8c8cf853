/*
 * Wraps the AcroForm dictionary in the document catalog. GetAcroFormDictionary locates that
 * dictionary and, when writing is requested, creates it with an empty Fields array; the base-class
 * accessors use it either read-only or for writing. On top of it the class exposes the field
 * collection, the NeedAppearances flag, the form-level DA and DR resources, and upkeep of
 * SigFlags. ExportData writes field data as FDF, XFDF or JSON, choosing the format either from the
 * argument or from the file extension.
 */
using System;
using System.IO;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms;

/// <summary>
/// Represents a PDF interactive form.
/// </summary>
public sealed class PdfInteractiveForm : PdfObject
{
    private readonly PdfDocument document;

    /// <summary>
    /// Built once in the constructor for the same document and returned by Fields.
    /// </summary>
    private readonly PdfFieldCollection u;

    internal PdfInteractiveForm(PdfDocument document)
    {
        this.document = document;
        u = new PdfFieldCollection(document);
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal override PdfBasicCollection GetCollection()
    {
        // Read access: returns null when the catalog has no AcroForm.
        return GetAcroFormDictionary(false);
    }

    internal override PdfBasicCollection GetBasicCollection()
    {
        // Write access: creates AcroForm when it is missing.
        return GetAcroFormDictionary(true);
    }

    /// <summary>
    /// Gets collection of fields.
    /// </summary>
    public PdfFieldCollection Fields
    {
        get
        {
            return u;
        }
    }

    /// <summary>
    /// Gets a value that determines whether PDF viewer should regenarate appearance streams for all fields.
    /// </summary>
    public bool NeedAppearances
    {
        get
        {
            PdfDictionary dictionary = this.GetDictionary();
            // Reads as false when AcroForm or its NeedAppearances entry is absent.
            return dictionary != null && DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.NeedAppearances, PdfBoolean.False).Value;
        }
    }

    /// <summary>
    /// Exports field data to the specified format.
    /// </summary>
    /// <param name="stream">The target stream.</param>
    /// <param name="format">The format.</param>
    public void ExportData(System.IO.Stream stream, PdfFormDataFormat format)
    {
        if (stream == null)
        {
            throw new ArgumentNullException("stream");
        }

        // Each format goes to its own TV writer. Any enum value outside these three throws
        // ArgumentException.
        switch (format)
        {
            case PdfFormDataFormat.FDF:
                TV.Z(stream, Fields);
                break;
            case PdfFormDataFormat.XFDF:
                TV.u(stream, Fields);
                break;
            case PdfFormDataFormat.JSON:
                TV.C(stream, Fields);
                break;
            default:
                throw new ArgumentException("Unsupported format.");
        }
    }

    /// <summary>
    /// Exports field data to file.
    /// </summary>
    public void ExportData(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        // ToLower makes the match case-insensitive, so data.XFDF picks XFDF. An unknown or empty
        // extension throws before any file is opened. FileMode.Create overwrites an existing file,
        // and each stream is disposed once the export ends.
        switch (Path.GetExtension(path).ToLower())
        {
            case ".fdf":
                using (FileStream stream3 = new FileStream(path, FileMode.Create))
                {
                    ExportData(stream3, PdfFormDataFormat.FDF);
                }
                break;
            case ".xfdf":
                using (FileStream stream2 = new FileStream(path, FileMode.Create))
                {
                    ExportData(stream2, PdfFormDataFormat.XFDF);
                }
                break;
            case ".json":
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    ExportData(stream, PdfFormDataFormat.JSON);
                }
                break;
            default:
                throw new ArgumentException("Unsupported format.");
        }
    }

    /// <summary>
    /// AcroForm is created only when createForWriting is true. Whenever an AcroForm exists, a
    /// missing Fields entry is added as an empty array, whatever the flag.
    /// </summary>
    internal PdfDictionary GetAcroFormDictionary(bool createForWriting)
    {
        PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(document.GetCatalog(), PdfName.AcroForm, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
        if (pdfDictionary == null)
        {
            if (!createForWriting)
            {
                return null;
            }

            document.GetCatalog()[PdfName.AcroForm] = pdfDictionary = PdfDictionary.Create();
            pdfDictionary[PdfName.Fields] = PdfArray.Create();
        }
        else if (!pdfDictionary.ContainsKey(PdfName.Fields))
        {
            pdfDictionary[PdfName.Fields] = PdfArray.Create();
        }

        return pdfDictionary;
    }

    /// <summary>
    /// Returns null when AcroForm is missing or has no string DA.
    /// </summary>
    internal PdfString GetDefaultAppearance()
    {
        PdfDictionary pdfDictionary = GetCollection() as PdfDictionary;
        return pdfDictionary != null ? DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.DA, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString : null;
    }

    /// <summary>
    /// With valueDef true, a missing DR is created, and so is a missing AcroForm, so a result is
    /// returned. With valueDef false, a missing AcroForm or DR gives null.
    /// </summary>
    internal PdfResources GetResources(bool valueDef)
    {
        PdfDictionary pdfDictionary = GetAcroFormDictionary(false);
        if (pdfDictionary != null)
        {
            if (DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.DR, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) is PdfDictionary pdfDictionary2)
            {
                return PdfResources.FromDictionary(pdfDictionary2);
            }

            if (valueDef)
            {
                pdfDictionary2 = PdfDictionary.Create();
                pdfDictionary[PdfName.DR] = pdfDictionary2;
                return PdfResources.FromDictionary(pdfDictionary2);
            }
        }
        else if (valueDef)
        {
            // Goes through document.Form, which creates AcroForm with an empty Fields array before
            // DR is attached.
            pdfDictionary = document.Form.GetAcroFormDictionary(createForWriting: true);
            PdfDictionary pdfDictionary3 = PdfDictionary.Create();
            pdfDictionary[PdfName.DR] = pdfDictionary3;
            return PdfResources.FromDictionary(pdfDictionary3);
        }

        return null;
    }

    /// <summary>
    /// huc forwards to GetResources, and Z forwards to SetSignatureFlags.
    /// </summary>
    internal PdfResources huc(bool create) => GetResources(create);

    internal void Z(int flags) => SetSignatureFlags(flags);

    internal void SetSignatureFlags(int flags)
    {
        // A positive value only ever raises SigFlags. It is written when the entry is missing, is
        // not an integer, or is numerically lower. For example, an existing 3 with flags 1 stays
        // 3, while an existing 1 with flags 3 becomes 3.
        if (flags > 0)
        {
            PdfDictionary pdfDictionary = GetAcroFormDictionary(createForWriting: true);
            if (!(DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.SigFlags, true, new PdfBasicObjectType[] { PdfBasicObjectType.Number }) is PdfInteger pdfInteger) || pdfInteger.Value < flags)
            {
                pdfDictionary[PdfName.SigFlags] = PdfInteger.Create(flags);
            }
        }
        else
        {
            PdfDictionary pdfDictionary = GetAcroFormDictionary(false);
            if (pdfDictionary != null)
            {
                // With zero or negative flags, SigFlags is recomputed from the signature fields.
                // Each such field sets bit 1, and one whose Value is not null also sets bit 2. So
                // a single signed field gives 3, only unsigned fields give 1, and no signature
                // fields remove the entry.
                int num = Fields.OfType<PdfSignatureField>().Aggregate(0, (int result, PdfSignatureField field) => field.Value != null ? (result | 3) : (result | 1));
                if (num > 0)
                {
                    pdfDictionary[PdfName.SigFlags] = PdfInteger.Create(num);
                }
                else
                {
                    pdfDictionary.Remove(PdfName.SigFlags);
                }
            }
        }
    }
}
