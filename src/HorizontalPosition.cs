/// <summary>A horizontal offset in points from the given origin.</summary>
internal readonly struct HorizontalPosition
{
	public HorizontalPosition(double value, LengthUnit unit, rW origin)
	{
		Value = UnitConverter.ToPoints(value, unit);
		Origin = origin;
	}

	public double Value { get; }
	public rW Origin { get; }
}
