/// <summary>Underline kinds of a run.</summary>
internal enum Aj
{
	None,
	Underline
}
