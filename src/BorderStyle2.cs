/// <summary>A vertical offset in points from the given origin.</summary>
internal readonly struct BorderStyle2
{
	public BorderStyle2(double value, LengthUnit unit, sj origin)
	{
		Value = UnitConverter.ToPoints(value, unit);
		Origin = origin;
	}

	public double Value { get; }
	public sj Origin { get; }
}
