/// <summary>Table row properties: height, whether it may break across pages (C) and repeats as header (Z).</summary>
internal sealed class RowFormat
{
	private Uj height;
	private bool allowBreak = true;
	private bool header;

	public Uj Height() { return height; }
	public void Z(Uj value) { height = value; }
	public bool AllowBreak() { return allowBreak; }
	public void C(bool value) { allowBreak = value; }
	public bool Header() { return header; }
	public void Z(bool value) { header = value; }

	public RowFormat Copy() { return (RowFormat)MemberwiseClone(); }
}
