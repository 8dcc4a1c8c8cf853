/*
 * Renames attribute-style names and stores them on a property host. Two ordinal tables do the
 * renaming: keywords through NormalizeKeyword and fontNames through MapFontName, while
 * MapLegacyName handles a single name by itself. ApplyEntries walks an nP's symbol entries,
 * renames each name and hands it, with its label, to SetEntry. SetEntry runs three prefix tests on
 * the name and then either sets a namespaced attribute or falls back to FlagHelper.Z. The prefix
 * tests compare fixed slices of the name through RegionEquals without building substrings.
 */
using System;
using System.Collections.Generic;

internal static class NameResolver
{
	/// <summary>
	/// Lookup table for MapFontName, with keys compared ordinally; a name missing from it passes
	/// through unchanged.
	/// </summary>
	private static readonly Dictionary<string, string> fontNames = new Dictionary<string, string>(StringComparer.Ordinal)
	{
		{ StringLookup.Z(-1718174872), StringLookup.Z(-1718174852) },
		{ StringLookup.Z(-1718174960), StringLookup.Z(-1718174940) },
		{ StringLookup.Z(-1718174920), StringLookup.Z(-1718174772) },
		{ StringLookup.Z(-1718174752), StringLookup.Z(-1718174730) },
		{ StringLookup.Z(-1718174844), StringLookup.Z(-1718174827) },
		{ StringLookup.Z(-1718174810), StringLookup.Z(-1718174790) },
		{ StringLookup.Z(-1718175154), StringLookup.Z(-1718175130) },
		{ StringLookup.Z(-1718175106), StringLookup.Z(-1718175209) },
		{ StringLookup.Z(-1718175192), StringLookup.Z(-1718175038) },
		{ StringLookup.Z(-1718175020), StringLookup.Z(-1718175003) },
		{ StringLookup.Z(-1718174986), StringLookup.Z(-1718175082) },
		{ StringLookup.Z(-1718175050), StringLookup.Z(-1718175418) },
		{ StringLookup.Z(-1718175402), StringLookup.Z(-1718175388) },
		{ StringLookup.Z(-1718175366), StringLookup.Z(-1718175477) },
		{ StringLookup.Z(-1718175468), StringLookup.Z(-1718175444) },
		{ StringLookup.Z(-1718175292), StringLookup.Z(-1718175272) },
		{ StringLookup.Z(-1718175252), StringLookup.Z(-1718175359) },
		{ StringLookup.Z(-1718175338), StringLookup.Z(-1718175313) },
		{ StringLookup.Z(-1718175680), StringLookup.Z(-1718175664) },
		{ StringLookup.Z(-1718175648), StringLookup.Z(-1718175625) },
		{ StringLookup.Z(-1718175738), StringLookup.Z(-1718175721) },
		{ StringLookup.Z(-1718175712), StringLookup.Z(-1718175691) },
		{ StringLookup.Z(-1718175542), StringLookup.Z(-1718175518) },
		{ StringLookup.Z(-1718175494), StringLookup.Z(-1718175601) },
		{ StringLookup.Z(-1718175588), StringLookup.Z(-1718175566) },
		{ StringLookup.Z(-1718175936), StringLookup.Z(-1718175914) },
		{ StringLookup.Z(-1718175900), StringLookup.Z(-1718175875) },
		{ StringLookup.Z(-1718175978), StringLookup.Z(-1718175962) },
		{ StringLookup.Z(-1718175946), StringLookup.Z(-1718175803) },
		{ StringLookup.Z(-1718175788), StringLookup.Z(-1718175765) },
		{ StringLookup.Z(-1718175750), StringLookup.Z(-1718175856) },
		{ StringLookup.Z(-1718175826), StringLookup.Z(-1718176185) },
		{ StringLookup.Z(-1718176168), StringLookup.Z(-1718176147) },
		{ StringLookup.Z(-1718176254), StringLookup.Z(-1718176238) },
		{ StringLookup.Z(-1718176222), StringLookup.Z(-1718176206) },
		{ StringLookup.Z(-1718176062), StringLookup.Z(-1718176046) },
		{ StringLookup.Z(-1718176030), StringLookup.Z(-1718176010) },
		{ StringLookup.Z(-1718176118), StringLookup.Z(-1718176096) },
		{ StringLookup.Z(-1718176066), StringLookup.Z(-1718176431) },
		{ StringLookup.Z(-1718176412), StringLookup.Z(-1718176399) },
		{ StringLookup.Z(-1718176386), StringLookup.Z(-1718176501) },
		{ StringLookup.Z(-1718176496), StringLookup.Z(-1718176474) },
		{ StringLookup.Z(-1718176460), StringLookup.Z(-1718176316) },
		{ StringLookup.Z(-1718176300), StringLookup.Z(-1718176269) },
		{ StringLookup.Z(-1718176374), StringLookup.Z(-1718176349) },
		{ StringLookup.Z(-1718176332), StringLookup.Z(-1718176691) },
		{ StringLookup.Z(-1718176666), StringLookup.Z(-1718176641) },
		{ StringLookup.Z(-1718176752), StringLookup.Z(-1718176731) },
		{ StringLookup.Z(-1718176710), StringLookup.Z(-1718176568) },
		{ StringLookup.Z(-1718176546), StringLookup.Z(-1718176525) },
		{ StringLookup.Z(-1718176640), StringLookup.Z(-1718176618) },
		{ StringLookup.Z(-1718176604), StringLookup.Z(-1718176583) },
		{ StringLookup.Z(-1718176946), StringLookup.Z(-1718176927) },
		{ StringLookup.Z(-1718176908), StringLookup.Z(-1718177014) },
		{ StringLookup.Z(-1718177000), StringLookup.Z(-1718176982) },
		{ StringLookup.Z(-1718176972), StringLookup.Z(-1718176826) },
		{ StringLookup.Z(-1718176816), StringLookup.Z(-1718176793) },
		{ StringLookup.Z(-1718176778), StringLookup.Z(-1718176896) },
		{ StringLookup.Z(-1718176878), StringLookup.Z(-1718176863) },
		{ StringLookup.Z(-1718176848), StringLookup.Z(-1718177207) },
		{ StringLookup.Z(-1718177182), StringLookup.Z(-1718177157) },
		{ StringLookup.Z(-1718177268), StringLookup.Z(-1718177245) }
	};

