/// <summary>Page orientation.</summary>
internal enum VZ
{
	Portrait,
	Landscape
}
