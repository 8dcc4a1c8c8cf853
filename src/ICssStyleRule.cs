/// <summary>
/// Writable content element whose single member is a read-only Ux Style.
/// </summary>
[P("CSSStyleRule")]
internal interface ICssStyleRule : ContentElement, IWritableNode
{
    [P("style")]
    [K("cssText")]
    Ux Style { get; }
}
