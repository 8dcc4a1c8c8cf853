/// <summary>
/// Matches elements through FlagHelper.MatchesTag, ignoring scope. Its text is the bare tag, and
/// visitors receive the tag through VisitTag.
/// </summary>
internal sealed class TagSelector : IRepeatRule
{
	private readonly string tag;

	public TagSelector(string tag)
	{
		this.tag = tag;
	}

	public SelectorKind Kind
	{
		get
		{
			return SelectorKind.Tag;
		}
	}

	public string Text
	{
		get
		{
			return this.tag;
		}
	}

	public bool Matches(IElement element, IElement scope)
	{
		return FlagHelper.MatchesTag(element, this.tag);
	}

	public void Visit(ISelectorVisitor visitor)
	{
		visitor.VisitTag(this.tag);
	}
}
