/// <summary>Where a section starts.</summary>
internal enum Gc
{
	NextPage,
	Continuous
}
