/*
 * Walks the owner's elements, taken from Owner.Elements().Z(), and yields only the items for which
 * bUFgZ() is true and bUFgu() is false. One object acts as both the sequence and its cursor.
 * GetEnumerator hands back this same instance once, if the state is -2 and the caller is on the
 * creating thread; otherwise it returns a fresh copy that shares Owner. Owner must be set before
 * the first MoveNext, because the inner enumerator is opened lazily there.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class ContentGroup : ElementBase, IContentSource, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
    private sealed class ContentEnumerator : IEnumerable<ContentItem>, IEnumerator<ContentItem>
    {
        /// <summary>
        /// 0 means not started, 1 means walking the inner enumerator, -1 means finished, and -2
        /// means disposed or not yet handed out by GetEnumerator.
        /// </summary>
        private int state;

        private readonly int initialThreadId;

        internal ContentGroup Owner;

        private IEnumerator<ContentItem> items;

        private ContentItem current;

        public ContentEnumerator(int state)
        {
            this.state = state;
            // Recorded so that GetEnumerator reuses this instance only on the thread that built
            // it.
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        public ContentItem Current
        {
            get
            {
                return current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        public bool MoveNext()
        {
            try
            {
                // The first MoveNext opens the inner enumerator, so the element query runs at
                // iteration time, not at GetEnumerator time.
                if (state == 0)
                {
                    items = Owner.Elements().Z();
                    state = 1;
                }
                if (state != 1)
                {
                    return false;
                }
                while (items.MoveNext())
                {
                    ContentItem item = items.Current;
                    // Items that fail either test are skipped inside this loop, so one MoveNext
                    // call may consume many inner items.
                    if (item.bUFgZ() && !item.bUFgu())
                    {
                        current = item;
                        return true;
                    }
                }
                // Once the inner items run out, state becomes -1, so any later MoveNext returns
                // false at once.
                DisposeInnerEnumerator();
                items = null;
                return false;
            }
            catch
            {
                // An exception releases the inner enumerator and marks the state -2 before it is
                // rethrown.
                Dispose();
                throw;
            }
        }

        private void DisposeInnerEnumerator()
        {
            state = -1;
            if (items != null)
            {
                items.Dispose();
            }
        }

        public void Dispose()
        {
            // Only state 1 holds an open inner enumerator; states 0 and -1 have nothing left to
            // release.
            if (state == 1)
            {
                DisposeInnerEnumerator();
            }
            items = null;
            state = -2;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public IEnumerator<ContentItem> GetEnumerator()
        {
            ContentEnumerator enumerator;
            // For example, a first foreach over the sequence gets this object, while a second
            // foreach, or a call from another thread, gets a new ContentEnumerator(0).
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                enumerator = this;
            }
            else
            {
                enumerator = new ContentEnumerator(0);
                enumerator.Owner = Owner;
            }
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
