/// <summary>
/// Element type whose constructor only forwards the source, DefaultArgs.oh, the optional name and
/// flags value 578 to NE.
/// </summary>
internal sealed class DocumentToken : NE, dE, OE, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget
{
    public DocumentToken(ConfigSource source, string name = null)
        : base(source, DefaultArgs.oh, name, (ElementFlags)578u)
    {
    }
}
