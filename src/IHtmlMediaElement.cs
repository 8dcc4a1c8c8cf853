/// <summary>
/// Media element contract, also a ww and a form field, that returns a string answer for a type
/// query and adds text tracks by kind, label and language.
/// </summary>
[P("HTMLMediaElement")]
internal interface IHtmlMediaElement : IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor, ww, IFormField
{
    [P("canPlayType")]
    string canPlayType(string type);

    [P("addTextTrack")]
    V7 addTextTrack(string kind, string label, string language);
}
