/// <summary>Line joins.</summary>
internal enum Ak
{
	Miter,
	Round,
	Bevel
}
