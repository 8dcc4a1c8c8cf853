/// <summary>A run of text with one character format (gpi).</summary>
internal sealed class Ac : NavigableNode
{
	private string text;
	private CharFormat format = new CharFormat();

	public Ac(DocumentModel document, string text)
		: base(document)
	{
		// A null text is stored as the empty string, so Text() never returns null.
		this.text = text ?? string.Empty;
	}

	public string Text() { return text; }
	public CharFormat gpi() { return format; }

	public override Category GetElementKind() { return Category.Run; }

	protected override Document2 CloneElement(bool deep)
	{
		Ac copy = new Ac(Z(), text);
		// The clone is given the result of format.Copy() in place of this run's own CharFormat
		// object.
		copy.format = format.Copy();
		copy.Z(jpr());
		return copy;
	}
}
