/// <summary>Sides of a table cell.</summary>
internal enum QZ
{
	Left,
	Top,
	Right,
	Bottom
}
