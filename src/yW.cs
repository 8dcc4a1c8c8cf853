/// <summary>How text wraps around a floating shape.</summary>
internal enum yW
{
	Inline,
	BehindText,
	InFrontOfText,
	Square,
	TopAndBottom
}
