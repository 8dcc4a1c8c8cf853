/*
 * Enumerable sequence of Z7 items, each readable by integer index.
 */
using System.Collections.Generic;

[P("FileList")]
internal interface IFileList : System.Collections.Generic.IEnumerable<Z7>, System.Collections.IEnumerable
{
    [P("item")]
    [x(d.Getter)]
    Z7 this[int index]
    {
        get;
    }
}
