/*
 * Presents a PDF resource dictionary as a list of name/resource pairs, turning each raw entry into
 * a typed wrapper through the supplied factory. Positional inserts and removals are rejected, so
 * changes go through the name-keyed indexer, Add2 and Remove2, which write the dictionary and
 * increment dcj. The dictionary is read lazily and is only created when a resource is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Content;

internal sealed class ResourceCollection<TResource> : PdfOptionalCollection<KeyValuePair<PdfName, TResource>>, IList, ICollection, IEnumerable, IList<KeyValuePair<PdfName, TResource>>, ICollection<KeyValuePair<PdfName, TResource>>, IEnumerable<KeyValuePair<PdfName, TResource>> where TResource : PdfObject
{
    /// <summary>
    /// Clearing is handed to the owner's callback instead of editing the dictionary here.
    /// </summary>
    private readonly Action clearAction;
    /// <summary>
    /// Turns a dictionary value into TResource for both enumeration and key lookups.
    /// </summary>
    private readonly Func<PdfBasicObject, TResource> valueFactory;

    public ResourceCollection(Func<PdfBasicCollection> getCollection, Func<PdfBasicCollection> createCollection, Action clear, Func<PdfBasicObject, TResource> factory) : base(getCollection, createCollection) { clearAction = clear; valueFactory = factory; }
    /// <summary>
    /// With no dictionary yet, enumeration yields nothing, so reading never creates one.
    /// </summary>
    private protected override IEnumerable<KeyValuePair<PdfName, TResource>> EnumerateItems() => this.GetDictionary() is PdfDictionary dictionary ?
        ((IEnumerable<PdfDictionaryEntry>)dictionary).Select(CreatePair) : Array.Empty<KeyValuePair<PdfName, TResource>>();
    private protected override void InsertItem(int index, KeyValuePair<PdfName, TResource> item) { throw new NotSupportedException(); }
    private protected override void RemoveItemAt(int index) { throw new NotSupportedException(); }
    private protected override void ClearItems() { clearAction.Invoke(); }
    [IndexerName("Item")]
    public TResource this[PdfName key]
    {
        // A missing key gives null instead of throwing.
        get => TryGetValue(key, out TResource value) ? value : null;
        set
        {
            // The resource's collection is stored via MakeIndirect(true), and any existing entry
            // under the key is overwritten, unlike Add2.
            this.GetOrAddDictionary()[key] = ((PdfBasicCollection)((PdfObject)value).GetCollection()).MakeIndirect(true);
            dcj++;
        }
    }
    public bool ContainsKey(PdfName key) => GetCollection() is PdfDictionary dictionary && dictionary.ContainsKey(key);
    public void Add2(PdfName key, TResource value)
    {
        // A duplicate name throws ExceptionFactory.U() before anything is written.
        if (ContainsKey(key))
        {
            throw ExceptionFactory.U();
        }
        this.GetOrAddDictionary()[key] = ((PdfBasicCollection)((PdfObject)value).GetCollection()).MakeIndirect(true);
        dcj++;
    }
    public bool Remove2(PdfName key)
    {
        // dcj changes only when an entry was actually removed.
        if (GetCollection() is PdfDictionary dictionary && dictionary.Remove(key))
        {
            dcj++;
            return true;
        }
        return false;
    }
    public bool y(PdfName key) => ContainsKey(key);
    public void C(PdfName key, TResource value) => Add2(key, value);
    public bool b(PdfName key, out TResource value) => TryGetValue(key, out value);
    public bool TryGetValue(PdfName key, out TResource value)
    {
        if (this.GetDictionary() is PdfDictionary dictionary && DictionaryChain.GetEntryResolved(dictionary, key, true, Array.Empty<PdfBasicObjectType>()) is PdfBasicObject entry)
        {
            // The factory runs on every successful lookup, so each call may produce a new wrapper
            // for the same entry.
            value = valueFactory.Invoke(entry);
            return true;
        }
        value = null;
        return false;
    }
    /// <summary>
    /// The entry value is dereferenced before the factory sees it.
    /// </summary>
    private KeyValuePair<PdfName, TResource> CreatePair(PdfDictionaryEntry entry) => new KeyValuePair<PdfName, TResource>(entry.Key, valueFactory.Invoke(entry.Value.Deref()));
}
