/*
 * Supplies its contents as a sequence of untyped objects through GetItems.
 */
using System.Collections;
using System.Collections.Generic;

internal interface IEnumerableSource
{
    System.Collections.Generic.IEnumerable<object> GetItems();
}
