/*
 * Yields a root node first and then every node that NodeFilter.Z(root, true, null) produces for
 * it. For example, if that call yields A and then B, the sequence is root, A, B. The class is both
 * sequence and enumerator. GetEnumerator reuses this instance once on the creating thread after
 * state -2; otherwise it builds a new one. Either way, it copies RootArgument into root, so every
 * run starts from the argument that was supplied.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class FilteredSequence : ContentFilter
{
    private sealed class FilteredEnumerator : IEnumerable<ContentNode>, IEnumerator<ContentNode>
    {
        /// <summary>
        /// 0 means the root is still to be yielded, 1 means the root has been yielded, 2 means
        /// walking descendants, -1 means finished, and -2 means disposed or reusable.
        /// </summary>
        private int state;

        private readonly int initialThreadId;

        /// <summary>
        /// RootArgument is the value supplied by the creator; root is the working copy that
        /// GetEnumerator sets from it.
        /// </summary>
        internal ContentNode RootArgument;

        private ContentNode root;

        private IEnumerator<ContentNode> descendants;

        private ContentNode current;

        public FilteredEnumerator(int state)
        {
            this.state = state;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        public ContentNode Current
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
                    // The root is yielded with no check at all, so a null root is still returned
                    // as the first item.
                    current = root;
                    state = 1;
                    return true;
                }
                if (state == 1)
                {
                    // The descendant query is created only on the second MoveNext, after the
                    // caller has already seen the root.
                    descendants = NodeFilter.Z<ContentNode>(root, true, (Func<ContentNode, bool>)null).GetEnumerator();
                    state = 2;
                }
                if (state != 2)
                {
                    return false;
                }
                if (descendants.MoveNext())
                {
                    current = descendants.Current;
                    return true;
                }
                // When the descendants are exhausted, state becomes -1 and every later MoveNext
                // returns false.
                DisposeDescendants();
                descendants = null;
                return false;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void DisposeDescendants()
        {
            state = -1;
            if (descendants != null)
            {
                descendants.Dispose();
            }
        }

        public void Dispose()
        {
            // Only state 2 holds an open descendant enumerator that must be disposed.
            if (state == 2)
            {
                DisposeDescendants();
            }
            descendants = null;
            state = -2;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public IEnumerator<ContentNode> GetEnumerator()
        {
            FilteredEnumerator enumerator;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                enumerator = this;
            }
            else
            {
                enumerator = new FilteredEnumerator(0);
            }
            enumerator.root = RootArgument;
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
