/// <summary>Line dash styles.</summary>
internal enum Hk
{
	Solid,
	Dash
}
