/// <summary>
/// Element created with the WrappedText defaults and Wrap flag.
/// </summary>
internal sealed class WrappedTextBlock : ElementBase
{
	public WrappedTextBlock(ConfigSource config, string id = null)
		: base(config, DefaultArgs.WrappedText, id, ElementFlags.Wrap)
	{
	}
}
