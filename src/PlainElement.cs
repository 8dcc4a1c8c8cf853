/// <summary>
/// Element built with DefaultArgs.uh, flagged self-closing and special, with an optional prefix.
/// </summary>
[H]
internal sealed class PlainElement : ElementBase
{
    public PlainElement(ConfigSource owner, string prefix = null)
        : base(owner, DefaultArgs.uh, prefix, ElementFlags.SelfClosing | ElementFlags.Special)
    {
    }
}
