/*
 * Keeps one level of PDF outline entries as a doubly linked chain stored in PDF dictionaries: the
 * parent dictionary holds First and Last references, and each item holds Parent, Prev and Next
 * entries. The parent outline is reached through delegates, so an empty collection can exist with
 * no parent dictionary until AddFirst or AddLast calls createParent. Enumeration, indexing and
 * Count all walk the chain from First through Next. Each insert or removal rewrites the
 * neighbouring links and the parent's ends, then asks the parent outline to UpdateCounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
    /// <summary>
    /// Represents a collection of outlines within a PDF document.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class PdfOutlineCollection : PdfCollection<PdfOutline>
    {
        /// <summary>
        /// Read on every access rather than cached; may return null while no parent exists, which
        /// GetCollection, First and Last treat as an empty collection.
        /// </summary>
        private readonly Func<PdfOutline> getParent;
        /// <summary>
        /// Invoked only by AddFirst and AddLast, and only when getParent yields null, so the first
        /// added item brings the parent into being.
        /// </summary>
        private readonly Func<PdfOutline> createParent;
        /// <summary>
        /// Called by RemoveOutlineCore when the removed item had neither Prev nor Next, meaning it
        /// was the only item; the collection does not clear First and Last itself in that case.
        /// </summary>
        private readonly Action onEmptied;

        internal PdfOutlineCollection(Func<PdfOutline> _getParent, Func<PdfOutline> _createParent, Action _onEmptied)
        {
            getParent = _getParent;
            createParent = _createParent;
            onEmptied = _onEmptied;
        }

        /// <summary>
        /// Null here makes First and Last report null, so a collection without a parent enumerates
        /// nothing and counts zero.
        /// </summary>
        internal override PdfBasicCollection GetCollection()
        {
            var parent = getParent();

            if (parent == null)
                return null;

            return parent.GetDictionary();
        }

        internal PdfOutline GetParentOutline()
        {
            return getParent();
        }

        private protected override int GetCount()
        {
            // Count walks the whole Next chain, so it is linear in the number of items; InsertItem
            // pays this cost when it compares index with Count.
            return this.EnumerateItems().Count();
        }

        private protected override bool IsReadOnlyCore()
        {
            return false;
        }

        /// <summary>
        /// The first outline item.
        /// </summary>
        public PdfOutline First
        {
            get
            {
                // Resolved afresh on each read and wrapped by a new FromDictionary call; the type
                // filter makes a missing or non-dictionary First entry read as null.
                if (this.GetCollection() is PdfDictionary parent &&
                    DictionaryChain.GetEntryResolved(parent, PdfName.First, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary dictionary)
                {
                    return PdfOutline.FromDictionary(dictionary);
                }

                return null;
            }
        }

        /// <summary>
        /// The last outline item.
        /// </summary>
        public PdfOutline Last
        {
            get
            {
                // Mirrors First, reading the parent's Last entry instead.
                if (this.GetCollection() is PdfDictionary parent &&
                    DictionaryChain.GetEntryResolved(parent, PdfName.Last, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary dictionary)
                {
                    return PdfOutline.FromDictionary(dictionary);
                }

                return null;
            }
        }

        private protected override IEnumerable<PdfOutline> EnumerateItems()
        {
            var outline = First;
            // The snapshot is taken when enumeration begins, so changes made before that point do
            // not trigger the check below.
            var version = dcj;

            while (outline != null)
            {
                // Any add or remove that bumps dcj during iteration makes the next step
                // throw, instead of walking a chain whose links have changed.
                if (version != dcj)
                    throw new InvalidOperationException();

                yield return outline;

                outline = outline.Next;
            }
        }

        private protected override void AddItem(PdfOutline item)
        {
            AddLast(item);
        }

        private protected override void InsertItem(int index, PdfOutline item)
        {
            // Index 0 goes through AddFirst and index Count through AddLast because AddBefore
            // needs an existing anchor, which an empty collection lacks. Otherwise the item goes
            // before the current holder of the index: Insert(2, x) on A,B,C gives A,B,x,C.
            if (index == 0)
            {
                AddFirst(item);
            }
            else if (index == Count)
            {
                AddLast(item);
            }
            else
            {
                // The indexer walks the chain to reach the anchor, so this path costs two passes:
                // one for Count and one for this[index].
                AddBefore(this[index], item);
            }
        }

        private void RemoveOutlineCore(PdfOutline item)
        {
            // The cast assumes a parent dictionary exists, which holds when item was obtained from
            // this collection's First, Last or indexer.
            var parent = (PdfDictionary)this.GetCollection();
            var previous = item.Previous;
            var next = item.Next;

            // Four cases by neighbours: sole item calls onEmptied; head makes next the new First
            // and strips its Prev; tail makes previous the new Last and strips its Next; middle
            // links the neighbours to each other. Removing B from A,B,C sets A.Next to C and
            // C.Prev to A.
            if (previous == null)
            {
                if (next == null)
                {
                    onEmptied();
                }
                else
                {
                    next.GetDictionary().Remove(PdfName.Prev);
                    parent[PdfName.First] = next.GetDictionary().MakeIndirect(true);
                }
            }
            else
            {
                if (next == null)
                {
                    previous.GetDictionary().Remove(PdfName.Next);
                    parent[PdfName.Last] = previous.GetDictionary().MakeIndirect(true);
                }
                else
                {
                    previous.GetDictionary()[PdfName.Next] = next.GetDictionary().MakeIndirect(true);
                    next.GetDictionary()[PdfName.Prev] = previous.GetDictionary().MakeIndirect(true);
                }
            }

            // The item's own links are cleared only after its neighbours were read above; removing
            // Parent also lets the item pass the detached check of the add methods, so it can be
            // added again.
            var dictionary = item.GetDictionary();

            dictionary.Remove(PdfName.Parent);
            dictionary.Remove(PdfName.Prev);
            dictionary.Remove(PdfName.Next);

            // The null-conditional skips the update when getParent returns null at this point; the
            // add methods call UpdateCounts without that guard.
            GetParentOutline()?.UpdateCounts();
        }

        private protected override void RemoveItemAt(int index)
        {
            // Index-based removal shares the same relinking path as RemoveFirst and RemoveLast.
            RemoveOutlineCore(this[index]);
        }

        /// <summary>
        /// Adds a human-readable outline after the specified outline.
        /// </summary>
        public void AddAfter(PdfOutline outline, PdfOutline newOutline)
        {
            if (outline == null)
            {
                throw new ArgumentNullException(nameof(outline));
            }

            if (newOutline == null)
            {
                throw new ArgumentNullException(nameof(newOutline));
            }

            // The anchor must carry a Parent entry resolving to exactly this collection's
            // dictionary, compared by reference, so an outline from another level or a detached
            // one is rejected.
            if (!(DictionaryChain.GetEntryResolved(outline.GetDictionary(), PdfName.Parent, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary parent) ||
                !ReferenceEquals(parent, this.GetCollection()))
            {
                throw new ArgumentException(Res.GetString("Error_Exception_Argument_ParentOutlineIsNotRoot"), nameof(outline));
            }

            // Any Parent entry on newOutline, even one pointing here, rejects it, so only a
            // detached outline can be linked in and one dictionary cannot appear twice in the
            // chain.
            if (newOutline.GetDictionary().ContainsKey(PdfName.Parent))
            {
                throw new ArgumentException(Res.GetString("Error_Exception_Argument_NewOutlineIsNotValid"), nameof(outline));
            }

            var dictionary = (PdfDictionary)this.GetCollection();
            var next = outline.Next;

            // Parent is set before the links so that the new item already belongs to this level
            // when it becomes reachable.
            newOutline.GetDictionary()[PdfName.Parent] = dictionary.MakeIndirect(true);
            
            // Tail case: newOutline becomes Last, and removing its Next clears any stale link it
            // carried. Otherwise four links are rewired: adding B after A in A,C sets B.Next to C,
            // C.Prev to B, A.Next to B and B.Prev to A.
            if (next == null)
            {
                outline.GetDictionary()[PdfName.Next] = newOutline.GetDictionary().MakeIndirect(true);
                newOutline.GetDictionary()[PdfName.Prev] = outline.GetDictionary().MakeIndirect(true);
                newOutline.GetDictionary().Remove(PdfName.Next);

                dictionary[PdfName.Last] = newOutline.GetDictionary().MakeIndirect(true);
            }
            else
            {
                newOutline.GetDictionary()[PdfName.Next] = next.GetDictionary().MakeIndirect(true);
                next.GetDictionary()[PdfName.Prev] = newOutline.GetDictionary().MakeIndirect(true);
                outline.GetDictionary()[PdfName.Next] = newOutline.GetDictionary().MakeIndirect(true);
                newOutline.GetDictionary()[PdfName.Prev] = outline.GetDictionary().MakeIndirect(true);
            }

            // The parent outline is non-null here because the anchor's Parent matched this
            // collection's dictionary.
            GetParentOutline().UpdateCounts();
        }

        /// <summary>
        /// Adds a human-readable outline after the specified outline.
        /// </summary>
        public PdfOutline AddAfter(PdfOutline outline, string title)
        {
            // Builds a fresh detached outline, so it always passes the Parent check in the
            // overload it calls.
            var item = PdfOutline.Create();
            item.Title = title;
            AddAfter(outline, item);
            return item;
        }

        /// <summary>
        /// Adds a human-readable outline before the specified outline.
        /// </summary>
        public void AddBefore(PdfOutline outline, PdfOutline newOutline)
        {
            if (outline == null)
            {
                throw new ArgumentNullException(nameof(outline));
            }

            if (newOutline == null)
            {
                throw new ArgumentNullException(nameof(newOutline));
            }

            // Same validation as AddAfter: anchor in this collection, new item detached.
            if (!(DictionaryChain.GetEntryResolved(outline.GetDictionary(), PdfName.Parent, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary parent) ||
                !ReferenceEquals(parent, this.GetCollection()))
            {
                throw new ArgumentException(Res.GetString("Error_Exception_Argument_ParentOutlineIsNotRoot"), nameof(outline));
            }

            if (newOutline.GetDictionary().ContainsKey(PdfName.Parent))
            {
                throw new ArgumentException(Res.GetString("Error_Exception_Argument_NewOutlineIsNotValid"), nameof(outline));
            }

            var dictionary = (PdfDictionary)this.GetCollection();
            var previous = outline.Previous;

            newOutline.GetDictionary()[PdfName.Parent] = dictionary.MakeIndirect(true);

            // Head case: newOutline becomes First, and removing its Prev clears any stale link.
            // Otherwise adding B before C in A,C sets B.Prev to A, A.Next to B, C.Prev to B and
            // B.Next to C.
            if (previous == null)
            {
                outline.GetDictionary()[PdfName.Prev] = newOutline.GetDictionary().MakeIndirect(true);
                newOutline.GetDictionary()[PdfName.Next] = outline.GetDictionary().MakeIndirect(true);
                newOutline.GetDictionary().Remove(PdfName.Prev);

                dictionary[PdfName.First] = newOutline.GetDictionary().MakeIndirect(true);
            }
            else
            {
                newOutline.GetDictionary()[PdfName.Prev] = previous.GetDictionary().MakeIndirect(true);
                previous.GetDictionary()[PdfName.Next] = newOutline.GetDictionary().MakeIndirect(true);
                outline.GetDictionary()[PdfName.Prev] = newOutline.GetDictionary().MakeIndirect(true);
                newOutline.GetDictionary()[PdfName.Next] = outline.GetDictionary().MakeIndirect(true);
            }

            GetParentOutline().UpdateCounts();
        }

        /// <summary>
        /// Adds a human-readable outline before the specified outline.
        /// </summary>
        public PdfOutline AddBefore(PdfOutline outline, string title)
        {
            var item = PdfOutline.Create();
            item.Title = title;
            AddBefore(outline, item);
            return item;
        }

        /// <summary>
        /// Adds a human-readable outline before the first outline.
        /// </summary>
        public void AddFirst(PdfOutline outline)
        {
            if (outline == null)
            {
                throw new ArgumentNullException(nameof(outline));
            }

            if (outline.GetDictionary().ContainsKey(PdfName.Parent))
            {
                throw new ArgumentException(Res.GetString("Error_Exception_Argument_NewOutlineIsNotValid"), nameof(outline));
            }

            // The parent is created only on this path, so an add is what turns an empty,
            // parentless collection into a stored one.
            var parent = getParent();

            if (parent == null)
            {
                parent = createParent();
            }

            var dictionary = parent.GetDictionary();

            // Empty case: the item becomes both First and Last with no sibling links; otherwise
            // AddBefore on the current First handles the relinking and repeats the null and Parent
            // checks.
            if (First == null)
            {
                var item = outline.GetDictionary();

                item[PdfName.Parent] = dictionary.MakeIndirect(true);
                item.Remove(PdfName.Prev);
                item.Remove(PdfName.Next);

                dictionary[PdfName.First] = item.MakeIndirect(true);
                dictionary[PdfName.Last] = item.MakeIndirect(true);

                GetParentOutline().UpdateCounts();
            }
            else
            {
                AddBefore(First, outline);
            }
        }

        /// <summary>
        /// Adds a human-readable outline before the first outline.
        /// </summary>
        public PdfOutline AddFirst(string title)
        {
            var item = PdfOutline.Create();
            item.Title = title;
            AddFirst(item);
            return item;
        }

        /// <summary>
        /// Adds a human-readable outline after the last outline.
        /// </summary>
        public void AddLast(PdfOutline outline)
        {
            if (outline == null)
            {
                throw new ArgumentNullException(nameof(outline));
            }

            if (outline.GetDictionary().ContainsKey(PdfName.Parent))
            {
                throw new ArgumentException(Res.GetString("Error_Exception_Argument_NewOutlineIsNotValid"), nameof(outline));
            }

            var parent = getParent();

            if (parent == null)
            {
                parent = createParent();
            }

            var dictionary = parent.GetDictionary();

            // Mirrors AddFirst: an empty list gets a single First and Last item, otherwise
            // AddAfter on the current Last appends.
            if (Last == null)
            {
                var item = outline.GetDictionary();

                item[PdfName.Parent] = dictionary.MakeIndirect(true);
                item.Remove(PdfName.Prev);
                item.Remove(PdfName.Next);

                dictionary[PdfName.First] = item.MakeIndirect(true);
                dictionary[PdfName.Last] = item.MakeIndirect(true);

                GetParentOutline().UpdateCounts();
            }
            else
            {
                AddAfter(Last, outline);
            }
        }

        /// <summary>
        /// Adds a human-readable outline after the last outline.
        /// </summary>
        public PdfOutline AddLast(string title)
        {
            var item = PdfOutline.Create();
            item.Title = title;
            AddLast(item);
            return item;
        }

        /// <summary>
        /// Removes a human-readable outline from <see cref="First"/>.
        /// </summary>
        public void RemoveFirst()
        {
            // RemoveOutlineCore itself does not check for emptiness, so the guard here turns an
            // empty list into a described InvalidOperationException.
            if (First == null)
            {
                throw new InvalidOperationException(Res.GetString("Error_InvalidOperation_EmptyOutlines"));
            }

            RemoveOutlineCore(First);
        }

        /// <summary>
        /// Removes a human-readable outline from <see cref="Last"/>.
        /// </summary>
        public void RemoveLast()
        {
            // Same guard as RemoveFirst, for the tail end of the chain.
            if (Last == null)
            {
                throw new InvalidOperationException(Res.GetString("Error_InvalidOperation_EmptyOutlines"));
            }

            RemoveOutlineCore(Last);
        }
    }
}
