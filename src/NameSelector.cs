/// <summary>
/// Matches an element when its Name equals the stored name under StringHelper.AreEqual, ignoring
/// scope. Its text is the name after a looked-up prefix.
/// </summary>
internal sealed class NameSelector : IRepeatRule
{
	private readonly string name;

	public NameSelector(string name)
	{
		this.name = name;
	}

	public SelectorKind Kind
	{
		get
		{
			return SelectorKind.Name;
		}
	}

	public string Text
	{
		get
		{
			return StringLookup.Get(-1718205706) + this.name;
		}
	}

	public void Visit(ISelectorVisitor visitor)
	{
		visitor.VisitName(this.name);
	}

	public bool Matches(IElement element, IElement scope)
	{
		return StringHelper.AreEqual(element.Name, this.name);
	}
}
