/// <summary>
/// Horizontal alignment of a floating object given as a keyword instead of a length; None when the
/// position is a length.
/// </summary>
internal enum FontSizeKeyword
{
	None,
	Left,
	Center,
	Right,
	Inside,
	Outside
}
