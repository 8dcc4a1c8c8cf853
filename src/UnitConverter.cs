using System;

/// <summary>
/// Converts lengths given in a <see cref="LengthUnit"/> to points (1/72 inch).
/// </summary>
internal static class UnitConverter
{
	/// <summary>
	/// The length in points: an inch is 72 points, a pixel 3/4 point (96 per inch), a centimetre
	/// 72/2.54 points, a twip 1/20 point and an EMU 1/12700 point.
	/// </summary>
	public static double ToPoints(double value, LengthUnit unit)
	{
		switch (unit)
		{
			case LengthUnit.Point:
				return value;
			case LengthUnit.Inch:
				return value * 72.0;
			case LengthUnit.Pixel:
				return value * 0.75;
			case LengthUnit.Centimeter:
				return value * 72.0 / 2.54;
			case LengthUnit.Millimeter:
				return value * 7.2 / 2.54;
			case LengthUnit.Twip:
				return value / 20.0;
			case LengthUnit.Emu:
				return value / 12700.0;
			default:
				throw new ArgumentOutOfRangeException(nameof(unit));
		}
	}
}
