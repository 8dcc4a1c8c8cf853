using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;

/// <summary>
/// One visible glyph. Left and right run along the text direction; the baseline (D) is across
/// it. SetTop, SetBottom, SetAscentLine and SetXHeight take offsets from the baseline, so set the
/// baseline first. The base members u() and y() are hidden by the font size and the opacity:
/// cast to LayerItem for the top and bottom edges.
/// </summary>
internal sealed class TextObject : LayerItem
{
	private readonly GlyphInfo glyph;
	private readonly bool hidden;
	private FontDescriptor3 font;
	private PdfPoint origin;
	private double advanceOffset;
	private double fontSize;
	private PdfColor color;
	private double opacity;
	private bool bold;
	private double scale;
	private double baselineShift;
	private double baseline;
	private double ascentLine;
	private double xHeight;
	private bool underline;
	private bool strikeout;
	private FontBinding link;

	public TextObject(PdfTextContent content, GlyphInfo glyph)
	{
		this.glyph = glyph;
		// Text drawn with neither fill nor stroke is collected only when invisible text is kept,
		// and stays hidden in the output.
		this.hidden = !(content.Format.Text.IsStroked || content.Format.Text.IsFilled);
		this.opacity = 1.0;
	}

	public new GlyphInfo Z() { return glyph; }
	public FontDescriptor3 ifq() { return font; }
	public void SetFont(FontDescriptor3 value) { font = value; }
	public PdfPoint GetOrigin() { return origin; }
	public void SetOrigin(PdfPoint value) { origin = value; }
	public double GetAdvanceOffset() { return advanceOffset; }
	public void SetAdvanceOffset(double value) { advanceOffset = value; }
	public new double u() { return fontSize; }
	public double GetFontSize() { return fontSize; }
	public void SetFontSize(double value) { fontSize = value; }
	public PdfColor ifs() { return color; }
	public void SetColor(PdfColor value) { color = value; }
	public new double y() { return opacity; }
	public void SetOpacity(double value) { opacity = value; }
	/// <summary>True when the glyph is drawn bold: stroked over its fill, or drawn twice.</summary>
	public bool ify() { return bold; }
	public void ify(bool value) { bold = value; }
	public void SetStrokedAndFilled(bool value) { bold = value; }
	public double GetScale() { return scale; }
	public void SetScale(double value) { scale = value; }
	public double GetBaselineShift() { return baselineShift; }
	public void SetBaselineShift(double value) { baselineShift = value; }
	public double D() { return baseline; }
	public void SetBaseline(double value) { baseline = value; }
	public new void SetTop(double offset) { ((LayerItem)this).u(baseline + offset); }
	public new void SetBottom(double offset) { ((LayerItem)this).y(baseline + offset); }
	public double GetAscentLine() { return ascentLine; }
	public void SetAscentLine(double offset) { ascentLine = baseline + offset; }
	public double GetXHeight() { return xHeight; }
	public void SetXHeight(double offset) { xHeight = baseline + offset; }
	public new void SetId(uint value) { ((LayerItem)this).Z(value); }
	public new uint GetId() { return hzo(); }
	public new void SetRotation(int value) { hzp(value); }
	public bool ift() { return underline; }
	public void ift(bool value) { underline = value; }
	public bool ifu() { return strikeout; }
	public void ifu(bool value) { strikeout = value; }
	public bool ifz() { return hidden; }
	public FontBinding ifv() { return link; }
	public void Z(FontBinding value) { link = value; }

	/// <summary>True when the glyph's text is made only of spaces.</summary>
	public bool iga()
	{
		string text = glyph.jok();
		return text.Length > 0 && text.All(c => c == ' ' || c == '\u00A0');
	}

	public override void MoveVertically(double offset)
	{
		base.MoveVertically(offset);
		baseline += offset;
		ascentLine += offset;
		xHeight += offset;
	}
}
