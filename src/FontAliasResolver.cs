using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Families that can stand in for a font that is not installed: metric-compatible families first,
/// then families of the same kind (sans serif, serif, monospace).
/// </summary>
internal static class FontAliasResolver
{
	private static readonly string[] sans = { "Arial", "Helvetica", "Liberation Sans", "Arimo", "Nimbus Sans", "DejaVu Sans" };
	private static readonly string[] serif = { "Times New Roman", "Times", "Liberation Serif", "Tinos", "Nimbus Roman", "DejaVu Serif" };
	private static readonly string[] mono = { "Courier New", "Courier", "Liberation Mono", "Cousine", "Nimbus Mono PS", "DejaVu Sans Mono" };

	private static readonly Dictionary<string, string[]> groups = new Dictionary<string, string[]>(StringComparer.Ordinal)
	{
		{ "sansserif", sans }, { "arialmt", sans }, { "verdana", sans }, { "tahoma", sans }, { "calibri", sans }, { "segoeui", sans },
		{ "serif", serif }, { "timesnewromanps", serif }, { "timesnewromanpsmt", serif }, { "timesroman", serif }, { "georgia", serif }, { "cambria", serif },
		{ "monospace", mono }, { "couriernewpsmt", mono }, { "consolas", mono }, { "lucidaconsole", mono },
	};

	static FontAliasResolver()
	{
		foreach (string[] group in new[] { sans, serif, mono })
			foreach (string family in group)
				groups[Normalize(family)] = group;
	}

	/// <summary>
	/// Gives the stand-in families of a family name, other than the name itself. Names are
	/// compared without case, spaces or punctuation.
	/// </summary>
	public static bool Z(string familyName, out string[] aliases)
	{
		string key = Normalize(familyName ?? string.Empty);
		if (groups.TryGetValue(key, out string[] group))
		{
			aliases = group.Where(family => Normalize(family) != key).ToArray();
			return true;
		}
		aliases = null;
		return false;
	}

	private static string Normalize(string name)
	{
		return new string(name.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
	}
}
