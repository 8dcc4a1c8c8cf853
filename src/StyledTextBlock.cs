/// <summary>
/// An ElementBase created with DefaultArgs.AA, the StyledText flag and an optional name.
/// </summary>
internal sealed class StyledTextBlock : ElementBase
{
    public StyledTextBlock(ConfigSource source, string name = null) : base(source, DefaultArgs.AA, name, ElementFlags.StyledText)
    {
    }
}
