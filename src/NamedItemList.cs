/*
 * Wraps a fixed array of items together with a name. It exposes the items by index, count and
 * enumeration, and builds text from them through SequenceHelper.Join.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal class NamedItemList<TItem> : ICountable, Alignment, IEnumerable<Alignment>, IEnumerable where TItem : Alignment {

    private readonly TItem[] items;

    private readonly string name;

    public NamedItemList(TItem[] items = null, string name = null) {
        // Null arguments become an empty array and a looked-up default name, so the fields are
        // never null.
        this.items = items ?? Array.Empty<TItem>();
        this.name = name ?? StringLookup.Get(-1718199544);
    }

    public Alignment this[int index] {
        get {
            return items[index];
        }
    }
    public TItem[] GetItems() {
        // Returns the backing array itself, so writes through it change this list.
        return items;
    }

    public string GetName() {
        return name;
    }

    public string Text() {
        // ExcludedItem entries are left out of the text but are still counted by Count and
        // returned by the indexer.
        return SequenceHelper.Join<TItem>(items.Where(item => !(item is ExcludedItem)), name);
    }

    public int Count() {
        return items.Length;
    }

    IEnumerator<Alignment> IEnumerable<Alignment>.GetEnumerator() {
        // OfType skips null entries, while the non-generic enumerator below yields them.
        return items.OfType<Alignment>().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return items.GetEnumerator();
    }
}
