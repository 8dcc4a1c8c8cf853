using System;

/// <summary>Rounding of layout values to the steps the word-processing format stores.</summary>
internal static class StyleMapper
{
	/// <summary>Rounds value to the nearest 1/factor: factor 20 gives twentieths of a point.</summary>
	public static double Z(double factor, double value)
	{
		return Math.Round(value * factor, MidpointRounding.AwayFromZero) / factor;
	}

	/// <summary>
	/// Adds the carried remainder to value, rounds to 1/factor and leaves in remainder what the
	/// rounding dropped, so a chain of conversions does not drift.
	/// </summary>
	public static double Z(double factor, double value, ref double remainder)
	{
		value += remainder;
		double rounded = Z(factor, value);
		remainder = value - rounded;
		return rounded;
	}

	/// <summary>Rounds a font size to half points.</summary>
	public static double Z(double value)
	{
		return Z(2.0, value);
	}

	/// <summary>
	/// The factor that turns em-based font metrics into page units for a glyph drawn at the given
	/// size, kept to a hundredth.
	/// </summary>
	public static double ToScale(double fontSize)
	{
		return Math.Round(fontSize, 2, MidpointRounding.AwayFromZero);
	}
}
