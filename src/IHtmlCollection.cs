/*
 * Enumerable collection of TElement items, readable by integer index or by name through
 * GetNamedItem; TElement must implement IElement.
 */
using System.Collections.Generic;

[P("HTMLCollection")]
internal interface IHtmlCollection<TElement> : System.Collections.Generic.IEnumerable<TElement>, System.Collections.IEnumerable where TElement : IElement
{
    [P("item")]
    [x(d.Getter)]
    TElement this[int index]
    {
        get;
    }

    TElement GetNamedItem(string name);
}
