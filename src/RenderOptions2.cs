/*
 * Abstract base that holds rendering parameters as public mutable fields. Scale, Ratio and
 * Tolerance default to 1, and the other numbers default to 0. Subclasses supply Apply. ToString
 * writes every field along with a palette label.
 */
using System.Runtime.CompilerServices;

internal abstract partial class RenderOptions2
{
	public int Width;

	public int Height;

	public int Depth;

	public int Pitch;

	public PaletteType Palette;

	public int Margin;

	public int Offset;

	public int Level;

	public int Count;

	public int Index;

	public int Limit;

	public int Mode;

	public float Scale = 1f;

	public double Ratio = 1.0;

	public double Tolerance = 1.0;

	[SpecialName]
	public abstract void Apply(object value);

	protected RenderOptions2()
	{
	}

	public override string ToString()
	{
		string text = string.Empty;
		// The label comes from GetPaletteType, not from the Palette field. It stays empty for any
		// palette type other than the four listed.
		switch (this.GetPaletteType())
		{
		case PaletteType.Gray:
			text = StringLookup.Get(-1718328254);
			break;
		case PaletteType.Rgb:
			text = StringLookup.Get(-1718328234);
			break;
		case PaletteType.Cmyk:
			text = StringLookup.Get(-1718328222);
			break;
		case PaletteType.Indexed:
			text = StringLookup.Get(-1718328212);
			break;
		}
		return StringLookup.Get(-1718110664) + this.Width + StringLookup.Get(-1718336512) + this.Height + StringLookup.Get(-1718337822) + this.Pitch + StringLookup.Get(-1718191244) + this.Depth + StringLookup.Get(-1718337812) + this.Margin + StringLookup.Get(-1718336488) + this.Offset + StringLookup.Get(-1718337800) + this.Level + StringLookup.Get(-1718328104) + this.Count + StringLookup.Get(-1718337909) + this.Scale + StringLookup.Get(-1718337890) + this.Ratio + StringLookup.Get(-1718337865) + this.Tolerance + StringLookup.Get(-1718328087) + text + StringLookup.Get(-1718338235) + this.Index + StringLookup.Get(-1718338220) + this.Limit + StringLookup.Get(-1718338199) + this.Mode;
	}
}
