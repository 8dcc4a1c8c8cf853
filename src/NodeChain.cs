using System.Collections.Generic;

internal sealed partial class NodeChain : ContainerNode2, IChildProvider, FontContainer, IPdfElement
{
    /// <summary>
    /// Walks leaves from this node towards the start. The same deep flag applies at every step, and
    /// the walk ends at the first null.
    /// </summary>
    internal new IEnumerable<NodeChain> EnumerateBackward(bool includeSelf, bool deep)
    {
        for (NodeChain node = includeSelf ? this : PreviousLeaf(deep); node != null; node = node.PreviousLeaf(deep))
        {
            yield return node;
        }
    }

    /// <summary>
    /// Mirror of EnumerateBackward, walking towards the end.
    /// </summary>
    internal new IEnumerable<NodeChain> EnumerateForward(bool includeSelf, bool deep)
    {
        for (NodeChain node = includeSelf ? this : NextLeaf(deep); node != null; node = node.NextLeaf(deep))
        {
            yield return node;
        }
    }
}
