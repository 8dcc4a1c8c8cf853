/// <summary>
/// Hands the config source, optional name and the Non flag to the base element.
/// </summary>
internal sealed class DefaultFontItem : ElementBase
{
    public DefaultFontItem(ConfigSource source, string name = null) : base(source, DefaultArgs.m, name, ElementFlags.Non)
    {
    }
}
