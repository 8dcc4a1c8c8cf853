/// <summary>
/// Element contract that adds one query returning an integer scroll amount.
/// </summary>
[P("HTMLMarqueeElement")]
internal interface IHtmlMarqueeElement : IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
    int GetScrollAmount();
}
