/*
 * Enumerates the children of an ItemSource by pulling them from a cursor. ReadChildren gets the
 * cursor from owner.ipk() and yields cursor.ipp() for as long as cursor.Z() returns true.
 * ItemEnumerator wraps that sequence with the same reuse rule as the other enumerators here:
 * GetEnumerator returns this instance once on the creating thread after state -2, and a fresh copy
 * sharing Owner otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class ItemSource
{
    private sealed class ItemEnumerator : IEnumerable<ChildNode>, IEnumerator<ChildNode>
    {
        /// <summary>
        /// 0 means not started, 1 means reading children, -1 means finished, and -2 means disposed
        /// or reusable.
        /// </summary>
        private int state;

        private readonly int initialThreadId;

        internal ItemSource Owner;

        private IEnumerator<ChildNode> children;

        private ChildNode current;

        public ItemEnumerator(int state)
        {
            this.state = state;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        public ChildNode Current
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
            if (state == 0)
            {
                // The child sequence is opened on the first MoveNext, so the cursor is not created
                // until iteration actually begins.
                children = ReadChildren(Owner).GetEnumerator();
                state = 1;
            }
            if (state != 1)
            {
                return false;
            }
            if (children.MoveNext())
            {
                current = children.Current;
                return true;
            }
            // After the last child, state -1 makes every further MoveNext return false.
            state = -1;
            return false;
        }

        public void Dispose()
        {
            children = null;
            // State -2 lets the creating thread's next GetEnumerator call reuse this object.
            state = -2;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public IEnumerator<ChildNode> GetEnumerator()
        {
            ItemEnumerator enumerator;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                enumerator = this;
            }
            else
            {
                enumerator = new ItemEnumerator(0);
                enumerator.Owner = Owner;
            }
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static IEnumerable<ChildNode> ReadChildren(ItemSource owner)
        {
            // Because ReadChildren is a yield iterator, ipk() runs only on its first MoveNext. Z()
            // is checked before each ipp(), so a cursor that starts out with Z() false yields
            // nothing.
            var cursor = owner.ipk();
            while (cursor.Z())
            {
                yield return cursor.ipp();
            }
        }
    }
}
