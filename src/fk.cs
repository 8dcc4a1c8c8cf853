/// <summary>How a text box adapts to its text.</summary>
internal enum fk
{
	None,
	ResizeShapeToFitText,
	ShrinkTextOnOverflow
}
