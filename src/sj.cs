/// <summary>What a vertical position is measured from.</summary>
internal enum sj
{
	Page,
	Margin,
	Paragraph,
	Line
}
