/// <summary>How a row height is applied.</summary>
internal enum ParagraphAlignment
{
	Auto,
	AtLeast,
	Exact
}
