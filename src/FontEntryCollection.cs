/*
 * Holds an ordered list of FontItem objects bound to one DocumentModel and looks them up by the
 * name each reports through ian(). AddItem rejects null and duplicate names, then hands the item
 * to AddWithRename, which passes the document to the item's Z before appending it.
 * GetOrCreateByKey maps a FontKey to a name through FontFactory.cim and creates and adds an item
 * only when none has that name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class FontEntryCollection : IEnumerable<FontItem>, IEnumerable
{
    internal FontEntryCollection(DocumentModel document)
    {
        this.items = new List<FontItem>();
        this.document = document;
    }

    public int CountItems()
    {
        return this.items.Count;
    }

    public FontItem this[int index]
    {
        get
        {
            return this.items[index];
        }
    }

    public FontItem FindByName(string name)
    {
        return this.items.Find(item => item.ian() == name);
    }

    public void AddItem(FontItem item)
    {
        if (item == null)
        {
            throw new ArgumentNullException();
        }
        if (this.ContainsName(item.ian()))
        {
            throw new ArgumentException(StringLookup.Z(-1718285871));
        }
        this.AddWithRename(item, false);
    }

    public FontItem WithOwner(FontItem item, CloneContext context)
    {
        // Throws unless the item's iap() equals the context's Z() and the context's u() is this
        // document; otherwise it returns whatever W8FgZ gives for that context.
        if (item.iap() != context.Z() || this.document != context.u())
        {
            throw new ArgumentException(StringLookup.Z(-1718297159));
        }
        return item.W8FgZ(context);
    }

    public FontItem CloneIntoCollection(FontItem item)
    {
        CloneContext context = new CloneContext(item.iap(), this.document);
        return item.W8FgZ(context);
    }

    public bool ContainsName(string name)
    {
        return this.items.Exists(item => item.ian() == name);
    }

    public bool Contains(FontItem item)
    {
        return item != null && this.IndexOfItem(item) != -1;
    }

    public IEnumerator<FontItem> GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.items.GetEnumerator();
    }

    public FontItem GetOrCreateByKey(FontKey key)
    {
        string text = FontFactory.cim[key];
        // Repeated calls with a key whose name is already present return the same instance without
        // creating anything.
        FontItem item = this.FindByName(text);
        if (item != null)
        {
            return item;
        }
        item = FontFactory.Z(key, this.document);
        this.AddItem(item);
        return item;
    }

    public int IndexOfItem(FontItem item)
    {
        if (item == null)
        {
            throw new ArgumentNullException();
        }
        // Items whose iap() is another document give -1 without scanning the list, so Contains
        // reports false for them.
        if (item.iap() != this.document)
        {
            return -1;
        }
        return this.items.FindIndex(candidate => candidate == item);
    }

    internal void AddWithRename(FontItem item, bool rename)
    {
        item.Z((FontContainer)this.document);
        if (rename)
        {
            int num = 0;
            string text = item.ian();
            // Suffixes go on the original name and never stack: with Body and Body1 present, Body1
            // then Body2 are tried, and the item is renamed Body2.
            while (this.ContainsName(text))
            {
                num++;
                text = item.ian() + num;
            }
            item.Z(text);
        }
        this.items.Add(item);
    }

    private DocumentModel document;

    private List<FontItem> items;
}
