/*
 * Keeps an ordered list of ChildItem2 objects for an ItemOwner2. Count, the indexer and
 * enumeration are public and read-only. Add and Remove are internal and also set each item's C, so
 * that value follows membership.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal sealed class ChildItemCollection : IEnumerable<ChildItem2>
{
    internal ItemOwner2 owner;
    private Collection<ChildItem2> items;

    internal ChildItemCollection(ItemOwner2 owner)
    {
        this.owner = owner;
        this.items = new Collection<ChildItem2>();
    }

    public int Count()
    {
        return this.items.Count;
    }

    public ChildItem2 this[int index] { get { return this.items[index]; } }

    public IEnumerator<ChildItem2> GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    /// <summary>
    /// Appending sets the item's C to this collection; Remove sets C to null whether or not the
    /// item was found.
    /// </summary>
    internal void Add(ChildItem2 item)
    {
        this.items.Add(item);
        item.C = this;
    }

    internal void Remove(ChildItem2 item)
    {
        this.items.Remove(item);
        item.C = null;
    }
}
