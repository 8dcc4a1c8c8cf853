using SautinSoft.Pdf;

/// <summary>
/// One text line laid out as a paragraph. Z() is where the first line starts, u() the left indent
/// of the rest, y() the line spacing: positive values are multiples, others exact heights.
/// </summary>
internal sealed class uV : ShapeCollection
{
	private double firstLine;
	private double indent;
	private double spacing;
	private PdfTextAlignment alignment;

	public uV() : base(SO.Line)
	{
	}

	public new double Z() { return firstLine; }
	public new void Z(double value) { firstLine = value; }
	public new double u() { return indent; }
	public new void u(double value) { indent = value; }
	public new double y() { return spacing; }
	public new void y(double value) { spacing = value; }
	public PdfTextAlignment jos() { return alignment; }
	public void jos(PdfTextAlignment value) { alignment = value; }
}
