/*
 * Wraps a marked-content property list. A dictionary with no indirect references is made read-only
 * when wrapped, and instances are obtained through GetOrCreate.
 */
namespace SautinSoft.Pdf.Content.Marked;

using SautinSoft.Pdf.Objects;

public sealed class PdfContentMarkProperties : PdfContentResource
{
    private PdfContentMarkProperties(PdfBasicCollection obj) : base(obj)
    {
        if (obj is PdfDictionary dict)
            dict.IsReadOnly = !dict.ContainsIndirect();
    }

    internal static PdfContentMarkProperties FromCollection(PdfBasicCollection obj)
        => PdfObjectExtensions.GetOrCreate(obj, () => new PdfContentMarkProperties(obj));
}
