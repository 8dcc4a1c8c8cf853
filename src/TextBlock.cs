using System;

/// <summary>
/// Glyphs that share one rotation other than 0, 90 and 270 and one baseline. The bounds are in page
/// space; the glyphs are measured along the text direction.
/// </summary>
internal sealed class TextBlock : ObjectLayer
{
	private int baseline;

	public int GetBaseline() { return baseline; }
	public void SetBaseline(int value) { baseline = value; }
	public new void SetId(uint value) { ((LayerItem)this).Z(value); }
	public new uint GetId() { return hzo(); }
	public new void SetId(double value) { ((LayerItem)this).Z((uint)value); }
}
