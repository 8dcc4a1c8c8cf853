/*
 * Lazily walks a chain of dictionaries by feeding each result back into the selector, optionally
 * yielding the starting dictionary first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

internal static partial class DictionaryChain
{
    internal static IEnumerable<PdfDictionary> SelectChain(PdfDictionary dictionary, bool includeSelf, Func<PdfDictionary, PdfDictionary> selector)
    {
        if (dictionary == null)
        {
            yield break;
        }
        if (includeSelf)
        {
            yield return dictionary;
        }
        PdfDictionary current = dictionary;
        // The selector always receives the previous result, so the walk ends only at the first
        // null it returns.
        while ((current = selector.Invoke(current)) != null)
        {
            yield return current;
        }
    }
}
