/// <summary>
/// Element type adding no members: it passes the source and optional name to ElementBase with
/// DefaultArgs.CA and default flags.
/// </summary>
internal sealed class StoreHandle : ElementBase, vt, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
    public StoreHandle(ConfigSource source, string name = null) : base(source, DefaultArgs.CA, name, default(ElementFlags))
    {
    }
}
