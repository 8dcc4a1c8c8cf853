/*
 * Maps glyph names to Unicode values. Build fills a dictionary once, by ordinal comparison:
 * consecutive ranges from lists of names, then explicit name and hex pairs. GetCode strips any
 * suffix, tries the dictionary, then the uniXXXX form, then the uXXXX to uXXXXXX form, and gives 0
 * when none matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Maps glyph names to Unicode: the names of the Latin text set (ASCII, Latin-1 and the WinAnsi
/// additions) and the uniXXXX and uXXXX[XX] forms. Unknown names give 0.
/// </summary>
internal static class CharCodeMap
{
	private static readonly Dictionary<string, int> names = Build();

	private static Dictionary<string, int> Build()
	{
		var map = new Dictionary<string, int>(StringComparer.Ordinal);
		// The names take consecutive values from 0x20, so slash is 0x2F, zero is 0x30 and at is
		// 0x40.
		string ascii = "space exclam quotedbl numbersign dollar percent ampersand quotesingle parenleft parenright asterisk plus comma hyphen period slash zero one two three four five six seven eight nine colon semicolon less equal greater question at";
		string[] items = ascii.Split(' ');
		for (int i = 0; i < items.Length; i++)
			map[items[i]] = 0x20 + i;
		// Each letter maps to its own character code, for example "A" to 0x41.
		for (char c = 'A'; c <= 'Z'; c++)
			map[c.ToString()] = c;
		for (char c = 'a'; c <= 'z'; c++)
			map[c.ToString()] = c;
		string[] rest = "bracketleft backslash bracketright asciicircum underscore grave".Split(' ');
		// The six names run from 0x5B to 0x60, and the next four from 0x7B to 0x7E.
		for (int i = 0; i < rest.Length; i++)
			map[rest[i]] = 0x5B + i;
		rest = "braceleft bar braceright asciitilde".Split(' ');
		for (int i = 0; i < rest.Length; i++)
			map[rest[i]] = 0x7B + i;
		string latin1 = "nbspace exclamdown cent sterling currency yen brokenbar section dieresis copyright ordfeminine guillemotleft logicalnot sfthyphen registered macron degree plusminus twosuperior threesuperior acute mu paragraph periodcentered cedilla onesuperior ordmasculine guillemotright onequarter onehalf threequarters questiondown "
			+ "Agrave Aacute Acircumflex Atilde Adieresis Aring AE Ccedilla Egrave Eacute Ecircumflex Edieresis Igrave Iacute Icircumflex Idieresis Eth Ntilde Ograve Oacute Ocircumflex Otilde Odieresis multiply Oslash Ugrave Uacute Ucircumflex Udieresis Yacute Thorn germandbls "
			+ "agrave aacute acircumflex atilde adieresis aring ae ccedilla egrave eacute ecircumflex edieresis igrave iacute icircumflex idieresis eth ntilde ograve oacute ocircumflex otilde odieresis divide oslash ugrave uacute ucircumflex udieresis yacute thorn ydieresis";
		// The 96 names run from 0xA0, so questiondown is 0xBF, Agrave is 0xC0 and ydieresis is
		// 0xFF.
		items = latin1.Split(' ');
		for (int i = 0; i < items.Length; i++)
			map[items[i]] = 0xA0 + i;
		string extra = "Euro 20AC quotesinglbase 201A florin 0192 quotedblbase 201E ellipsis 2026 dagger 2020 daggerdbl 2021 circumflex 02C6 perthousand 2030 Scaron 0160 guilsinglleft 2039 OE 0152 Zcaron 017D "
			+ "quoteleft 2018 quoteright 2019 quotedblleft 201C quotedblright 201D bullet 2022 endash 2013 emdash 2014 tilde 02DC trademark 2122 scaron 0161 guilsinglright 203A oe 0153 zcaron 017E Ydieresis 0178 "
			+ "fi FB01 fl FB02 dotlessi 0131 Lslash 0141 lslash 0142 minus 2212 fraction 2044 breve 02D8 dotaccent 02D9 ring 02DA ogonek 02DB hungarumlaut 02DD caron 02C7 mu1 00B5 middot 00B7 Delta 2206 Omega 2126";
		items = extra.Split(' ');
		// Items are read as name and hex pairs, and an unpaired last item is ignored. Assignment
		// replaces any earlier entry with the same name.
		for (int i = 0; i + 1 < items.Length; i += 2)
			map[items[i]] = int.Parse(items[i + 1], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		return map;
	}

	/// <summary>
	/// The Unicode value of a glyph name, or 0 when the name is unknown. A suffix after a period
	/// (as in "a.sc") is ignored.
	/// </summary>
	public static int GetCode(string glyphName)
	{
		if (string.IsNullOrEmpty(glyphName))
			return 0;
		int dot = glyphName.IndexOf('.');
		// Only a period after the first character cuts the name, so "a.sc" becomes "a" (0x61),
		// while ".notdef" is looked up whole.
		if (dot > 0)
			glyphName = glyphName.Substring(0, dot);
		if (names.TryGetValue(glyphName, out int code))
			return code;
		int value;
		// "uni" with exactly four hex digits, for example "uni20AC" gives 0x20AC.
		if (glyphName.Length == 7 && glyphName.StartsWith("uni", StringComparison.Ordinal)
			&& int.TryParse(glyphName.Substring(3), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
			return value;
		// "u" with four to six hex digits, no higher than 0x10FFFF. For example, "u1F600" gives
		// 0x1F600.
		if (glyphName.Length >= 5 && glyphName.Length <= 7 && glyphName[0] == 'u'
			&& int.TryParse(glyphName.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value) && value <= 0x10FFFF)
			return value;
		return 0;
	}
}
