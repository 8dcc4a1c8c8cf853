/// <summary>The block-level nodes of a section, header, text box or table cell.</summary>
internal sealed class ChildCollection2 : ItemCollection<ContainerNode2>
{
	internal ChildCollection2(Document2 owner, params Category[] categories)
		: base(owner, categories)
	{
	}
}
