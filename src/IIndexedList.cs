/*
 * Writable node that is a counted, integer-indexed, enumerable sequence of vx items.
 */
using System.Collections;
using System.Collections.Generic;

internal interface IIndexedList : System.Collections.Generic.IEnumerable<vx>, System.Collections.IEnumerable, IWritableNode
{
    int Count();

    vx this[int index]
    {
        get;
    }
}
