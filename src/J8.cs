/// <summary>Border line styles.</summary>
internal enum J8
{
	Single,
	Dashed
}
