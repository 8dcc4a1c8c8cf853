/// <summary>
/// Element built with flag defaults and no flags; IsEnabled reads and writes its Enabled keyword
/// via FlagHelper.
/// </summary>
internal sealed class FlaggedObject : ElementBase, IToggleable
{
    public FlaggedObject(ConfigSource config, string name = null) : base(config, DefaultArgs.Flag, name, ElementFlags.Empty) { }

    public bool IsEnabled
    {
        get => FlagHelper.GetFlag(this, CharsetKeyword.Enabled);
        set => FlagHelper.SetFlag(this, CharsetKeyword.Enabled, value);
    }
}
