/// <summary>A table row height in points and its rule.</summary>
internal readonly struct Uj
{
	public Uj(double height, ParagraphAlignment rule)
	{
		Height = height;
		Rule = rule;
	}

	public double Height { get; }
	public ParagraphAlignment Rule { get; }
}
