/// <summary>
/// Document contract combining node, host, container and accessor roles with disposal; adds loading
/// from a URL, importing or adopting nodes, and running named commands.
/// </summary>
[P("Document")]
internal interface IDocument : ContentNode, IContentHost, IElementContainer, IParentNode, IElementAccessor, US, bS, System.IDisposable
{
    [P("load")]
    void load(string url);

    [P("importNode")]
    ContentNode importNode(ContentNode node, bool deep);

    [P("adoptNode")]
    ContentNode adoptNode(ContentNode node);

    [P("execCommand")]
    bool execCommand(string commandId, bool showUserInterface, string value);
}
