/*
 * Wraps one element as a sequence, yielding nothing for null.
 */
using System.Collections.Generic;

internal abstract class SingleItemIterators
{
    internal static IEnumerable<IElement> EnumerateSingle(IElement element)
    {
        if (element != null)
        {
            yield return element;
        }
    }
}
