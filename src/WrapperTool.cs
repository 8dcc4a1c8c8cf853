/// <summary>
/// Holds a document's Block-category items. When the collection is empty, a LayoutBlock is added
/// directly, and node, container, image or path elements are first wrapped in a new LayoutBlock.
/// </summary>
internal sealed class WrapperTool : ItemCollection<LayoutBlock>
{
    internal WrapperTool(Document2 document) : base(document, new Category[]
    {
        Category.Block
    })
    {
    }

    internal override EditResult ResolveAdd(Document2 item, EditContext context)
    {
        if (Count > 0)
        {
            return base.ResolveAdd(item, context);
        }
        if (item is LayoutBlock)
        {
            Add((LayoutBlock)item);
            return item.u();
        }
        if (item is NavigableNode || item is ContainerNode2 || item is ImageElement || item is PathElement)
        {
            LayoutBlock block = new LayoutBlock(item.Z());
            Add(block);
            // The block is added before the item is resolved into it, using a context taken from
            // the block's own u().Z() chain.
            return block.E8Fgu(item, ((Document2)block).u().Z());
        }
        return Z().E8Fgu(item, context);
    }
}
