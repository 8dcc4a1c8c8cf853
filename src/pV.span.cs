/// <summary>
/// A run of text items on a line that sit close together. y() is the gap that follows the span.
/// </summary>
internal sealed class pV : ShapeCollection
{
	private double trailing;

	public pV() : base(SO.Span)
	{
	}

	public new double y() { return trailing; }
	public new void y(double value) { trailing = value; }
}
