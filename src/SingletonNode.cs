/*
 * Shared stateless repeat rule exposed as the sole Instance behind a private constructor.
 */
#pragma warning disable 1591

// ReSharper disable All

internal sealed class SingletonNode : IRepeatRule
{
	public static readonly IRepeatRule Instance = new SingletonNode();

	public QL GetKind()
	{
		return QL.t;
	}

	public string GetText()
	{
		return string.Concat(LayoutRules.L, LayoutRules.u);
	}

	public void WriteTo(h2 writer)
	{
		writer.h2Fgy(LayoutRules.u);
	}

	public bool IsSameNode(IElement node, IElement other)
	{
		// When other is null, the node is compared with ((ContentNode)node).y.k instead.
		IElement target = other ?? ((ContentNode)node).y.k;
		return node == target;
	}

	private SingletonNode()
	{
	}
}
