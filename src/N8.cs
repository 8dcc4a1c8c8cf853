/// <summary>A special character: a tab or a line or column break.</summary>
internal sealed class N8 : NavigableNode
{
	private readonly Tc kind;
	private CharFormat format = new CharFormat();

	public N8(DocumentModel document, Tc kind)
		: base(document)
	{
		this.kind = kind;
	}

	public Tc Kind() { return kind; }
	public CharFormat hhp() { return format; }

	public override Category GetElementKind() { return Category.SpecialCharacter; }

	protected override Document2 CloneElement(bool deep)
	{
		N8 copy = new N8(Z(), kind);
		copy.format = format.Copy();
		return copy;
	}
}
