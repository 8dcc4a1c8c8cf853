/// <summary>
/// Element built with DefaultArgs.Jh and the special flag, whose Value property reads and writes
/// through FlagHelper.Z under the key CharsetKeyword.Sh.
/// </summary>
internal sealed class ValueElement : ElementBase, at, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
    public string Value
    {
        get
        {
            return FlagHelper.Z(this, CharsetKeyword.Sh);
        }
        set
        {
            FlagHelper.Z(this, CharsetKeyword.Sh, value, false);
        }
    }

    public ValueElement(ConfigSource owner, string prefix = null)
        : base(owner, DefaultArgs.Jh, prefix, ElementFlags.Special)
    {
    }
}
