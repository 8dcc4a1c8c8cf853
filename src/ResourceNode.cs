/*
 * Enumerates descendants through the single child fxh, optionally yielding this node first.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed partial class ResourceNode : GroupNode
{
    internal override IEnumerable<LayoutNode> EnumerateDescendants(bool includeSelf)
    {
        if (includeSelf)
        {
            yield return this;
        }
        // Descent stops when fxh is null or jjk() returns some node other than this one.
        if (fxh == null || (jjk() != null && !ReferenceEquals(jjk(), this)))
        {
            yield break;
        }
        yield return fxh;
        foreach (LayoutNode node in fxh.EnumerateDescendants(false))
        {
            yield return node;
        }
    }
}
