/// <summary>
/// Element contract adding HTML insertion at a jR position, namespaced attribute setting and
/// removal (removal returns a bool), and attachShadow taking an SC and returning mC.
/// </summary>
[P("Element")]
internal interface IElement : ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget
{
    [P("insertAdjacentHTML")]
    void insertAdjacentHTML(jR position, string html);

    [P("setAttributeNS")]
    void setAttributeNS(string namespaceUri, string name, string value);

    [P("removeAttributeNS")]
    bool removeAttributeNS(string namespaceUri, string localName);

    [P("attachShadow")]
    [q(0, false)]
    mC attachShadow(SC init);
}
