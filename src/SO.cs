/// <summary>The role of a shape collection in the page layout.</summary>
internal enum SO
{
	Body,
	Columns,
	Column,
	Line,
	Span,
	TextBox,
	Cell
}
