/*
 * Holds one border side as drawn: colour, opacity, width and whether it is dashed. Each field is
 * set once in the constructor and only read afterwards.
 */
using SautinSoft.Pdf.Content;

/// <summary>One side of a table cell border.</summary>
internal sealed class tV
{
	private readonly PdfColor color;
	private readonly double opacity;
	private readonly double width;
	private readonly bool dashed;

	public tV(PdfColor color, double opacity, double width, bool dashed)
	{
		this.color = color;
		this.opacity = opacity;
		this.width = width;
		this.dashed = dashed;
	}

	public PdfColor Z() { return color; }
	public double jml() { return opacity; }
	public double u() { return width; }
	public bool jmm() { return dashed; }
}
