/// <summary>
/// The style of an element, optionally based on another (jie); lookups walk that chain.
/// </summary>
internal sealed class ElementStyle : NodeBase2
{
	private ElementStyle basedOn;
	private ParagraphFormat format = new ParagraphFormat();

	public ElementStyle jie() { return basedOn; }
	public void jie(ElementStyle value) { basedOn = value; }
	public ParagraphFormat Format() { return format; }

	/// <summary>Asks the resolver of this style and then of each style it is based on.</summary>
	public bool W8Fgu<T>(NodeBase2 style, ResolveFunc<T> resolver, out T value, object[] args)
	{
		for (ElementStyle current = this; current != null; current = current.basedOn)
		{
			if (resolver(current, out value, args))
			{
				return true;
			}
		}
		value = default(T);
		return false;
	}

	/// <summary>A detached copy sharing the base style.</summary>
	public ElementStyle jio()
	{
		ElementStyle copy = new ElementStyle();
		copy.basedOn = basedOn;
		copy.format = format.Z();
		return copy;
	}

	/// <summary>A detached copy for another document; the base style is not carried over.</summary>
	public NodeBase2 Q8FgZ(CloneContext context)
	{
		ElementStyle copy = new ElementStyle();
		copy.format = format.Z();
		return copy;
	}
}
