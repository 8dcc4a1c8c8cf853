/// <summary>
/// An ElementBase built from DefaultArgs.t and ElementFlags.Named, with an optional timeZone.
/// </summary>
[H]
internal sealed class NamedElement : ElementBase
{
    public NamedElement(ConfigSource document, string timeZone = null)
        : base(document, DefaultArgs.t, timeZone,
            ElementFlags.Named)
    {
    }
}
