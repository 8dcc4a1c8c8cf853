/*
 * Presents the PDF action chain rooted at one dictionary as an ordered, editable list of PdfAction
 * objects. The caller's three delegates read, replace and clear that root. Each action dictionary
 * may hold a Next entry that is either one dictionary or an array of them. Enumerate flattens that
 * tree depth-first into the list order, and InsertItem, RemoveItemAt and RemoveItem rewrite Next
 * entries so that the flattened order changes as requested. Count has no cache; it re-walks the
 * whole tree, so every append through Insert(Count, …) costs a full walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Forms;

namespace SautinSoft.Pdf.Actions
{
    /// <summary>
    /// Represents a <see langword="public class"/> <seealso cref="PdfActionCollection"/>.
    /// </summary>
    public class PdfActionCollection : PdfCollection<PdfAction>
    {
        /// <summary>
        /// Delegates supplied by the owner of the chain; the root may live in any dictionary entry,
        /// and these are the only way the collection touches it.
        /// </summary>
        private readonly Func<PdfDictionary> getRoot;
        private readonly Action<PdfDictionary> setRoot;
        private readonly Action removeRoot;

        internal PdfActionCollection(
            Func<PdfDictionary> getRoot,
            Action<PdfDictionary> setRoot,
            Action removeRoot)
        {
            this.getRoot = getRoot;
            this.setRoot = setRoot;
            this.removeRoot = removeRoot;
        }

        /// <summary>
        /// The chain is spread over many dictionaries rather than one array, so no single backing
        /// collection exists to return.
        /// </summary>
        internal override PdfBasicCollection GetCollection()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Counting walks every action in the tree, so this is linear in the number of actions.
        /// </summary>
        private protected override int GetCount()
        {
            return EnumerateItems().Count();
        }

        private protected override bool IsReadOnlyCore()
        {
            return false;
        }

        /// <summary>
        /// Yields current, then follows its resolved Next. A dictionary continues the chain in
        /// place. An array visits each element's own subtree in turn and then ends this chain,
        /// since an array is always the last link. Example: A.Next=[B, C] with B.Next=D gives A, B,
        /// D, C.
        /// </summary>
        private IEnumerable<PdfAction> Enumerate(
            PdfDictionary current)
        {
            if (current == null)
            {
                yield break;
            }

            // dcj is read once here and compared again each time the consumer resumes; any change
            // raises the exception from ExceptionFactory.hgn instead of walking a tree that was
            // altered mid-enumeration.
            int version = dcj;

            while (true)
            {
                yield return PdfAction.FromDictionary(current);

                if (version != dcj)
                {
                    throw ExceptionFactory.hgn();
                }

                PdfBasicObject item = DictionaryChain.GetEntryResolved(current, PdfName.Next, true,
                    new[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.Array });

                if (item is PdfDictionary itemDictionary)
                {
                    current = itemDictionary;
                }
                else
                {
                    if (item is PdfArray array)
                    {
                        int count = array.Count;

                        for (int i = 0; i < count; i++)
                        {
                            // The array length is also rechecked, because a nested recursive walk
                            // can resume after the array itself was edited.
                            if (version != dcj || count != array.Count)
                            {
                                throw ExceptionFactory.hgn();
                            }

                            var kidsDictionary = (PdfDictionary)ObjectEnumerations.GetResolvedItem(array, i,
                                new[] { PdfBasicObjectType.Dictionary });

                            foreach (var action in Enumerate(kidsDictionary))
                            {
                                yield return action;
                            }
                        }
                    }

                    // Anything in Next other than a dictionary or an array, including a missing
                    // entry, ends the chain.
                    yield break;
                }
            }
        }

        private protected override IEnumerable<PdfAction> EnumerateItems()
        {
            return Enumerate(getRoot());
        }

        /// <exception cref="ArgumentNullException">
        /// <paramref name="item"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="index"/> is not a valid index in the <see cref="PdfActionCollection"/>.
        /// </exception>
        private protected override void InsertItem(int index, PdfAction item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // Only a detached action with no Next of its own is accepted; otherwise splicing it in
            // could join two chains or create a loop.
            if (PdfObjectExtensions.GetDictionary(item).GetParent() != null ||
                PdfObjectExtensions.GetDictionary(item)[PdfName.Next] != PdfBasicObject.Null)
            {
                throw new ArgumentException(
                    $"Unable to add the action which is attached into another object in the {nameof(PdfActionCollection)}.",
                    nameof(item));
            }

            // With no root, the list is empty and 0 is the only valid position.
            if (getRoot() == null)
            {
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }

                setRoot(PdfObjectExtensions.GetDictionary(item));
            }
            else if (index == 0)
            {
                // The old first action must be read before setRoot, because after that this[0]
                // already returns the new item.
                var first = this[0];
                setRoot(PdfObjectExtensions.GetDictionary(item));
                PdfObjectExtensions.GetDictionary(item)[PdfName.Next] =
                    PdfObjectExtensions.GetDictionary(first).MakeIndirect(true);
            }
            else
            {
                // The item goes directly after prev and takes over prev's old Next, whether that
                // was a dictionary or an array. Example: A→B, insert X at 1: A.Next=X, X.Next=B,
                // giving A, X, B.
                var prev = this[index - 1];
                var kids = PdfObjectExtensions.GetDictionary(prev)[PdfName.Next];
                PdfObjectExtensions.GetDictionary(prev)[PdfName.Next] =
                    PdfObjectExtensions.GetDictionary(item).MakeIndirect(true);
                if (kids.Deref() != PdfBasicObject.Null)
                {
                    PdfObjectExtensions.GetDictionary(item)[PdfName.Next] = kids;
                }
            }
        }

        /// <summary>
        /// Searches the arrays reachable from current for dictionary and unlinks it. It first runs
        /// to the end of current's direct Next chain, because only an array can hold further
        /// branches. Returns false when dictionary does not sit inside any such array.
        /// </summary>
        private static bool RemoveItem(PdfDictionary current, PdfDictionary dictionary)
        {
            PdfBasicObject item;
            PdfDictionary itemDictionary;
            while (true)
            {
                item = DictionaryChain.GetEntryResolved(current, PdfName.Next, true,
                    new[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.Array });

                if ((itemDictionary = item as PdfDictionary) != null)
                {
                    current = itemDictionary;
                }
                else
                {
                    break;
                }
            }

            if (item is PdfArray array)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    PdfBasicObject next = array[i].Deref();

                    // A match is replaced by what followed it: nothing removes the slot, an array
                    // is spliced in, and a dictionary takes the slot.
                    if (next == dictionary)
                    {
                        item = dictionary[PdfName.Next];

                        dictionary.Remove(PdfName.Next);

                        if (item.Deref() == PdfBasicObject.Null)
                        {
                            array.RemoveAt(i);

                            // Once the array holds no dictionaries, its Next entry is dropped so
                            // that an empty or dictionary-free array is not left behind.
                            if (!array.Any(e => e.Deref() is PdfDictionary))
                            {
                                current.Remove(PdfName.Next);
                            }
                        }
                        else if (item.Deref() is PdfArray nextArray)
                        {
                            // An array in an array is not walked, so its elements take the
                            // removed action's slot one by one.
                            var elements = nextArray.ToList();
                            nextArray.Clear();
                            array.RemoveAt(i);
                            for (int k = 0; k < elements.Count; k++)
                            {
                                array.Insert(i + k, elements[k]);
                            }
                        }
                        else
                        {
                            array[i] = item;
                        }

                        return true;
                    }

                    // An element that is not the target may lead to it through its own subtree, so
                    // the search recurses before trying the next slot.
                    if (next is PdfDictionary kidsDictionary &&
                        RemoveItem(kidsDictionary, dictionary))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private protected override void RemoveItemAt(int index)
        {
            // The indexer walks the enumeration, so index is validated and resolved the same way
            // the list reads it.
            var first = this[index];

            var next = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(first), PdfName.Next, true,
                new[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.Array });

            if (index == 0)
            {
                if (next == null)
                {
                    removeRoot();
                }
                else
                {
                    PdfObjectExtensions.GetDictionary(first).Remove(PdfName.Next);

                    // When the old root's successor is an array, its first dictionary element
                    // becomes the new root. The rest of the array is then hung from the end of
                    // that new root's chain, so the flattened order stays the same. Example:
                    // A.Next=[B, C] with no B.Next: after removal, root B, B.Next=[C].
                    if (next is PdfArray array)
                    {
                        var item = array.FirstOrDefault(i => i.Deref() is PdfDictionary);

                        if (item != null)
                        {
                            array.Remove(item);

                            var dictionary = (PdfDictionary)item.Deref();
                            setRoot(dictionary);

                            if (array.Any(e => e.Deref() is PdfDictionary))
                            {
                                var last = dictionary;
                                PdfBasicObject lastNext;
                                while ((lastNext = DictionaryChain.GetEntryResolved(last, PdfName.Next, true,
                                    new[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.Array })) is PdfDictionary lastDictionary)
                                {
                                    last = lastDictionary;
                                }

                                // If the new root's chain already ends in an array, the leftover
                                // elements go onto that array rather than replacing it.
                                if (lastNext is PdfArray lastArray)
                                {
                                    // Direct elements still belong to array, so they are detached
                                    // before lastArray takes them.
                                    var elements = array.ToList();
                                    array.Clear();
                                    foreach (var element in elements)
                                    {
                                        lastArray.Add(element);
                                    }
                                }
                                else
                                {
                                    last[PdfName.Next] = array.MakeIndirect(true);
                                }
                            }
                        }
                        else
                        {
                            // An array with no dictionary elements leaves nothing to promote, so
                            // the list becomes empty.
                            removeRoot();
                        }
                    }
                    else
                    {
                        setRoot((PdfDictionary)next);
                    }
                }
            }
            else
            {
                var prev = this[index - 1];

                // If prev links straight to the removed action, prev simply inherits its Next.
                // Otherwise the action sits inside some array and prev is the last node of the
                // branch before it, so the search runs from the root.
                if (PdfObjectExtensions.GetDictionary(prev)[PdfName.Next].Deref() == PdfObjectExtensions.GetDictionary(first))
                {
                    if (next == null)
                    {
                        PdfObjectExtensions.GetDictionary(prev).Remove(PdfName.Next);
                    }
                    else
                    {
                        PdfObjectExtensions.GetDictionary(first).Remove(PdfName.Next);
                        PdfObjectExtensions.GetDictionary(prev)[PdfName.Next] = ((PdfBasicCollection)next).MakeIndirect(true);
                    }
                }
                else
                {
                    RemoveItem(getRoot(), PdfObjectExtensions.GetDictionary(first));
                }
            }
        }

        /// <summary>
        /// Creates <see cref="PdfGoToPageViewAction"/> to specified destination, adds it to the collection, and returns it if successful.
        /// </summary>
        /// <param name="destination">A destination to go when the action is executed.</param>
        /// <returns>Returns <see cref="PdfGoToPageViewAction"/> to specified destination if successful.</returns>
        public PdfGoToPageViewAction AddGoToPageView(PdfDestination destination)
        {
            var action = PdfGoToPageViewAction.Create();
            action.Destination = destination;

            // Insert at Count appends after the current last action; Count is computed by a full
            // walk first.
            Insert(Count, action);

            return action;
        }

        /// <summary>
        /// Creates <see cref="PdfGoToPageViewAction"/> to the destination with the specified name, adds it to the collection, and returns it if successful.
        /// </summary>
        /// <param name="destinationName">The name of the destination to map.</param>
        /// <returns>Returns <see cref="PdfGoToPageViewAction"/> to specified destination if successful.</returns>
        public PdfGoToPageViewAction AddGoToPageView(string destinationName)
        {
            var action = PdfGoToPageViewAction.Create();
            action.DestinationName = destinationName;

            Insert(Count, action);

            return action;
        }

        /// <summary>
        /// Creates <see cref="PdfGoToPageViewAction"/> to specified destination, adds it to the collection, and returns it if successful.
        /// </summary>
        /// <param name="page">The destination <see cref="PdfPage"/>.</param>
        /// <param name="viewType">The view type.</param>
        /// <param name="parameters">The view parameters.</param>
        /// <returns>Returns <see cref="PdfGoToPageViewAction"/> to specified destination if successful.</returns>
        public PdfGoToPageViewAction AddGoToPageView(
            PdfPage page, PdfDestinationViewType viewType, params double?[] parameters)
        {
            var action = PdfGoToPageViewAction.Create();

            action.SetDestination(page, viewType, parameters);

            Insert(Count, action);

            return action;
        }

        public PdfOpenFileAction AddOpenFile(string filePath)
        {
            var action = PdfOpenFileAction.Create();
            action.FilePath = filePath;

            Insert(Count, action);

            return action;
        }

        public PdfOpenWebLinkAction AddOpenWebLink(string url)
        {
            var action = PdfOpenWebLinkAction.Create();
            action.Url = url;

            Insert(Count, action);

            return action;
        }

        public PdfSubmitFormAction AddSubmitForm(string url)
        {
            var action = PdfSubmitFormAction.CreateNew();
            action.Url = url;

            Insert(Count, action);

            return action;
        }

        public PdfResetFormAction AddResetForm()
        {
            var action = PdfResetFormAction.CreateForm();

            Insert(Count, action);

            return action;
        }

        public PdfImportFormDataAction AddImportFormData(string filePath)
        {
            var action = PdfImportFormDataAction.CreateNew();
            action.FilePath = filePath;

            Insert(Count, action);

            return action;
        }
    }
}
