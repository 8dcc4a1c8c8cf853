using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The leaves before b (b itself first when U is set), staying in its section when t is set.
/// </summary>
internal sealed class aog : IEnumerable<ContainerNode2>
{
	public ContainerNode2 b;
	public bool U;
	public bool t;

	public aog(int state)
	{
	}

	public IEnumerator<ContainerNode2> GetEnumerator()
	{
		if (U)
		{
			yield return b;
		}
		for (ContainerNode2 node = b.PreviousLeaf(t); node != null; node = node.PreviousLeaf(t))
		{
			yield return node;
		}
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
