/*
 * Keeps a PDF name tree, a key-to-value structure of dictionaries holding Names or Kids arrays,
 * and exposes it through the PdfTree base, with caller-supplied functions converting between
 * stored objects and T0 values. Reads walk the tree depth-first from the root dictionary through
 * Kids down to leaf Names arrays of alternating keys and values. Removal searches the same way and
 * deletes one pair in place. Insertion and RebuildNames instead collect the entries, sort them and
 * write them into one Names array on the root, removing Kids from an existing root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

internal sealed class NameTreeStore<T0> : PdfTree<PdfString, T0>, IList, ICollection, IEnumerable
{
    /// <summary>
    /// Applied through gha to each stored value read from a leaf; pairs whose value is not a
    /// PdfBasicContainer never reach it.
    /// </summary>
    private readonly Func<PdfBasicContainer, T0> valueReader;

    /// <summary>
    /// Applied through ghb to each value when a Names array is rewritten by InsertEntry or
    /// RebuildNames.
    /// </summary>
    private readonly Func<T0, PdfBasicContainer> valueWriter;

    /// <summary>
    /// A tree stored under the treeName entry of the document's Names dictionary; the two
    /// functions turn a stored object into a value and a value into the object to store.
    /// </summary>
    internal NameTreeStore(PdfDocument document, PdfName treeName, Func<PdfBasicContainer, T0> valueReader, Func<T0, PdfBasicContainer> valueWriter) : base(document, treeName)
    {
        this.valueReader = valueReader;
        this.valueWriter = valueWriter;
    }

    private T0 gha(PdfBasicContainer container) => valueReader(container);

    private PdfBasicContainer ghb(T0 value) => valueWriter(value);

    private IEnumerable<KeyValuePair<PdfString, T0>> EnumerateEntries(PdfDictionary node)
    {
        if (node == null)
        {
            yield break;
        }

        // Snapshot of dcj taken once per node and compared with the live value before each pair or
        // kid is read.
        int version = dcj;
        PdfArray names = DictionaryChain.GetEntryResolved(node, PdfName.Names, true, PdfBasicObjectType.Array) as PdfArray;
        if (names != null)
        {
            int count = names.Count;
            // Rounds down to an even count so a trailing key without a value is ignored, e.g. 5
            // items give 4, that is two pairs.
            int pairCount = count / 2 * 2;
            for (int i = 0; i < pairCount; i += 2)
            {
                // If dcj or the array length differs from the snapshot, iteration stops with the
                // exception from ExceptionFactory.hgn instead of reading shifted items.
                if (version != dcj || count != names.Count)
                {
                    throw ExceptionFactory.hgn();
                }

                PdfString key = ObjectEnumerations.GetResolvedItem(names, i, true, PdfBasicObjectType.String) as PdfString;
                // Pairs whose key is not a string are skipped, as are pairs whose value is not a
                // container.
                if (key == null)
                {
                    continue;
                }

                PdfBasicContainer value = ObjectEnumerations.GetResolvedItem(names, i + 1, true) as PdfBasicContainer;
                if (value != null)
                {
                    yield return new KeyValuePair<PdfString, T0>(key, gha(value));
                }
            }

            // A node with a Names array is treated as a leaf, so any Kids it also has are not
            // visited.
            yield break;
        }

        PdfArray kids = DictionaryChain.GetEntryResolved(node, PdfName.Kids, true, PdfBasicObjectType.Array) as PdfArray;
        if (kids == null)
        {
            yield break;
        }

        int kidCount = kids.Count;
        for (int i = 0; i < kidCount; i++)
        {
            if (version != dcj || kidCount != kids.Count)
            {
                throw ExceptionFactory.hgn();
            }

            // Each kid's entries are yielded in full, in Kids order, before the next kid is read;
            // a null kid dictionary yields nothing through the check at the top.
            foreach (KeyValuePair<PdfString, T0> entry in EnumerateEntries((PdfDictionary)ObjectEnumerations.GetResolvedItem(kids, i, PdfBasicObjectType.Dictionary)))
            {
                yield return entry;
            }
        }
    }

    private protected override IEnumerable<KeyValuePair<PdfString, T0>> EnumerateEntries()
    {
        return EnumerateEntries(PdfObjectExtensions.GetDictionary(this));
    }

    private static bool RemoveEntry(PdfDictionary node, PdfString key)
    {
        if (DictionaryChain.GetEntryResolved(node, PdfName.Names, true, PdfBasicObjectType.Array) is PdfArray pdfArray)
        {
            int num = pdfArray.Count / 2 * 2;
            for (int i = 0; i < num; i += 2)
            {
                if (key.Equals(ObjectEnumerations.GetResolvedItem(pdfArray, i, true)))
                {
                    // The second RemoveAt uses the same index because the value shifts into it,
                    // e.g. [k0,v0,k1,v1] with k1 at 2 becomes [k0,v0,v1], then [k0,v0].
                    pdfArray.RemoveAt(i);
                    pdfArray.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        PdfArray kids = DictionaryChain.GetEntryResolved(node, PdfName.Kids, true, PdfBasicObjectType.Array) as PdfArray;
        // Kids are dereferenced and non-dictionaries skipped; the search stops at the first
        // subtree that removes the key, so at most one pair is removed.
        IEnumerable<PdfDictionary> enumerable = ((kids == null) ? null : kids.Select(item => item.Deref()).OfType<PdfDictionary>());
        if (enumerable != null)
        {
            foreach (PdfDictionary item in enumerable)
            {
                if (RemoveEntry(item, key))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private protected override bool RemoveKey(PdfString key)
    {
        if (GetCollection() == null)
        {
            return false;
        }

        return RemoveEntry(PdfObjectExtensions.GetDictionary(this), key);
    }

    private protected override void InsertEntry(PdfString key, T0 value)
    {
        // Every stored entry from any depth, plus the new pair, is collected with its key decoded
        // byte-wise as the sort text.
        var array = EnumerateEntries().Concat(new KeyValuePair<PdfString, T0>[1]
        {
            new KeyValuePair<PdfString, T0>(key, value)
        }).Select(entry => (text: entry.Key.ToString(PdfEncoding.Byte), key: entry.Key, value: entry.Value)).ToArray();
        // Ordinal comparison orders by character code, e.g. "B" (66) sorts before "a" (97).
        Array.Sort(array, (first, second) => string.Compare(first.text, second.text, StringComparison.Ordinal));
        PdfDictionary pdfDictionary = GetCollection() as PdfDictionary;
        if (pdfDictionary == null)
        {
            pdfDictionary = (PdfDictionary)GetBasicCollection();
        }
        else
        {
            // Kids is removed because all entries now live in the root's Names array.
            pdfDictionary.Remove(PdfName.Kids);
        }

        PdfArray pdfArray = (PdfArray)DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Names, true, PdfBasicObjectType.Array);
        if (pdfArray == null)
        {
            pdfArray = PdfArray.Create();
            pdfDictionary[PdfName.Names] = pdfArray;
        }
        else
        {
            // An existing Names array is cleared and refilled, so the same array object stays in
            // the dictionary.
            pdfArray.Clear();
        }

        var array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            var entry = array2[i];
            // Keys and converted values are written alternately, matching the pair layout that
            // EnumerateEntries and RemoveEntry read.
            pdfArray.Add(entry.key);
            pdfArray.Add(ghb(entry.value));
        }
    }

    internal void RebuildNames(IEnumerable<KeyValuePair<PdfString, T0>> entries, bool mergeEntries)
    {
        // With mergeEntries, stored entries come first, so Distinct keeps the stored value when a
        // key also appears in entries; without it, entries replace the whole tree.
        var array = (mergeEntries
                ? EnumerateEntries().Concat(entries).Distinct(new KeyEqualityComparer())
                : entries)
            .Select(entry => (text: entry.Key.ToString(PdfEncoding.Byte), key: entry.Key, value: entry.Value)).ToArray();
        Array.Sort(array, (first, second) => string.Compare(first.text, second.text, StringComparison.Ordinal));
        PdfDictionary pdfDictionary = GetCollection() as PdfDictionary;
        if (pdfDictionary == null)
        {
            pdfDictionary = (PdfDictionary)GetBasicCollection();
        }
        else
        {
            pdfDictionary.Remove(PdfName.Kids);
        }

        PdfArray pdfArray = (PdfArray)DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Names, true, PdfBasicObjectType.Array);
        if (pdfArray == null)
        {
            pdfArray = PdfArray.Create();
            pdfDictionary[PdfName.Names] = pdfArray;
        }
        else
        {
            pdfArray.Clear();
        }

        var array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            var entry = array2[i];
            pdfArray.Add(entry.key);
            pdfArray.Add(ghb(entry.value));
        }
    }

    /// <summary>
    /// Treats pairs as equal when their keys are equal, ignoring values, so Distinct drops later
    /// pairs with a repeated key.
    /// </summary>
    private sealed class KeyEqualityComparer : IEqualityComparer<KeyValuePair<PdfString, T0>>
    {
        public KeyEqualityComparer()
        {
        }

        public bool Equals(KeyValuePair<PdfString, T0> x, KeyValuePair<PdfString, T0> y)
        {
            return x.Key.Equals(y.Key);
        }

        public int GetHashCode(KeyValuePair<PdfString, T0> obj)
        {
            return obj.Key.GetHashCode();
        }
    }
}
