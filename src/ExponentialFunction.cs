using System;
using System.Linq;

using SautinSoft.Pdf.Objects;

/// <summary>
///     Represents PDF exponential interpolation function (Type 2).
/// </summary>
internal sealed class ExponentialFunction : PdfFunction
{
    #region Constructors/Destructors: Private

    private ExponentialFunction(PdfDictionary dictionary)
        : base(dictionary)
    {
    }

    #endregion

    #region Methods: Public

    /// <summary>
    ///     Gets the function type.
    /// </summary>
    public override FunctionKind GetFunctionType()
    {
        return FunctionKind.Exponential;
    }


    /// <summary>
    ///     Gets the number of function's output values.
    /// </summary>
    public override int GetOutputCount()
    {
        // The output count follows C0 first, then C1; with neither, it is 1, matching the
        // single-element defaults below.
        var c0 = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.C0, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
        if (c0 != null)
        {
            return c0.Count;
        }

        var c1 = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.C1, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
        if (c1 != null)
        {
            return c1.Count;
        }

        return 1;
    }


    /// <summary>
    ///     Gets the interpolation exponent.
    /// </summary>
    public double GetDomainPairCount()
    {
        // N gets no default value, unlike C0 and C1.
        return ((PdfNumber)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.N, new[] { PdfBasicObjectType.Number })).Value;
    }


    /// <summary>
    ///     Gets the array of function's output values corresponding to value 0.0.
    /// </summary>
    public double[] GetStartValues()
    {
        var entry = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.C0, true, new[] { PdfBasicObjectType.Array });
        var array = entry as PdfArray;
        if (array != null)
        {
            return array.Select(item => ((PdfNumber)item).Value).ToArray<double>();
        }

        // With no C0, the start value is a single 0.0.
        return new double[1];
    }


    /// <summary>
    ///     Gets the array of function's output values corresponding to value 1.0.
    /// </summary>
    public double[] GetRange()
    {
        var entry = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.C1, true, new[] { PdfBasicObjectType.Array });
        var array = entry as PdfArray;
        if (array != null)
        {
            return array.Select(item => ((PdfNumber)item).Value).ToArray<double>();
        }

        // With no C1, the end value is a single 1.0.
        return new double[1] { 1 };
    }


    /// <summary>
    ///     Process given values using the exponential interpolation function.
    /// </summary>
    public override double[] Evaluate(double[] values)
    {
        int index;
        var result = new double[GetOutputCount()];
        // Only the first input is used; it is clamped to the first domain pair.
        var x = PdfFunction.Clamp(values[0], GetDomain()[0], GetDomain()[1]);
        // The base call reads the min/max pairs used for clamping outputs; this.GetRange below
        // returns C1 instead.
        var range = base.GetRange();
        double start;

        var startValues = GetStartValues();

        // Linear combination of C0 and C1
        var endValues = this.GetRange();
        // y = C0 + x^N * (C1 - C0). For example, C0 = 0, C1 = 1, N = 2 and x = 0.5 give 0.25.
        var factor = Math.Pow(x, this.GetDomainPairCount());
        for (index = 0; index < result.Length; index++)
        {
            // C0 and C1 must each have at least GetOutputCount entries.
            start = startValues[index];
            var end = endValues[index];
            result[index] = start + factor * (end - start);
            if (range != null)
            {
                // Output i is clamped to the pair at 2i and 2i+1.
                result[index] = PdfFunction.Clamp(result[index], range[(index * 2)], range[(index * 2) + 1]);
            }
        }

        return result;
    }


    /// <summary>
    /// The constructor is private, so instances are created only through here.
    /// </summary>
    public static ExponentialFunction Create(PdfDictionary dictionary)
    {
        return PdfObjectExtensions.GetOrCreate<ExponentialFunction>(dictionary, () => new ExponentialFunction(dictionary));
    }

    #endregion
}
