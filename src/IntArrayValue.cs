/*
 * Stores an Int32 array behind kind 3, and both accessor pairs share one field.
 */
using System;

internal sealed class IntArrayValue : RenderOptions2
{
	public Int32[] Values;

	public IntArrayValue()
	{
	}

	public override Int32 Kind()
	{
		return 3;
	}

	public override Object GetValue()
	{
		return this.Values;
	}

	public override void Apply(Object value)
	{
		// The cast throws for any value that is not an Int32[] but stores null.
		this.Values = (Int32[])value;
	}

	public Int32[] Values2()
	{
		return this.Values;
	}

	public void SetValues(Int32[] values)
	{
		this.Values = values;
	}
}
