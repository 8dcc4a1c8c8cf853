/// <summary>A node that resolves the values its style leaves unset.</summary>
internal interface FontContainer
{
	T1 x8FgZ<T1>(NodeBase2 style, ResolveFunc<T1> resolver, object[] args);

	bool? x8FgZ(NodeBase2 style, ResolveFunc<bool?> resolver, object[] args);
}
