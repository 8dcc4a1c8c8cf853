/// <summary>How line spacing is given.</summary>
internal enum vZ
{
	Multiple,
	AtLeast,
	Exactly
}
