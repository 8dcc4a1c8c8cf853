/*
 * Wraps annotation dictionaries whose Subtype is one of fifteen mapped names and reports the
 * matching PdfAnnotationType. One static table drives both the factory, which returns null for any
 * other subtype, and AnnotationType, which falls back to Unknown when the dictionary's Subtype no
 * longer maps.
 */
using System.Collections.Generic;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Objects;

internal sealed class SubtypedAnnotation : PdfMarkupAnnotation
{
    /// <summary>
    /// Keyed by Subtype name; the table is filled once in the static constructor and never changed
    /// afterward.
    /// </summary>
    private static readonly Dictionary<PdfName, PdfAnnotationType> subtypes;

    static SubtypedAnnotation()
    {
        subtypes = new Dictionary<PdfName, PdfAnnotationType>
        {
            { PdfName.Text, PdfAnnotationType.Text },
            { PdfName.FreeText, PdfAnnotationType.FreeText },
            { PdfName.Line, PdfAnnotationType.Line },
            { PdfName.Square, PdfAnnotationType.Square },
            { PdfName.Circle, PdfAnnotationType.Circle },
            { PdfName.Polygon, PdfAnnotationType.Polygon },
            { PdfName.PolyLine, PdfAnnotationType.PolyLine },
            { PdfName.Highlight, PdfAnnotationType.Highlight },
            { PdfName.Underline, PdfAnnotationType.Underline },
            { PdfName.Squiggly, PdfAnnotationType.Squiggly },
            { PdfName.StrikeOut, PdfAnnotationType.StrikeOut },
            { PdfName.Stamp, PdfAnnotationType.Stamp },
            { PdfName.Caret, PdfAnnotationType.Caret },
            { PdfName.Ink, PdfAnnotationType.Ink },
            { PdfName.Sound, PdfAnnotationType.Sound }
        };
    }
    private SubtypedAnnotation(PdfDictionary dictionary) : base(dictionary)
    {
        // Each instance gets its own Hq, built around itself and kept in appearance2.
        appearance2 = new Hq(this);
    }
    public override PdfAnnotationType AnnotationType
    {
        get
        {
            // A missing Subtype reads as PdfName.Empty, which is not a key, so the result is
            // Unknown.
            if (subtypes.TryGetValue(DictionaryChain.GetEntryOrDefault(this.GetDictionary(), PdfName.Subtype, PdfName.Empty), out PdfAnnotationType type))
            {
                return type;
            }
            return PdfAnnotationType.Unknown;
        }
    }
    internal static new SubtypedAnnotation FromDictionary(PdfDictionary dictionary)
    {
        // This is the same lookup AnnotationType uses, so only dictionaries with a listed Subtype
        // get a wrapper.
        if (subtypes.ContainsKey(DictionaryChain.GetEntryOrDefault(dictionary, PdfName.Subtype, PdfName.Empty)))
        {
            // The private constructor is reached only through this lambda passed to GetOrCreate.
            return dictionary.GetOrCreate(() => new SubtypedAnnotation(dictionary));
        }
        return null;
    }
}
