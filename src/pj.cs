/// <summary>Units of a table width.</summary>
internal enum pj
{
	Point,
	Percent
}
