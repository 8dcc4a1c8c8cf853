/// <summary>
/// Element contract whose Content string is read and written through paired overloads.
/// </summary>
[P("HTMLMetaElement")]
internal interface IHtmlMetaElement : IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
    string Content();

    void Content(string value);
}
