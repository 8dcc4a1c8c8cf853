/// <summary>
/// What the horizontal position of a floating object is measured from.
/// </summary>
internal enum FontStyleValue
{
	Margin,
	Page,
	Column,
	Character,
	LeftMargin,
	RightMargin,
	InsideMargin,
	OutsideMargin
}
