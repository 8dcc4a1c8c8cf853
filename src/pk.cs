/// <summary>How a shape is mirrored.</summary>
internal enum pk
{
	None,
	Horizontal,
	Vertical,
	Both
}
