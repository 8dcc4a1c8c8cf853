/// <summary>
/// Abstract content item whose subclasses must read and replace a StyleSet; the constructor passes
/// every argument to ContentItem and clears the lock flag, which only this class can change.
/// </summary>
internal abstract class FlaggedNode : ContentItem
{
    private bool isLocked;
    private bool isPinned;

    internal abstract StyleSet GetStyle();

    internal abstract void SetStyle(StyleSet style);

    public FlaggedNode(ConfigSource source, string name, string value, ElementFlags flags = ElementFlags.None)
        : base(source, name, value, flags)
    {
        this.SetLocked(false);
    }

    internal bool IsLocked()
    {
        return this.isLocked;
    }

    private void SetLocked(bool value)
    {
        this.isLocked = value;
    }

    internal bool IsPinned2()
    {
        return this.isPinned;
    }
}
