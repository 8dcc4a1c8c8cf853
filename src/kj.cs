/// <summary>A table cell width.</summary>
internal readonly struct kj
{
	public kj(double value, pj unit)
	{
		Value = value;
		Unit = unit;
	}

	public double Value { get; }
	public pj Unit { get; }
}
