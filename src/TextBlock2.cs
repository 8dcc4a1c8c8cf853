/// <summary>
/// Element created with the Text defaults and Text flag. Its Text property reads and writes the
/// element's text content.
/// </summary>
internal sealed class TextBlock2 : ElementBase, ITextNode, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
	public string Text
	{
		get
		{
			return this.GetTextContent();
		}
		set
		{
			base.SetTextContent(value);
		}
	}

	public TextBlock2(ConfigSource config, string id = null)
		: base(config, DefaultArgs.Text, id, ElementFlags.Text)
	{
	}
}
