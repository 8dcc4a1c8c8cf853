/// <summary>Which side of a floating shape text may flow on.</summary>
internal enum CW
{
	BothSides,
	Left,
	Right,
	Largest
}
