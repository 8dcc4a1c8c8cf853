/// <summary>
/// The character formatting held by a run, a special character or a paragraph mark, with the
/// colour of its underline.
/// </summary>
internal sealed class CharFormat
{
	private ParagraphFormat format = new ParagraphFormat();
	private ColorValue underlineColor;

	public ParagraphFormat Z() { return format; }
	public void Z(ParagraphFormat value) { format = value ?? new ParagraphFormat(); }
	/// <summary>Font size in points.</summary>
	public void C(double size) { format.A = size; }
	/// <summary>Letter spacing in points.</summary>
	public double jiw() { return format.P; }
	public void y(double spacing) { format.P = spacing; }
	public void u(ColorValue color) { format.D = color; }
	public void Z(Aj underline) { format.g = underline; }
	public ColorValue UnderlineColor() { return underlineColor; }
	public void y(ColorValue color) { underlineColor = color; }

	public CharFormat Copy()
	{
		CharFormat copy = new CharFormat();
		copy.format = format.Z();
		copy.underlineColor = underlineColor;
		return copy;
	}
}
