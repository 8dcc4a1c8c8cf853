/// <summary>Direction of text in a cell or text box.</summary>
internal enum xj
{
	Horizontal,
	TopToBottom,
	BottomToTop
}
