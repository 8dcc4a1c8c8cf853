/// <summary>
/// Holds the ImageElement items of a Document2, restricted to Category.Image. While the collection
/// has any item, ResolveOrAdd defers to the base logic. When it is empty, an ImageElement is added
/// directly, and a NavigableNode, ContainerNode2 or PathElement is wrapped in a new ImageElement
/// that is added and has the element attached. Any other element is attached through
/// Z().AttachNode.
/// </summary>
internal sealed class ResourceCache : ItemCollection<ImageElement>
{
    internal ResourceCache(Document2 document)
        : base(document, new Category[] { Category.Image })
    {
    }

    internal override EditResult ResolveOrAdd(Document2 element, EditContext context)
    {
        if (Count > 0)
        {
            return base.ResolveOrAdd(element, context);
        }
        if (element is ImageElement)
        {
            element.Z((IEditorOperation)null);
            Add((ImageElement)element);
            return element.u();
        }
        if (element is NavigableNode || element is ContainerNode2 || element is PathElement)
        {
            ImageElement image = new ImageElement(element.Z());
            Add(image);
            return image.AttachNode(element, ((Document2)image).u().Z());
        }
        return Z().AttachNode(element, context);
    }
}
