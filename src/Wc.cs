/// <summary>Alignment of a tab stop.</summary>
internal enum Wc
{
	Left,
	Center,
	Right,
	Decimal
}
