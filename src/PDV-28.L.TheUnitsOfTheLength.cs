/*
 * Pairs a double with a unit, where Percent is the only unit ParseUnit recognizes, and provides
 * parsing, invariant-culture formatting, equality and ordering.
 */
using System;
using System.Globalization;

internal partial struct Measurement : IEquatable<Measurement>, IComparable<Measurement>, uy, Alignment
{
	private readonly double value;

	private readonly Measurement.Unit unit;

	public Measurement(double value, Measurement.Unit unit)
	{
		this.value = value;
		this.unit = unit;
	}

	public string FormatValue()
	{
		return this.value.ToString(CultureInfo.InvariantCulture) + this.GetUnitSuffix();
	}

	public double GetMagnitude()
	{
		return this.value;
	}

	public Measurement.Unit GetUnit()
	{
		return this.unit;
	}

	public string GetUnitSuffix()
	{
		if (this.unit == Measurement.Unit.Percent)
		{
			return oL.P;
		}
		return string.Empty;
	}

	public static bool TryParse(string text, out Measurement result)
	{
		double number;
		// LL.Z gives the number through its out parameter and returns the text passed to
		// ParseUnit. Unless ParseUnit returns Percent, the parse fails and the result is left at
		// its default.
		Measurement.Unit unit = Measurement.ParseUnit(LL.Z(text, out number));
		if (unit != Measurement.Unit.None)
		{
			result = new Measurement(number, unit);
			return true;
		}
		result = default(Measurement);
		return false;
	}

	public static Measurement.Unit ParseUnit(string text)
	{
		if (!(text == StringLookup.Z(-1718197825)))
		{
			return Measurement.Unit.None;
		}
		return Measurement.Unit.Percent;
	}

	/// <summary>
	/// Ignores target and returns the stored value unchanged.
	/// </summary>
	public double ConvertTo(Measurement.Unit target)
	{
		return this.value;
	}

	public bool Equals(Measurement other)
	{
		return this.value == other.value && this.unit == other.unit;
	}

	/// <summary>
	/// Orders by value alone, so 5 Percent and 5 None compare as 0 even though Equals tells them
	/// apart.
	/// </summary>
	public int CompareTo(Measurement other)
	{
		return this.value.CompareTo(other.value);
	}

	public override bool Equals(object obj)
	{
		return obj is Measurement && this.Equals((Measurement)obj);
	}

	public override int GetHashCode()
	{
		return this.value.GetHashCode();
	}
}
