/*
 * Lazy walks over ContentNode objects: two follow the chain linked through b, and one visits a
 * node and everything reachable through its C lists.
 */
using System.Collections.Generic;

internal static class NodeEnumerators
{
    internal static IEnumerable<ContentNode> FollowingSiblings(this ContentNode node)
    {
        ContentNode current = node;
        while ((current = current.b) != null)
        {
            yield return current;
        }
    }

    internal static IEnumerable<ContentNode> SelfAndFollowingSiblings(this ContentNode node)
    {
        ContentNode current = node;
        // Unlike FollowingSiblings, the starting node is yielded even when its b is null.
        do
        {
            yield return current;
        }
        while ((current = current.b) != null);
    }

    internal static IEnumerable<ContentNode> DescendantsAndSelf(this ContentNode node)
    {
        Stack<ContentNode> stack = new Stack<ContentNode>();
        stack.Push(node);
        while (stack.Count > 0)
        {
            ContentNode current = stack.Pop();
            yield return current;
            int index = current.C.u;
            // Children are pushed last to first, so C[0] is popped and its whole subtree yielded
            // before later children, giving pre-order without recursion.
            while (index > 0)
            {
                stack.Push(current.C[--index]);
            }
        }
    }
}
