/// <summary>
/// Content host reporting a pseudo-element type string and a Ux style.
/// </summary>
[P("CSSPseudoElement")]
internal interface ICssPseudoElement : IContentHost
{
    [P("type")]
    string Type { get; }

    [P("style")]
    Ux Style { get; }
}