	/// <summary>
	/// Lookup table for NormalizeKeyword, also ordinal. One of its pairs is identical to a pair in
	/// fontNames, so both lookups rename that name the same way. A duplicate key in either
	/// initializer would make the static initialization throw.
	/// </summary>
	private static readonly Dictionary<string, string> keywords = new Dictionary<string, string>(StringComparer.Ordinal)
	{
		{ StringLookup.Z(-1718177230), StringLookup.Z(-1718177085) },
		{ StringLookup.Z(-1718177076), StringLookup.Z(-1718177054) },
		{ StringLookup.Z(-1718177040), StringLookup.Z(-1718177147) },
		{ StringLookup.Z(-1718177126), StringLookup.Z(-1718177105) },
		{ StringLookup.Z(-1718177092), StringLookup.Z(-1718177456) },
		{ StringLookup.Z(-1718177436), StringLookup.Z(-1718177411) },
		{ StringLookup.Z(-1718177514), StringLookup.Z(-1718177497) },
		{ StringLookup.Z(-1718177488), StringLookup.Z(-1718177342) },
		{ StringLookup.Z(-1718177332), StringLookup.Z(-1718177312) },
		{ StringLookup.Z(-1718177292), StringLookup.Z(-1718177390) },
		{ StringLookup.Z(-1718177368), StringLookup.Z(-1718177346) },
		{ StringLookup.Z(-1718177716), StringLookup.Z(-1718177691) },
		{ StringLookup.Z(-1718177666), StringLookup.Z(-1718177770) },
		{ StringLookup.Z(-1718177746), StringLookup.Z(-1718177594) },
		{ StringLookup.Z(-1718177570), StringLookup.Z(-1718177551) },
		{ StringLookup.Z(-1718177660), StringLookup.Z(-1718177642) },
		{ StringLookup.Z(-1718177632), StringLookup.Z(-1718177614) },
		{ StringLookup.Z(-1718177604), StringLookup.Z(-1718177970) },
		{ StringLookup.Z(-1718177960), StringLookup.Z(-1718177942) },
		{ StringLookup.Z(-1718177932), StringLookup.Z(-1718178042) },
		{ StringLookup.Z(-1718178032), StringLookup.Z(-1718178005) },
		{ StringLookup.Z(-1718177986), StringLookup.Z(-1718177848) },
		{ StringLookup.Z(-1718177830), StringLookup.Z(-1718177820) },
		{ StringLookup.Z(-1718177802), StringLookup.Z(-1718177916) },
		{ StringLookup.Z(-1718177894), StringLookup.Z(-1718177873) },
		{ StringLookup.Z(-1718177860), StringLookup.Z(-1718178227) },
		{ StringLookup.Z(-1718178210), StringLookup.Z(-1718178189) },
		{ StringLookup.Z(-1718178304), StringLookup.Z(-1718178273) },
		{ StringLookup.Z(-1718178250), StringLookup.Z(-1718178108) },
		{ StringLookup.Z(-1718178086), StringLookup.Z(-1718178075) },
		{ StringLookup.Z(-1718178064), StringLookup.Z(-1718178171) },
		{ StringLookup.Z(-1718178150), StringLookup.Z(-1718207800) },
		{ StringLookup.Z(-1718175366), StringLookup.Z(-1718175477) },
		{ StringLookup.Z(-1718178130), StringLookup.Z(-1718178495) },
		{ StringLookup.Z(-1718178476), StringLookup.Z(-1718178449) },
		{ StringLookup.Z(-1718178558), StringLookup.Z(-1718178541) }
	};

