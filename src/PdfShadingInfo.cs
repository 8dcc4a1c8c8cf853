/*
 * Reads shading parameters from a PDF dictionary: the Coords, Domain, Function and Extend entries,
 * each resolved through DictionaryChain.GetEntryResolved, with arrays turned into plain arrays.
 * The constructor is private, so instances come from Create, which hands GetOrCreate a factory for
 * a new wrapper. A missing Domain or Extend gets a default.
 */
using System;
using System.Linq;
using SautinSoft.Pdf.Objects;

internal sealed class PdfShadingInfo : SautinSoft.Pdf.Content.Patterns.PdfShading
{
    
    private PdfShadingInfo(SautinSoft.Pdf.Objects.PdfDictionary dictionary) : base(dictionary)
    {
    }

    public static PdfShadingInfo Create(SautinSoft.Pdf.Objects.PdfDictionary dictionary)
    {
        return SautinSoft.Pdf.Objects.PdfObjectExtensions.GetOrCreate<PdfShadingInfo>(dictionary, () => new PdfShadingInfo(dictionary));
    }

    public new double[] GetColorSpace()
    {
        // Returns the Coords entry as doubles; each element is cast to PdfNumber, so a non-number
        // element throws InvalidCastException.
        return ((SautinSoft.Pdf.Objects.PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), SautinSoft.Pdf.Objects.PdfName.Coords, new[] { SautinSoft.Pdf.Objects.PdfBasicObjectType.Array })).Select(value => ((SautinSoft.Pdf.Objects.PdfNumber)value).Value).ToArray();
    }

    public double[] GetDomain()
    {
        var array = (SautinSoft.Pdf.Objects.PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), SautinSoft.Pdf.Objects.PdfName.Domain, true, new[] { SautinSoft.Pdf.Objects.PdfBasicObjectType.Array });
        // A missing Domain defaults to [0, 1].
        if (array == null)
        {
            return new double[]
            {
                0d,
                1d
            };
        }
        return array.Select(value => ((SautinSoft.Pdf.Objects.PdfNumber)value).Value).ToArray();
    }

    public PdfFunction[] GetFunctions()
    {
        // Function may be an array, a dictionary or a stream. A single function is wrapped in a
        // one-element array, so callers always get an array.
        var pdfBasicObject = DictionaryChain.GetEntryResolved(this.GetDictionary(), SautinSoft.Pdf.Objects.PdfName.Function, new[] { SautinSoft.Pdf.Objects.PdfBasicObjectType.Array, SautinSoft.Pdf.Objects.PdfBasicObjectType.Dictionary, SautinSoft.Pdf.Objects.PdfBasicObjectType.Stream });
        var pdfArray = pdfBasicObject as SautinSoft.Pdf.Objects.PdfArray;
        if (pdfArray != null)
        {
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(pdfArray, value => PdfFunction.Create((SautinSoft.Pdf.Objects.PdfBasicContainer)value)));
        }
        return new[]
        {
            PdfFunction.Create((SautinSoft.Pdf.Objects.PdfBasicContainer)pdfBasicObject)
        };
    }

    public bool[] GetExtend()
    {
        var array = (SautinSoft.Pdf.Objects.PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), SautinSoft.Pdf.Objects.PdfName.Extend, true, new[] { SautinSoft.Pdf.Objects.PdfBasicObjectType.Array });
        if (array == null)
        {
            // A missing Extend defaults to two false values.
            return new bool[2];
        }
        // Each element is cast to PdfBoolean, so any other type throws on the cast.
        return array.Select(value => ((SautinSoft.Pdf.Objects.PdfBoolean)value).Value).ToArray();
    }
}
