/*
 * Fills a static name-to-ColorValue dictionary once, in the static constructor, and answers
 * lookups by lower-casing the queried name. GetColor returns ColorValue.q when the name is absent,
 * and ContainsColor reports presence.
 */
using System.Collections.Generic;

internal static class NamedColors
{
	static NamedColors()
	{
		// Register uses Dictionary.Add, so each name must be unique or the type initializer
		// throws. Several names share one value, such as ColorValue.t and ColorValue.D.
		NamedColors.Register(StringLookup.Z(-1718198076), ColorValue.fyw);
		NamedColors.Register(StringLookup.Z(-1718198037), ColorValue.fyx);
		NamedColors.Register(StringLookup.Z(-1718214900), ColorValue.fyz);
		NamedColors.Register(StringLookup.Z(-1718215375), ColorValue.t);
		NamedColors.Register(StringLookup.Z(-1718215886), ColorValue.I);
		NamedColors.Register(StringLookup.Z(-1718216193), ColorValue.v);
		NamedColors.Register(StringLookup.Z(-1718216852), ColorValue.H);
		NamedColors.Register(StringLookup.Z(-1718216879), ColorValue.N);
		NamedColors.Register(StringLookup.Z(-1718214887), ColorValue.U);
		NamedColors.Register(StringLookup.Z(-1718214870), ColorValue.b);
		NamedColors.Register(StringLookup.Z(-1718214696), ColorValue.t);
		NamedColors.Register(StringLookup.Z(-1718214775), ColorValue.M);
		NamedColors.Register(StringLookup.Z(-1718215088), ColorValue.e);
		NamedColors.Register(StringLookup.Z(-1718298604), ColorValue.m);
		NamedColors.Register(StringLookup.Z(-1718191077), ColorValue.D);
		NamedColors.Register(StringLookup.Z(-1718214705), ColorValue.D);
		NamedColors.Register(StringLookup.Z(-1718215620), ColorValue.O);
		// These entries build colors from packed integers instead of predefined ColorValue
		// members.
		NamedColors.Register(StringLookup.Z(-1718216702), new ColorValue(-4144960));
		NamedColors.Register(StringLookup.Z(-1718215876), new ColorValue(-8388608));
		NamedColors.Register(StringLookup.Z(-1718216232), new ColorValue(-8388480));
		NamedColors.Register(StringLookup.Z(-1718215317), new ColorValue(-65281));
		NamedColors.Register(StringLookup.Z(-1718215927), new ColorValue(-16711936));
		NamedColors.Register(StringLookup.Z(-1718215947), new ColorValue(-8355840));
		NamedColors.Register(StringLookup.Z(-1718215970), new ColorValue(-16777088));
		NamedColors.Register(StringLookup.Z(-1718216576), new ColorValue(-16744320));
		NamedColors.Register(StringLookup.Z(-1718198267), new ColorValue(-16711681));
	}

	public static ColorValue GetColor(string name)
	{
		ColorValue result;
		// The query is lower-cased with the current culture while keys are stored as registered,
		// so a key matches only if it equals the lower-cased query; a null name throws.
		if (NamedColors.colors.TryGetValue(name.ToLower(), out result))
		{
			return result;
		}
		return ColorValue.q;
	}

	public static bool ContainsColor(string name)
	{
		return NamedColors.colors.ContainsKey(name.ToLower());
	}

	private static void Register(string name, ColorValue color)
	{
		NamedColors.colors.Add(name, color);
	}

	/// <summary>
	/// Field initializers run before the static constructor body, so the dictionary exists when
	/// Register is first called.
	/// </summary>
	private static Dictionary<string, ColorValue> colors = new Dictionary<string, ColorValue>();
}
