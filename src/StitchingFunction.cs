/*
 * Evaluates a PDF stitching function by reading Functions, Bounds, Encode and Domain from its
 * dictionary on each call. Evaluate clamps the first input to the domain, finds the subdomain it
 * falls in, maps it onto that segment's Encode pair and passes the input array to the chosen
 * sub-function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;

internal sealed class StitchingFunction : PdfFunction {

    private StitchingFunction(PdfDictionary dictionary) : base(dictionary) { }

    public override FunctionKind GetFunctionType() { return FunctionKind.Stitching; }
    public override int GetOutputCount() {
        // The entry count of the Range array is used when that array is present. Otherwise the
        // first sub-function decides, and First throws on an empty Functions array.
        PdfArray range = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Range, true, new PdfBasicObjectType[1] { PdfBasicObjectType.Array }) as PdfArray;
        if (range != null) { return range.Count; }
        return GetDomainPairCount().First().GetOutputCount();
    }

    public IEnumerable<PdfFunction> GetDomainPairCount() { return ((PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Functions, new[] { PdfBasicObjectType.Array })).Select(item => PdfFunction.Create((PdfBasicContainer)item.Resolve())); }

    public double[] GetBounds() { return ((PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Bounds, new[] { PdfBasicObjectType.Array })).Select(item => ((PdfNumber)item).Value).ToArray(); }
    /// <summary>
    /// Despite its name, this reads the Encode array, which holds two numbers per segment.
    /// </summary>
    public double[] GetRange() { return ((PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Encode, new[] { PdfBasicObjectType.Array })).Select(item => ((PdfNumber)item).Value).ToArray(); }

    public override double[] Evaluate(double[] input) {

        double[] bounds = GetBounds();
        PdfFunction[] functions = GetDomainPairCount().ToArray();
        double[] domain = GetDomain();
        double[] encode = GetRange();

        // The caller's array is modified: its first element is clamped here and later replaced by
        // the encoded value.
        input[0] = PdfFunction.Clamp(input[0], domain[0], domain[1]);

        int index;
        // index becomes the position of the first bound above the input. With Domain [0,1] and
        // Bounds [0.5], 0.2 gives 0, while 0.5 and 0.75 give 1, so a value equal to a bound goes
        // to the upper segment.
        for (index = 0; index < bounds.Length; index++) {
            if (input[0] < bounds[index]) {
                break;
            }
        }

        // The segment index is limited to what both Functions and Encode can supply. If either
        // supplies none, evaluation throws.
        int segmentCount = Math.Min(functions.Length, encode.Length / 2);
        if (segmentCount == 0) {
            throw new InvalidOperationException();
        }
        if (index >= segmentCount) {
            index = segmentCount - 1;
        }

        double lower, upper;
        if (index == 0 && (functions.Length == 1 || bounds.Length == 0)) {
            lower = domain[0];
            upper = domain[1];
        }
        else if (index == 0) {
            lower = domain[0];
            upper = bounds[0];
        }
        else if (index == bounds.Length) {
            lower = bounds[bounds.Length - 1];
            upper = domain[1];
        }
        else {
            lower = bounds[index - 1];
            upper = bounds[index];
        }

        input[0] = PdfFunction.Interpolate(input[0], lower, upper, encode[index * 2], encode[index * 2 + 1]);

        return functions[index].Evaluate(input);
    }

    /// <summary>
    /// The constructor is private, so instances come only through the dictionary's GetOrCreate with
    /// this factory.
    /// </summary>
    public static StitchingFunction Create(PdfDictionary dictionary) { return dictionary.GetOrCreate<StitchingFunction>(() => new StitchingFunction(dictionary)); }
}
