/// <summary>
/// Presents a named pseudo-element with its own style and passes property setting, attribute
/// setting, append checks and appends unchanged to the wrapped target. SetAttribute calls the
/// target's own method, while the other members go through the IContentHost interface.
/// </summary>
internal sealed class ForwardingHandler : ICssPseudoElement, IContentHost
{
	private readonly ContentTarget target;

	private readonly string name;

	private readonly CssStyle style;

	string ICssPseudoElement.Type
	{
		get
		{
			return this.name;
		}
	}

	CssStyle ICssPseudoElement.Style
	{
		get
		{
			return this.style;
		}
	}

	public ForwardingHandler(ContentTarget target, string name, CssStyle style)
	{
		this.target = target;
		this.name = name;
		this.style = style;
	}

	void IContentHost.SetProperty(string name, PropertyValue value, bool important)
	{
		((IContentHost)this.target).SetProperty(name, value, important);
	}

	bool IContentHost.CanAppend(ContentItem item)
	{
		return ((IContentHost)this.target).CanAppend(item);
	}

	void IContentHost.Append(ContentItem item)
	{
		((IContentHost)this.target).Append(item);
	}

	void IContentHost.SetAttribute(string name, PropertyValue value, bool important)
	{
		this.target.SetAttribute(name, value, important);
	}
}
