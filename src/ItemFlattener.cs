/*
 * Flatten lazily chains, in order, the entries each selector from Z() yields for the source.
 * GetParentChain yields the start node first, then each y() result, stopping at the first one that
 * is null or not a GQ.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

internal sealed partial class ItemFlattener
{
	#region Methods

	internal IEnumerable<PageEntry> Flatten(Document2 source)
	{
		var selectors = Z();
		foreach (var item in selectors)
		{
			var entries = item.Z(source);
			foreach (var element in entries)
			{
				yield return element;
			}
		}
	}

	internal static IEnumerable<GQ> GetParentChain(GQ start)
	{
		var node = start;
		while (node != null)
		{
			yield return node;
			node = node.y() as GQ;
		}
	}

	#endregion
}
#pragma warning restore 1574
#pragma warning restore 1591
