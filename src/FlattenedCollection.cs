/*
 * Flattens the owner's content into a stream of ContentToken values in three phases. First come
 * the tokens of the ContainerNode3 items in Owner.iuz() that pass alo.ffq.y. Next comes a pass
 * over every node of Owner.iuz(): a ContentToken is yielded directly, a ContainerNode3 whose u
 * passes StringHelper.Z against DefaultArgs.V is expanded into its Z tokens, and other nodes are
 * skipped. Last come the tokens of the containers that pass alo.ffq.U. MoveNextInContainers and
 * MoveNextInNodes share the tokens field, which is drained before either of them advances its own
 * source. As with the other enumerators here, GetEnumerator reuses this object once on the
 * creating thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class FlattenedCollection : ElementBase, IContentContainer, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
    private sealed class FlattenedEnumerator : IEnumerable<ContentToken>, IEnumerator<ContentToken>
    {
        /// <summary>
        /// 0 means not started, 1 means leading containers, 2 means all nodes, 3 means deferred
        /// containers, -1 means finished, and -2 means disposed or reusable.
        /// </summary>
        private int state;

        private readonly int initialThreadId;

        internal FlattenedCollection Owner;

        /// <summary>
        /// Built in state 0 but not enumerated until phase 3, because a LINQ Where query runs only
        /// when it is iterated.
        /// </summary>
        private IEnumerable<ContainerNode3> deferredContainers;

        private IEnumerator<ContainerNode3> containers;

        private IEnumerator<ContentNode> nodes;

        /// <summary>
        /// Holds the token enumerator of the container currently being expanded; a null value means
        /// no container is open.
        /// </summary>
        private IEnumerator<ContentToken> tokens;

        private ContentToken current;

        public FlattenedEnumerator(int state)
        {
            this.state = state;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        public ContentToken Current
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
                    // Each phase calls Owner.iuz() again instead of reusing one enumeration.
                    IEnumerable<ContainerNode3> leadingContainers = Owner.iuz().OfType<ContainerNode3>().Where(alo.ffq.y);
                    deferredContainers = Owner.iuz().OfType<ContainerNode3>().Where(alo.ffq.U);
                    containers = leadingContainers.GetEnumerator();
                    state = 1;
                }
                if (state == 1)
                {
                    if (MoveNextInContainers())
                    {
                        return true;
                    }
                    // Each phase disposes its source before opening the next one, so at most one
                    // of containers and nodes is open at any time.
                    containers.Dispose();
                    containers = null;
                    nodes = Owner.iuz().GetEnumerator();
                    state = 2;
                }
                if (state == 2)
                {
                    if (MoveNextInNodes())
                    {
                        return true;
                    }
                    nodes.Dispose();
                    nodes = null;
                    containers = deferredContainers.GetEnumerator();
                    state = 3;
                }
                if (state == 3)
                {
                    if (MoveNextInContainers())
                    {
                        return true;
                    }
                    containers.Dispose();
                    containers = null;
                    // A finished run ends in state -1, so further MoveNext calls fall through
                    // every phase check and return false.
                    state = -1;
                }
                return false;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Returns true with current set while the open token enumerator has items. At its end, the
        /// enumerator is disposed and cleared, so the caller moves on to its next source.
        /// </summary>
        private bool TryAdvanceTokens()
        {
            if (tokens == null)
            {
                return false;
            }
            if (tokens.MoveNext())
            {
                current = tokens.Current;
                return true;
            }
            tokens.Dispose();
            tokens = null;
            return false;
        }

        /// <summary>
        /// Example: containers C1 with tokens a and b, C2 with no tokens, and C3 with token c yield
        /// a, b and c, and then false once containers ends.
        /// </summary>
        private bool MoveNextInContainers()
        {
            while (true)
            {
                if (TryAdvanceTokens())
                {
                    return true;
                }
                if (!containers.MoveNext())
                {
                    return false;
                }
                tokens = containers.Current.Z.GetEnumerator();
            }
        }

        private bool MoveNextInNodes()
        {
            while (true)
            {
                if (TryAdvanceTokens())
                {
                    return true;
                }
                // The outer loop continues until a token is found or the nodes run out, so skipped
                // nodes cost no extra call from the caller.
                if (!nodes.MoveNext())
                {
                    return false;
                }
                ContentNode node = nodes.Current;
                ContainerNode3 container = node as ContainerNode3;
                if (container != null)
                {
                    // A container that fails this check is skipped along with all of its tokens,
                    // and nothing is yielded for it.
                    if (StringHelper.Z(((IElement)container).u, DefaultArgs.V))
                    {
                        tokens = container.Z.GetEnumerator();
                    }
                }
                else if (node is ContentToken)
                {
                    current = (ContentToken)node;
                    return true;
                }
            }
        }

        /// <summary>
        /// Releases whichever inner enumerators are still open, innermost first, and marks the
        /// state -2 so that GetEnumerator can reuse this object.
        /// </summary>
        public void Dispose()
        {
            if (tokens != null)
            {
                tokens.Dispose();
            }
            if (nodes != null)
            {
                nodes.Dispose();
            }
            if (containers != null)
            {
                containers.Dispose();
            }
            deferredContainers = null;
            containers = null;
            tokens = null;
            nodes = null;
            state = -2;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public IEnumerator<ContentToken> GetEnumerator()
        {
            FlattenedEnumerator enumerator;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                enumerator = this;
            }
            else
            {
                enumerator = new FlattenedEnumerator(0);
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
