/*
 * Yields the LeafElement items among the children (C) of Owner.fdw, flattening one level of
 * grouping. A direct LeafElement child is yielded as it is. A GroupNode2 child is replaced by its
 * own LeafElement children, and all other children are skipped. Example: children L1, G(L2, X,
 * L3), Y yield L1, L2, L3. A group inside a group is not expanded, because a group's children are
 * only tested for LeafElement.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class NestedItemCollection : ItemCollectionBase, IHtmlCollection<LeafElement>, IEnumerable<LeafElement>, IEnumerable
{
    private sealed class NestedItemEnumerator : IEnumerable<LeafElement>, IEnumerator<LeafElement>
    {
        /// <summary>
        /// 0 means not started, 1 means walking, -1 means finished, and -2 means disposed or
        /// reusable.
        /// </summary>
        private int state;

        private readonly int initialThreadId;

        internal NestedItemCollection Owner;

        /// <summary>
        /// The top-level children of Owner.fdw.
        /// </summary>
        private IEnumerator<ContentNode> nodes;

        /// <summary>
        /// The children of the group currently being expanded; a null value means no group is open.
        /// </summary>
        private IEnumerator<ContentNode> children;

        private LeafElement current;

        public NestedItemEnumerator(int state)
        {
            this.state = state;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        public LeafElement Current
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
                if (state == 0)
                {
                    // Opened on the first MoveNext, so the child list is read when iteration
                    // begins, not when GetEnumerator is called.
                    nodes = ((ContentNode)Owner.fdw).C.GetEnumerator();
                    state = 1;
                }
                if (state != 1)
                {
                    return false;
                }
                while (true)
                {
                    // An open group is drained before the next top-level node is read, which keeps
                    // its leaves in document order.
                    if (children != null)
                    {
                        while (children.MoveNext())
                        {
                            LeafElement leaf = children.Current as LeafElement;
                            if (leaf != null)
                            {
                                current = leaf;
                                return true;
                            }
                        }
                        // The finished group enumerator is disposed and cleared, so the next loop
                        // pass reads the following top-level node.
                        children.Dispose();
                        children = null;
                    }
                    if (!nodes.MoveNext())
                    {
                        break;
                    }
                    ContentNode node = nodes.Current;
                    GroupNode2 group = node as GroupNode2;
                    if (group != null)
                    {
                        // The group itself is not yielded; only its LeafElement children are.
                        children = ((ContentNode)group).C.GetEnumerator();
                    }
                    else if (node is LeafElement)
                    {
                        current = (LeafElement)node;
                        return true;
                    }
                }
                // With both levels exhausted, state -1 makes later MoveNext calls return false.
                nodes.Dispose();
                nodes = null;
                state = -1;
                return false;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Releases the inner group enumerator before the outer one. It may be called from the
            // catch block in MoveNext while both are open.
            if (children != null)
            {
                children.Dispose();
            }
            if (nodes != null)
            {
                nodes.Dispose();
            }
            nodes = null;
            children = null;
            state = -2;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public IEnumerator<LeafElement> GetEnumerator()
        {
            NestedItemEnumerator enumerator;
            // The same instance is reused only after state -2 on the creating thread; otherwise a
            // copy with the same Owner is returned.
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                enumerator = this;
            }
            else
            {
                enumerator = new NestedItemEnumerator(0);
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
