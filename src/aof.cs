using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The leaves after b (b itself first when U is set), staying in its section when t is set.
/// </summary>
internal sealed class aof : IEnumerable<ContainerNode2>
{
	public ContainerNode2 b;
	public bool U;
	public bool t;

	public aof(int state)
	{
	}

	public IEnumerator<ContainerNode2> GetEnumerator()
	{
		if (U)
		{
			yield return b;
		}
		for (ContainerNode2 node = b.NextLeaf(t); node != null; node = node.NextLeaf(t))
		{
			yield return node;
		}
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
