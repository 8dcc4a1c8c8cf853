/// <summary>Special characters.</summary>
internal enum Tc
{
	Tab,
	LineBreak,
	ColumnBreak,
	PageBreak
}
