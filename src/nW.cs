/// <summary>Horizontal alignment of paragraphs and tables.</summary>
internal enum nW
{
	Left,
	Center,
	Right,
	Justify
}
