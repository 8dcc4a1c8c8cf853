/*
 * Lazily passes each index of a PdfArray to a caller-supplied selector, re-reading Count on every
 * step; a null array yields an empty sequence.
 */
using System;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

internal static partial class ObjectEnumerations
{
    internal static IEnumerable<PdfBasicObject> SelectItems(PdfArray array, Func<PdfArray, int, PdfBasicObject> selector)
    {
        if (array == null)
        {
            yield break;
        }
        for (int index = 0; index < array.Count; index++)
        {
            yield return selector(array, index);
        }
    }
}