	/// <summary>
	/// Returns the table value when the name is a key, and otherwise the name itself; a null name
	/// makes TryGetValue throw ArgumentNullException.
	/// </summary>
	public static string NormalizeKeyword(this string name)
	{
		if (keywords.TryGetValue(name, out var value))
		{
			return value;
		}
		return name;
	}

	/// <summary>
	/// Applies each entry to target in index order and returns the same target for chaining. The
	/// count is read once before the loop. Each name goes through MapLegacyName, so at most one
	/// fixed name is rewritten here.
	/// </summary>
	public static J7 ApplyEntries(this J7 target, nP entries)
	{
		int index = 0;
		int count = entries.jat().Count;
		while (index < count)
		{
			SymbolEntry entry = entries.jat()[index];
			string name = entry.GetName();
			string label = entry.GetLabel();
			SetEntry((IPropertyHost)target, MapLegacyName(name), label);
			index++;
		}
		return target;
	}

	/// <summary>
	/// Same walk as the J7 overload, but names are renamed through the fontNames table; labels are
	/// passed on as they are.
	/// </summary>
	public static NE ApplyEntries(this NE target, nP entries)
	{
		int index = 0;
		int count = entries.jat().Count;
		while (index < count)
		{
			SymbolEntry entry = entries.jat()[index];
			string name = entry.GetName();
			string label = entry.GetLabel();
			SetEntry((IPropertyHost)target, MapFontName(name), label);
			index++;
		}
		return target;
	}

	/// <summary>
	/// The tests run link, then IsXmlName, then IsNamespaceName, so a name that matches several is
	/// classed by the first test it passes.
	/// </summary>
	public static void SetEntry(this IPropertyHost host, string name, string value)
	{
		string text = null;
		if (IsLinkName(name))
		{
			// Takes the part after the first colon: for p:local this is local, and with no colon
			// IndexOf gives -1 and the whole name is kept. The name is replaced only when both YE
			// checks pass.
			string text2 = name.Substring(name.IndexOf(':') + 1);
			if (YE.Z(text2) && YE.u(text2))
			{
				text = PC.C;
				name = text2;
			}
		}
		else if (IsXmlName(name))
		{
			// Names matched by IsXmlName or IsNamespaceName keep their full text, prefix included,
			// as the attribute name.
			text = PC.y;
		}
		else if (IsNamespaceName(name))
		{
			text = PC.u;
		}
		// text is still null when no test matched or when a link-style name failed the YE checks;
		// in that case the original full name is used.
		if (text == null)
		{
			FlagHelper.Z(host, name, value, false);
			return;
		}
		host.setAttributeNS(text, name, value);
	}

	public static string MapLegacyName(this string name)
	{
		// Only this one fixed name is rewritten; every other name is returned as given.
		if (StringHelper.Z(name, StringLookup.Z(-1718178532)))
		{
			return StringLookup.Z(-1718178512);
		}
		return name;
	}

	public static string MapFontName(this string name)
	{
		if (fontNames.TryGetValue(name, out var value))
		{
			return value;
		}
		return name;
	}

	/// <summary>
	/// Requires more than four characters, then accepts the name if StringHelper.Z matches it
	/// against PC.D or a second looked-up string.
	/// </summary>
	private static bool IsNamespaceName(string name)
	{
		return name.Length > 4 && (StringHelper.Z(name, PC.D) || StringHelper.Z(name, StringLookup.Z(-1718178364)));
	}

	private static bool IsXmlName(string name)
	{
		// Needs more than seven characters, a fixed four-character lead at index 0, and then one
		// of three keywords at index 4; the last keyword is compared over five characters instead
		// of four.
		return name.Length > 7 && RegionEquals(StringLookup.Z(-1718178342), name, 0, 4) && (RegionEquals(DefaultArgs.Zh, name, 4, 4) || RegionEquals(CharsetKeyword.k, name, 4, 4) || RegionEquals(CharsetKeyword.Vh, name, 4, 5));
	}

	private static bool IsLinkName(string name)
	{
		// Needs more than nine characters, a fixed six-character lead at index 0, and then one of
		// seven keywords at index 6, compared over seven, four or five characters.
		if (name.Length > 9 && RegionEquals(StringLookup.Z(-1718178329), name, 0, 6) && (RegionEquals(CharsetKeyword.Rh, name, 6, 7) || RegionEquals(CharsetKeyword.Fh, name, 6, 7) || RegionEquals(CharsetKeyword.e, name, 6, 4) || RegionEquals(CharsetKeyword.wh, name, 6, 4) || RegionEquals(CharsetKeyword.sh, name, 6, 4) || RegionEquals(CharsetKeyword.x, name, 6, 4) || RegionEquals(CharsetKeyword.d, name, 6, 5)))
		{
			return true;
		}
		return false;
	}

	private static bool RegionEquals(this string value, string other, int otherIndex, int length)
	{
		// Compares at most length characters of value from index 0 with other from otherIndex, by
		// ordinal character codes. A keyword shorter than length cannot match a longer slice of
		// other.
		return string.Compare(value, 0, other, otherIndex, length, StringComparison.Ordinal) == 0;
	}
}
