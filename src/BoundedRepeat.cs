/*
 * BoundedRepeat is a RepeatNode fixed to LayoutRules.SingleY that decides whether a node stands at
 * an allowed position among its parent's children. That position is counted from the last child
 * backward, over siblings whose u matches the node's by StringHelper.Z. The result is then
 * compared against u() and jnq().
 */
using System;

internal sealed class BoundedRepeat :
    RepeatNode,
    IRepeatRule
{
    public BoundedRepeat(
        int xOffset, int yOffset,
        IRepeatRule value)
        : base(LayoutRules.SingleY,
            xOffset, yOffset,
            value)
    {
    }

    public bool HasValidOccurrence(
        IElement node,
        IElement ancestor)
    {
        var parent = ((ContentNode)node).U;
        if (parent != null)
        {
            var sign = Math.Sign(jnq());
            int diff;

            int count = 0;
            // Counting runs from the last child, so the last matching sibling has count 1. Take
            // jnq() = 2 and u() = 1: counts 1, 3 and 5 give diff 0, 2 and 4 and pass, while count
            // 2 gives diff 1 and fails. If jnq() is 0, only diff 0 passes, because the sign test
            // fails before the modulo runs. A null parent, or a node not found among the children,
            // gives false.
            for (int i = ((ContentNode)parent).C.u - 1;
                 i >= 0;
                 i--)
            {
                if (((ContentNode)parent).C[i] is IElement kid &&
                    StringHelper.Z(((ContentNode)kid).u, ((ContentNode)node).u))
                {
                    ++count;
                    if (kid == node)
                    {
                        diff = count - u();
                        return diff == 0 ||
                            Math.Sign(diff) == sign &&
                            diff % jnq() == 0;
                    }
                }
            }
        }

        return false;
    }
}
