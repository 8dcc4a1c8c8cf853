/*
 * Enumerates the nodes under a group, where children form a sibling chain that starts at
 * firstChild and ends at the first node whose parent is not this group. GetChildren returns direct
 * children only. EnumerateDescendants walks nested groups depth-first, and EnumerateSiblings can
 * also enter the group that a ResourceNode holds.
 */
using System.Collections.Generic;

internal abstract partial class GroupNode : LayoutNode
{
	/// <summary>
	/// Pre-order walk: each child is yielded before its own subtree. With recursive set, it also
	/// goes into a GroupNode child's children and into the group of a ResourceNode child.
	/// </summary>
	internal IEnumerable<LayoutNode> EnumerateSiblings(bool recursive)
	{
		LayoutNode node = this.firstChild;
		while (node != null && node.GetParent() == this)
		{
			yield return node;
			if (recursive)
			{
				if (node is GroupNode)
				{
					foreach (LayoutNode descendant in ((GroupNode)node).EnumerateSiblings(recursive))
					{
						yield return descendant;
					}
				}
				if (node is ResourceNode)
				{
					foreach (LayoutNode descendant in ((ResourceNode)node).GetGroup().EnumerateSiblings(recursive))
					{
						yield return descendant;
					}
				}
			}
			node = node.GetNextSibling();
		}
	}

	/// <summary>
	/// Pre-order over GetChildren that goes into GroupNode children only; unlike EnumerateSiblings,
	/// it does not enter ResourceNode groups.
	/// </summary>
	internal IEnumerable<LayoutNode> EnumerateDescendants(bool includeSelf)
	{
		if (includeSelf)
		{
			yield return this;
		}
		foreach (LayoutNode child in this.GetChildren())
		{
			yield return child;
			GroupNode group = child as GroupNode;
			if (group != null)
			{
				foreach (LayoutNode descendant in group.EnumerateDescendants(false))
				{
					yield return descendant;
				}
			}
		}
	}

	internal IEnumerable<LayoutNode> GetChildren()
	{
		for (LayoutNode node = this.firstChild; node != null && node.GetParent() == this; node = node.GetNextSibling())
		{
			yield return node;
		}
	}
}
