/*
 * Walks NodeChain neighbours lazily in either direction through PreviousLeaf or NextLeaf, passing
 * deep through unchanged.
 */
using System.Collections.Generic;

internal sealed partial class NodeChain : ContainerNode2, IChildProvider, FontContainer, IPdfElement
{
    internal new IEnumerable<NodeChain> EnumerateBackward(bool includeSelf, bool deep)
    {
        // The walk starts at this node when includeSelf is set. It stops at the first null or at a
        // neighbour that is not a NodeChain, because the as cast then yields null.
        for (NodeChain node = includeSelf ? this : PreviousLeaf(deep) as NodeChain; node != null; node = node.PreviousLeaf(deep) as NodeChain)
        {
            yield return node;
        }
    }

    internal new IEnumerable<NodeChain> EnumerateForward(bool includeSelf, bool deep)
    {
        for (NodeChain node = includeSelf ? this : NextLeaf(deep) as NodeChain; node != null; node = node.NextLeaf(deep) as NodeChain)
        {
            yield return node;
        }
    }
}
