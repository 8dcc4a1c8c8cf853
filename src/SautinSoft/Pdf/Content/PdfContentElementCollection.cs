using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using SautinSoft.Pdf.Content.Marked;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents a collection of the <see cref="PdfContentElement"/>.
    /// The collection supports the simple enumeration and direct changings.
    /// To recursive enumerate <see cref="PdfContentGroup"/>, start the enumeration on the <see cref="PdfContent"/>.
    /// To enumerate elements with transform matrix, use <see cref="All()"/> or <see cref="All(PdfMatrix)"/>.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    public sealed class PdfContentElementCollection : ICollection, ICollection<PdfContentElement>
    {
        bool ICollection<PdfContentElement>.IsReadOnly => (GetOwner().EnumerateElements(true).LastOrDefault() as PdfContent)?.IsInvalid() == true;

        bool ICollection.IsSynchronized => false;

        /// <summary>
        /// The collection never locks this object itself. It exists only for callers that
        /// synchronize through ICollection.
        /// </summary>
        object ICollection.SyncRoot => syncRoot;

        /// <summary>
        /// The elements form a doubly linked list. head.Previous and tail.Next stay null, count
        /// equals the number of linked elements, and every linked element's Collection points back
        /// here. Membership depends only on that back-reference, so an element can sit in at most
        /// one collection at a time.
        /// </summary>
        private PdfContentElement head, tail;
        private int count;
        /// <summary>
        /// Every structural change bumps this value, and enumerators throw when it differs from
        /// their snapshot. Under default unchecked arithmetic it wraps instead of throwing.
        /// </summary>
        private uint version;
        private readonly PdfContentGroup owner;
        private readonly object syncRoot = new object();

        internal PdfContentElementCollection(PdfContentGroup owner)
        {
            this.owner = owner;
        }

        internal PdfContentGroup GetOwner()
        {
            return owner;
        }

        /// <summary>
        /// Gets the count of elements contained in the collection.
        /// </summary>
        public int Count => count;

        /// <summary>
        /// Gets the first element in the collection.
        /// </summary>
        public PdfContentElement First => head;

        /// <summary>
        /// Gets the last element in the collection.
        /// </summary>
        public PdfContentElement Last => tail;

        /// <summary>
        /// Adds the specified PDF element at the end of the collection.
        /// </summary>
        /// <param name="element">The element to add.</param>
        /// <exception cref="InvalidOperationException">
        /// Element is already contained in some collection. 
        /// </exception>
        public void AddLast(PdfContentElement element)
        {
            // This is checked before NotifyChanged, so a rejected element leaves the owner
            // unmarked. An element already in this collection is rejected too, so it can never be
            // linked twice.
            if (element.Collection != null)
                throw ExceptionFactory.hge(new object[] { StringLookup.Z(-1718232169), StringLookup.Z(-1718232145) });

            GetOwner().NotifyChanged();

            element.SetCollection(this);
            // In an empty list the new element becomes both head and tail. tail is assigned after
            // the branch in both cases.
            if (head == null)
                head = element;
            else
            {
                tail.SetNext(element);
                element.SetPrevious(tail);
            }

            tail = element;

            count++;
            version++;
        }

        /// <summary>
        /// Adds the specified PDF element at the beginning of the collection.
        /// </summary>
        /// <param name="element">The element to add.</param>
        /// <exception cref="InvalidOperationException">
        /// Element is already contained in some collection. 
        /// </exception>
        public void AddFirst(PdfContentElement element)
        {
            // Same rules as AddLast, mirrored at the head.
            if (element.Collection != null)
                throw ExceptionFactory.hge(new object[] { StringLookup.Z(-1718232169), StringLookup.Z(-1718232145) });

            GetOwner().NotifyChanged();

            element.SetCollection(this);
            if (head == null)
                tail = element;
            else
            {
                head.SetPrevious(element);
                element.SetNext(head);
            }

            head = element;

            count++;
            version++;
        }

        /// <summary>
        /// Adds the specified PDF element after the contained element.
        /// </summary>
        /// <param name="containedElement">The element in the collection. The new element will be added after the contained element.</param>
        /// <param name="element">The element to add after the contained element.</param>
        /// <exception cref="ArgumentNullException">containedElement or element</exception>
        /// <exception cref="System.InvalidOperationException">
        /// containedElement is not contained in the collection. 
        /// -or- 
        /// Element is already contained in some collection.
        /// </exception>
        public void AddAfter(PdfContentElement containedElement, PdfContentElement element)
        {
            if (containedElement == null)
                throw new ArgumentNullException(StringLookup.Z(-1718232499));
            if (element == null)
                throw new ArgumentNullException(StringLookup.Z(-1718232486));
            // Contains only compares the element's back-reference, so this check takes constant
            // time.
            if (!Contains(containedElement))
                throw ExceptionFactory.hgf(new object[] { StringLookup.Z(-1718232169), StringLookup.Z(-1718232145) });
            if (element.Collection != null)
                throw ExceptionFactory.hge(new object[] { StringLookup.Z(-1718232169), StringLookup.Z(-1718232145) });

            GetOwner().NotifyChanged();

            element.SetCollection(this);

            // The old successor is relinked before containedElement.Next is overwritten below.
            // Doing these steps the other way round would lose the rest of the list.
            if (containedElement.Next == null)
                tail = element;
            else
            {
                containedElement.Next.SetPrevious(element);
                element.SetNext(containedElement.Next);
            }

            element.SetPrevious(containedElement);
            containedElement.SetNext(element);

            count++;
            version++;
        }

        /// <summary>
        /// Adds the specified PDF element before the contained element.
        /// </summary>
        /// <param name="containedElement">The element in the collection. The new element will be added before the contained element.</param>
        /// <param name="element">The element to add before the contained element.</param>
        /// <exception cref="ArgumentNullException">containedElement or element</exception>
        /// <exception cref="System.InvalidOperationException">
        /// containedElement is not contained in the collection. 
        /// -or- 
        /// Element is already contained in some collection.
        /// </exception>
        public void AddBefore(PdfContentElement containedElement, PdfContentElement element)
        {
            if (containedElement == null)
                throw new ArgumentNullException(StringLookup.Z(-1718232473));
            if (element == null)
                throw new ArgumentNullException(StringLookup.Z(-1718232468));
            if (!Contains(containedElement))
                throw ExceptionFactory.hgf(new object[] { StringLookup.Z(-1718232169), StringLookup.Z(-1718232145) });
            if (element.Collection != null)
                throw ExceptionFactory.hge(new object[] { StringLookup.Z(-1718232169), StringLookup.Z(-1718232145) });

            GetOwner().NotifyChanged();

            element.SetCollection(this);

            // Mirror of AddAfter: the old predecessor is relinked before containedElement.Previous
            // is overwritten.
            if (containedElement.Previous == null)
                head = element;
            else
            {
                containedElement.Previous.SetNext(element);
                element.SetPrevious(containedElement.Previous);
            }

            element.SetNext(containedElement);
            containedElement.SetPrevious(element);

            count++;
            version++;
        }

        /// <summary>
        /// Adds a new <see cref="PdfContentMark"/> to the end or before the specified element
        /// representing the mark start point.
        /// </summary>
        /// <param name="tag">The tag of the mark to add.</param>
        /// <param name="nextElement">When specified, the new mark is added before this element, otherwise to the end.</param>
        /// <returns>A newly created mark.</returns>
        public PdfContentMark AddMarkStart(PdfContentMarkTag tag, PdfContentElement nextElement = null)
        {
            // Start and point marks each get a fresh, empty property dictionary. An end mark gets
            // a default tag and no properties.
            PdfContentMark element = new PdfContentMark(((PdfContentElement)GetOwner()).GetDocument(), PdfContentMarkType.Start, tag, PdfContentMarkProperties.FromCollection(PdfDictionary.Create()));

            // If nextElement is not in this collection, AddBefore throws after the mark has been
            // created, and the mark stays unattached.
            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new <see cref="PdfContentMark"/> to the end or before the specified element
        /// representing the mark point.
        /// </summary>
        /// <param name="tag">The tag of the mark to add.</param>
        /// <param name="nextElement">When specified, the new mark is added before this element, otherwise to the end.</param>
        /// <returns>A newly created mark.</returns>
        public PdfContentMark AddMarkPoint(PdfContentMarkTag tag, PdfContentElement nextElement = null)
        {
            PdfContentMark element = new PdfContentMark(((PdfContentElement)GetOwner()).GetDocument(), PdfContentMarkType.Point, tag, PdfContentMarkProperties.FromCollection(PdfDictionary.Create()));

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new <see cref="PdfContentMark"/> to the end or before the specified element
        /// representing the mark end point.
        /// </summary>
        /// <param name="nextElement">When specified, the new mark is added before this element, otherwise to the end.</param>
        /// <returns>A newly created mark.</returns>
        public PdfContentMark AddMarkEnd(PdfContentElement nextElement = null)
        {
            PdfContentMark element = new PdfContentMark(((PdfContentElement)GetOwner()).GetDocument(), PdfContentMarkType.End, default(PdfContentMarkTag), null);

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new <see cref="PdfContentGroup"/> to the end or before the specified element.
        /// </summary>
        /// <param name="nextElement">When specified, the new group is added before this element, otherwise to the end.</param>
        /// <returns>A newly created group.</returns>
        public PdfContentGroup AddGroup(PdfContentElement nextElement = null)
        {
            PdfContentGroup element = new PdfContentGroup(((PdfContentElement)GetOwner()).GetDocument(), null);

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new <see cref="PdfTextContent"/> to the end or before the specified element.
        /// </summary>
        /// <param name="encodedText">The text to be drawned.</param>
        /// <param name="font">The font to apply.</param>
        /// <param name="size">The font size to apply.</param>
        /// <param name="nextElement">When specified, the new text is added before this element, otherwise to the end.</param>
        /// <returns>A newly created text.</returns>
        public PdfTextContent AddText(PdfEncodedContentString encodedText, PdfBasicFont font, double size, PdfContentElement nextElement = null)
        {
            PdfTextContent element = new PdfTextContent(((PdfContentElement)GetOwner()).GetDocument());
            element.EncodedText = encodedText;
            element.Format.Text.SetFont(font, size);

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new <see cref="PdfPathContent"/> to the end or before the specified element.
        /// </summary>
        /// <param name="nextElement">When specified, the new path is added before this element, otherwise to the end.</param>
        /// <returns>A newly created path.</returns>
        public PdfPathContent AddPath(PdfContentElement nextElement = null)
        {
            PdfPathContent element = new PdfPathContent(((PdfContentElement)GetOwner()).GetDocument());

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new <see cref="PdfImageContent"/> to the end or before the specified element.
        /// </summary>
        /// <param name="image">The image to display.</param>
        /// <param name="nextElement">When specified, the new image is added before this element, otherwise to the end.</param>
        /// <returns>A newly created image.</returns>
        public PdfImageContent AddImage(PdfImage image, PdfContentElement nextElement = null)
        {
            PdfImageContent element = new PdfImageContent(((PdfContentElement)GetOwner()).GetDocument(), false, null);
            element.Image = image;

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new <see cref="PdfFormContent"/> to the end or before the specified element.
        /// </summary>
        /// <param name="form">The external form to display.</param>
        /// <param name="nextElement">When specified, the new form is added before this element, otherwise to the end.</param>
        /// <returns>A newly created form.</returns>
        public PdfFormContent AddForm(PdfForm form, PdfContentElement nextElement = null)
        {
            PdfFormContent element = new PdfFormContent(((PdfContentElement)GetOwner()).GetDocument(), null);
            element.Form = form;

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new <see cref="PdfShadingContent"/> to the end or before the specified element.
        /// </summary>
        /// <param name="shading">The shading to display.</param>
        /// <param name="nextElement">When specified, the new shading is added before this element, otherwise to the end.</param>
        /// <returns>A newly created shading.</returns>
        public PdfShadingContent AddShading(PdfShading shading, PdfContentElement nextElement = null)
        {
            PdfShadingContent element = new PdfShadingContent(((PdfContentElement)GetOwner()).GetDocument(), null);
            element.Shading = shading;

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new clone of the specified element to the end or before the specified element.
        /// </summary>
        /// <param name="element">The element to clone and add.</param>
        /// <param name="nextElement">When specified, the new element is added before this element, otherwise to the end.</param>
        /// <returns>A newly created element.</returns>
        public PdfContentElement AddClone(PdfContentElement element, PdfContentElement nextElement = null)
        {
            if (element == null)
                throw new ArgumentNullException(StringLookup.Z(-1718232455));

            // The clone is inserted, not the argument, so the argument can stay in whatever
            // collection holds it. The clone is created for the owner's document.
            element = element.CloneElement(((PdfContentElement)GetOwner()).GetDocument());

            if (nextElement == null)
                AddLast(element);
            else
                AddBefore(nextElement, element);

            return element;
        }

        /// <summary>
        /// Adds a new clone of the specified element to the end or before the specified element.
        /// </summary>
        /// <param name="element">The element to clone and add.</param>
        /// <param name="nextElement">When specified, the new element is added before this element, otherwise to the end.</param>
        /// <returns>A newly created element.</returns>
        public TPdfContentElement AddClone<TPdfContentElement>(TPdfContentElement element, PdfContentElement nextElement = null)
            where TPdfContentElement : PdfContentElement
        {
            // The cast throws InvalidCastException if the clone's runtime type is not
            // TPdfContentElement.
            return (TPdfContentElement)this.AddClone((PdfContentElement)element, nextElement);
        }

        /// <summary>
        /// Removes the specified element from the collection.
        /// </summary>
        /// <param name="element">The element to remove from the collection.</param>
        /// <returns>true if element was contained and successfully removed; otherwise, false.</returns>
        public bool Remove(PdfContentElement element)
        {
            // A null element, or one from another collection, returns false without notifying the
            // owner or bumping version.
            if (Contains(element))
            {
                GetOwner().NotifyChanged();

                // The neighbours are relinked while element.Previous and element.Next are still
                // intact. Those links are cleared only afterwards.
                if (element.Previous == null)
                    this.head = element.Next;
                else
                    element.Previous.SetNext(element.Next);

                if (element.Next == null)
                    this.tail = element.Previous;
                else
                    element.Next.SetPrevious(element.Previous);

                /* Remove element and close the gap in linked list */

                element.SetCollection(null);
                // The detached element keeps no pointers into this list, so a later insert
                // elsewhere starts from clean links.
                element.SetPrevious(null);
                element.SetNext(null);

                count--;
                version++;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Removes the last element from the collection.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Collection is empty.</exception>
        public void RemoveLast()
        {
            // This is an explicit empty check, because Remove(null) would return false silently.
            if (tail == null)
                throw ExceptionFactory.hga(new object[] { StringLookup.Z(-1718232145) });

            Remove(tail);
        }

        /// <summary>
        /// Removes the first element from the collection.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Collection is empty.</exception>
        public void RemoveFirst()
        {
            if (head == null)
                throw ExceptionFactory.hga(new object[] { StringLookup.Z(-1718232145) });

            Remove(head);
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        public void Clear()
        {
            GetOwner().NotifyChanged();

            // Next is read before the links are cleared, since current.Next is null afterwards.
            // Each element is detached so it can be inserted again elsewhere.
            for (var current = head; current != null; )
            {
                var next = current.Next;

                current.SetCollection(null);
                current.SetPrevious(null);
                current.SetNext(null);

                current = next;
            }

            head = null;
            tail = null;

            count = 0;
            version++;
        }

        /// <summary>
        /// Determines whether an element is in the collection.
        /// </summary>
        /// <param name="element">The element to locate in the collection.</param>
        /// <returns>true if element is found in the collection; otherwise, false. 
        /// Returns false if element is null.</returns>
        public bool Contains(PdfContentElement element)
        {
            return element != null && element.Collection == this;
        }

        /// <summary>
        /// Copies all the elements of the collection to a compatible one-dimensional System.Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from System.Collections.Generic.ICollection<T>. The System.Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(PdfContentElement[] array, int arrayIndex)
        {
            // The enumerator throws if the list changes during the copy. There is no bounds check,
            // so a short array raises IndexOutOfRangeException after the earlier slots have been
            // written.
            foreach (PdfContentElement element in this)
                array[arrayIndex++] = element;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that iterates through the collection.</returns>
        public IEnumerator<PdfContentElement> GetEnumerator()
        {
            // Because this is an iterator, the version snapshot is taken on the first MoveNext,
            // not when GetEnumerator is called.
            uint startVersion = version;
            PdfContentElement current = head;

            while (current != null)
            {
                if (startVersion != version)
                    throw ExceptionFactory.hgn();

                yield return current;

                current = current.Next;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="AllEnumerable"/>.
        /// </summary>
        /// <returns>An enumerator that iterates through the <see cref="AllEnumerable"/>.</returns>
        public AllEnumerable All()
        {
            // The walk starts from the identity, so the reported transforms contain only the group
            // transforms nested below this collection.
            return new AllEnumerable(this, PdfMatrix.Identity);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="AllEnumerable"/> with the specified transformation.
        /// </summary>
        /// <param name="transform">The transformation matrix to concatenate.</param>
        /// <returns>An enumerator that iterates through the <see cref="AllEnumerable"/> with the specified transformation.</returns>
        public AllEnumerable All(PdfMatrix transform)
        {
            return new AllEnumerable(this, transform);
        }

        /// <summary>
        /// Moves the elements from the first to the last specified element into a new <see cref="PdfContentGroup"/>,
        /// which is added in place of them.
        /// </summary>
        /// <param name="first">The first element to move into the group.</param>
        /// <param name="last">The last element to move into the group.</param>
        /// <returns>A newly created group.</returns>
        /// <exception cref="ArgumentNullException">first or last</exception>
        /// <exception cref="System.InvalidOperationException">first or last is not contained in the collection.</exception>
        public PdfContentGroup Group(PdfContentElement first, PdfContentElement last)
        {
            if (first == null)
                throw new ArgumentNullException(StringLookup.Z(-1718232570));
            if (last == null)
                throw new ArgumentNullException(StringLookup.Z(-1718232557));
            if (!Contains(first) || !Contains(last))
                throw ExceptionFactory.hgf(new object[] { StringLookup.Z(-1718232169), StringLookup.Z(-1718232145) });

            // The group is inserted right before first, so once the range has moved it occupies
            // the range's old place.
            PdfContentGroup group = AddGroup(first);

            for (var current = first; current != null; )
            {
                // next is read before Remove, which clears current.Next.
                var next = current.Next;

                Remove(current);
                group.Elements.AddLast(current);

                // The loop stops after moving last. When first == last, exactly one element is
                // moved.
                if (current == last)
                    break;

                current = next;
            }

            return group;
        }

        void ICollection.CopyTo(Array array, int index)
        {
            // The cast throws InvalidCastException unless array is a PdfContentElement[].
            CopyTo((PdfContentElement[])array, index);
        }

        void ICollection<PdfContentElement>.Add(PdfContentElement element)
        {
            AddLast(element);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerable structure providing the recursive enumeration and removing for the elements.
        /// It doesn't enumerates the <see cref="PdfContent.Groups"/> elements, but includes the actual <see cref="PdfContent.GroupTransform"/> into the transforms.
        /// It doesn't includes some another transformations
        /// like paths' coordinates altering, <see cref="PdfContentProperties.Matrix"/> concatenations, childs' <see cref="PdfContentFormat"/> enumeration, etc.
        /// </summary>
        public readonly struct AllEnumerable : IEnumerable<PdfContentElement>
        {
            private readonly PdfContentElementCollection elements;
            private readonly PdfMatrix initialTransform;

            internal AllEnumerable(PdfContentElementCollection collection, PdfMatrix transform)
            {
                this.elements = collection;
                this.initialTransform = transform;
            }

            private static bool IsInside(PdfContentElement element, PdfContentElement group)
            {
                for (var c = element?.Collection; c != null; c = ((PdfContentElement)c.GetOwner()).Collection)
                    if ((object)c.GetOwner() == group)
                        return true;
                return false;
            }

            /// <summary>
            /// Removes all elements in the collection that match the conditions defined by the specified predicate.
            /// </summary>
            /// <param name="predicate">
            /// A function to test each element for a condition and whether the element should be removed.
            /// The second parameter of the function is the current transformation matrix that the element is located in.
            /// </param>
            /// <param name="removeEmptyGroups">When element removes, removes its empty parent groups in the collection.</param>
            /// <returns>A count of elements that were removed </returns>
            public int Remove(Func<PdfContentElement, PdfMatrix, bool> predicate, bool removeEmptyGroups = true)
            {
                // Version checks are turned off because the removals below change the versions of
                // the collections being walked.
                using (var enumerator = new AllEnumerator(elements, initialTransform, false))
                {
                    enumerator.MoveNext();
                    var element = enumerator.Current;
                    var transform = enumerator.Transform;

                    int removed = 0;

                    while (element != null)
                    {
                        // The enumerator is advanced before the predicate runs. Removing the
                        // element therefore does not cut the walk, because its Next has already
                        // been read.
                        enumerator.MoveNext();

                        if (predicate(element, transform))
                        {
                            while (IsInside(enumerator.Current, element))
                                enumerator.MoveNext();

                            var collection = element.Collection;
                            collection.Remove(element);
                            removed++;

                            // The loop climbs only while the emptied collection is nested, so the
                            // root collection is never removed, even when it is empty. Each
                            // removed group adds to the count. For example, removing the only
                            // element of group B, where B is the only element of group A and A
                            // sits in the root, returns 3.
                            if (removeEmptyGroups)
                                while (collection != elements && collection.Count == 0)
                                {
                                    var parentCollection = collection.GetOwner().Collection;
                                    parentCollection.Remove(collection.GetOwner());
                                    collection = parentCollection;
                                    removed++;
                                }
                        }

                        element = enumerator.Current;
                        transform = enumerator.Transform;
                    }

                    return removed;
                }
            }

            /// <summary>
            /// Removes all elements in the collection that match the conditions defined by the specified predicate.
            /// </summary>
            /// <param name="predicate">
            /// A function to test each element for a condition and whether the element should be removed.
            /// The second parameter of the function is the current transformation matrix that the element is located in.
            /// </param>
            /// <param name="removeEmptyGroups">When element removes, removes its empty parent groups in the collection.</param>
            /// <returns>A count of elements that were removed </returns>
            public int Remove(Func<PdfContentElement, bool> predicate, bool removeEmptyGroups = true)
            {
                // Same walk as the overload above, but the predicate does not receive the
                // transform.
                using (var enumerator = new AllEnumerator(elements, initialTransform, false))
                {
                    enumerator.MoveNext();
                    var element = enumerator.Current;

                    int removed = 0;

                    while (element != null)
                    {
                        enumerator.MoveNext();

                        if (predicate(element))
                        {
                            while (IsInside(enumerator.Current, element))
                                enumerator.MoveNext();

                            var collection = element.Collection;
                            collection.Remove(element);
                            removed++;

                            if (removeEmptyGroups)
                                while (collection != elements && collection.Count == 0)
                                {
                                    var parentCollection = collection.GetOwner().Collection;
                                    parentCollection.Remove(collection.GetOwner());
                                    collection = parentCollection;
                                    removed++;
                                }
                        }

                        element = enumerator.Current;
                    }

                    return removed;
                }
            }

            /// <summary>
            /// Returns an enumerator that iterates through the <see cref="AllEnumerable"/>.
            /// </summary>
            /// <returns>An enumerator that iterates through the <see cref="AllEnumerable"/>.</returns>
            public AllEnumerator GetEnumerator()
            {
                // The public struct return lets foreach avoid boxing. The interface
                // implementations below box the enumerator.
                return new AllEnumerator(elements, initialTransform);
            }

            IEnumerator<PdfContentElement> IEnumerable<PdfContentElement>.GetEnumerator()
            {
                return new AllEnumerator(elements, initialTransform);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new AllEnumerator(elements, initialTransform);
            }
        }

        /// <summary>
        /// Enumerates a content including groups and their elements.
        /// </summary>
        public struct AllEnumerator : IEnumerator<PdfContentElement>
        {
            /// <summary>
            /// Gets the current allocated element containing a transformation matrix.
            /// </summary>
            public readonly PdfContentElement Current => current;

            /// <summary>
            /// Gets the current transformation matrix of the element.
            /// </summary>
            public readonly PdfMatrix Transform => transforms.Peek();

            object IEnumerator.Current => current;

            private readonly PdfContentElementCollection root;
            /// <summary>
            /// current is null both before the first MoveNext and after the end has been reached.
            /// This flag tells the two states apart.
            /// </summary>
            private bool notStarted;
            /// <summary>
            /// The stack holds one entry per nesting level: that collection's version when the walk
            /// entered it. It is null when checks are off. Copies of this struct share these
            /// stacks, because only the references are copied.
            /// </summary>
            private Stack<uint> versions;
            private PdfContentElement current;
            /// <summary>
            /// The top entry is the transform for the current level, and the bottom entry is the
            /// initial transform. For example, with root transform T, entering group G pushes
            /// Multiply(G.Transform, T). Entering H inside G then pushes Multiply(H.Transform, that
            /// value). A group is reported with its parent's transform, because its own transform
            /// is pushed only when the walk steps into its elements.
            /// </summary>
            private Stack<PdfMatrix> transforms;

            internal AllEnumerator(PdfContentElementCollection collection, PdfMatrix transform, bool checkVersions = true)
            {
                this.root = collection;
                this.current = null;
                this.notStarted = true;

                if (checkVersions)
                {
                    this.versions = new Stack<uint>();
                    this.versions.Push(collection.version);
                } else
                    this.versions = null;

                this.transforms = new Stack<PdfMatrix>();
                this.transforms.Push(transform);
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            /// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
            public bool MoveNext()
            {
                PdfContentElementCollection collection;
                PdfContentElement element;

                if (current == null)
                {
                    if (!notStarted)
                        return false;

                    notStarted = false;

                    var blank = root;
                    collection = blank;
                    element = blank.First;
                }
                else
                {
                    // This is a pre-order walk. A group is yielded first, and the next call
                    // descends into its elements.
                    if (current is PdfContentGroup group)
                    {
                        var blank = group.Elements;
                        collection = blank;
                        element = blank.First;
                        versions?.Push(blank.version);

                        transforms.Push(PdfMatrix.Multiply(group.Transform, transforms.Peek()));
                    }
                    else
                    {
                        // collection is null here if current was detached after it was yielded,
                        // and the check below then throws.
                        collection = current.Collection;
                        element = current.Next;
                    }
                }


                while (true)
                {
                    // A mismatch means the collection at this level changed after the walk entered
                    // it.
                    if (collection == null || versions != null && versions.Peek() != collection.version)
                        throw ExceptionFactory.hgn();

                    if (element != null)
                        break;

                    // Reaching the end of the root finishes the walk. current is reset to null,
                    // and notStarted being false makes later calls return false.
                    if (collection == root)
                    {
                        current = null;
                        return false;
                    }

                    // At the end of a nested list, the walk resumes after the owning group in the
                    // parent and drops this level's version and transform. An empty group takes
                    // this path immediately, so every push is matched by a pop.
                    element = collection.GetOwner().Next;
                    collection = collection.GetOwner().Collection;
                    _ = versions?.Pop();
                    _ = transforms.Pop();
                }

                current = element;
                return true;
            }

            /// <summary>
            /// Releases all resources used.
            /// </summary>
            public void Dispose()
            {
                // After Dispose, reading Transform throws NullReferenceException because
                // transforms is null.
                current = null;

                if (versions != null)
                {
                    versions.Clear();
                    versions = null;
                }

                transforms.Clear();
                transforms = null;
            }

            void IEnumerator.Reset()
            {
                current = null;
                notStarted = true;

                if (versions != null)
                {
                    versions.Clear();
                    versions.Push(root.version);
                }

                transforms.Clear();
                transforms.Push(PdfMatrix.Identity);
            }
        }
    }
}
