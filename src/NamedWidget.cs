/// <summary>
/// Element built from a config source, passing DefaultArgs.XA, the optional name and
/// ElementFlags.Named to the base.
/// </summary>
internal sealed class NamedWidget : ElementBase
{
    public NamedWidget(ConfigSource source, string name = null) : base(source, DefaultArgs.XA, name, ElementFlags.Named)
    {
    }
}
