/// <summary>Units of length.</summary>
internal enum LengthUnit
{
	Point,
	Inch,
	Pixel,
	Centimeter,
	Millimeter,
	Twip,
	Emu
}
