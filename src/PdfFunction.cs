/*
 * Wraps a PDF function dictionary, reading its Domain and Range as double arrays and offering
 * static clamp and linear-interpolation helpers. Create reads FunctionType and hands the
 * dictionary to the sampled (0), exponential (2), stitching (3) or PostScript (4) factory. Any
 * other type throws. The constructor makes this object the dictionary's owner, and all three
 * collection accessors return that same dictionary. Subclasses supply GetFunctionType and can
 * override GetOutputCount and Evaluate, whose defaults are 0 and null.
 */
using System;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Objects;

internal abstract partial class PdfFunction : PdfObject
{
    /// <summary>
    /// Backing dictionary shared by every accessor, entry lookup and GetDocument.
    /// </summary>
    private readonly PdfDictionary cbk;

    public abstract FunctionKind GetFunctionType();

    public PdfFunction(PdfDictionary dictionary)
    {
        this.cbk = dictionary;
        // Registers this wrapper as the dictionary's owner at construction.
        this.cbk.SetOwner(this);
    }

    public static double Clamp(double value, double min, double max)
    {
        // Applies Math.Max first, then Math.Min: Clamp(1.5, 0, 1) gives 1. When min exceeds max
        // the result is max.
        return Math.Min(Math.Max(value, min), max);
    }

    public static double Interpolate(double x, double xMin, double xMax, double yMin, double yMax)
    {
        // Equal input bounds return yMin, so a zero-width interval never divides by zero.
        if (xMin == xMax)
        {
            return yMin;
        }
        if (yMin == yMax)
        {
            return yMin;
        }
        // A linear map with no clamping: x = 0.5 over [0,1] to [10,20] gives 15, and x = 2 gives
        // 30.
        return yMin + (x - xMin) * (yMax - yMin) / (xMax - xMin);
    }

    internal override PdfBasicCollection GetCollection()
    {
        return this.cbk;
    }

    internal override PdfBasicCollection GetBasicCollection()
    {
        return this.cbk;
    }

    internal PdfBasicCollection GetObjectCollection()
    {
        return this.cbk;
    }

    public int GetDomainPairCount()
    {
        // Integer division, so a Domain of 4 numbers gives 2 input pairs and one of 5 also gives
        // 2.
        return ((PdfArray)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Domain, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Array
        })).Count / 2;
    }

    public virtual int GetOutputCount()
    {
        return 0;
    }

    public double[] GetDomain()
    {
        // Every entry is cast to PdfNumber, so a non-number entry throws InvalidCastException.
        return (from item in (PdfArray)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Domain, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Array
        })
                select ((PdfNumber)item).Value).ToArray<double>();
    }

    public double[] GetRange()
    {
        // The extra argument is false only for Sampled and PostScript functions. A null entry makes
        // the method return null.
        PdfArray pdfArray = (PdfArray)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Range, this.GetFunctionType() != FunctionKind.Sampled && this.GetFunctionType() != FunctionKind.PostScript, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Array
        });
        if (pdfArray != null)
        {
            // Uses the same per-entry PdfNumber cast as GetDomain.
            return (from item in pdfArray
                    select ((PdfNumber)item).Value).ToArray<double>();
        }
        return null;
    }

    public virtual double[] Evaluate(double[] input)
    {
        // Callers get null unless a subclass overrides this method.
        return null;
    }

    public PdfDocument GetDocument()
    {
        return ((PdfBasicContainer)this.GetObjectCollection())?.GetDocument();
    }

    public static PdfFunction Create(PdfBasicContainer container)
    {
        PdfStream pdfStream = container as PdfStream;
        // A stream supplies its Dictionary. Any other container is cast to PdfDictionary, which
        // throws if it is neither.
        PdfDictionary pdfDictionary = (pdfStream != null) ? pdfStream.Dictionary : ((PdfDictionary)container);
        PdfInteger pdfInteger = (PdfInteger)DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.FunctionType, new PdfBasicObjectType[]
        {
            PdfBasicObjectType.Number
        });
        // FunctionType 1 and every value other than 0, 2, 3 and 4 reach the default branch and
        // throw.
        switch (pdfInteger.Value)
        {
            case 0:
                return SampledFunction.Create(pdfDictionary);
            case 2:
                return ExponentialFunction.Create(pdfDictionary);
            case 3:
                return StitchingFunction.Create(pdfDictionary);
            case 4:
                return PostScriptFunction.Create(pdfDictionary);
            default:
                throw InvalidPdfDictionaryEntryException.CreateInvalidValue(pdfDictionary, PdfName.FunctionType, pdfInteger, new PdfBasicObjectType[]
                {
                    PdfBasicObjectType.Number
                });
        }
    }
}
