/// <summary>Line end caps.</summary>
internal enum Nk
{
	Flat,
	Round,
	Square
}
