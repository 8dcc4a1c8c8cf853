using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;

/// <summary>
/// A text box: lines measured in the box's own frame, where Z() gives the frame's area. The base
/// bounds are the box in page space.
/// </summary>
internal sealed class kV : ShapeCollection
{
	private PdfQuad frame;

	public kV() : base(SO.TextBox)
	{
	}

	public new PdfQuad Z() { return frame; }
	public new void Z(PdfQuad value) { frame = value; }
}
