using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads the glyph names of a TrueType or OpenType program from its post table (format 2), and
/// the codes under which its symbol or Macintosh character map reaches each named glyph.
/// </summary>
internal sealed class FontFileReader
{
	/// <summary>The 258 glyph names of the standard Macintosh order, used by post indexes below 258.</summary>
	private static readonly string[] macNames = (
		".notdef .null nonmarkingreturn space exclam quotedbl numbersign dollar percent ampersand"
		+ " quotesingle parenleft parenright asterisk plus comma hyphen period slash zero one two"
		+ " three four five six seven eight nine colon semicolon less equal greater question at A B C"
		+ " D E F G H I J K L M N O P Q R S T U V W X Y Z bracketleft backslash bracketright"
		+ " asciicircum underscore grave a b c d e f g h i j k l m n o p q r s t u v w x y z braceleft"
		+ " bar braceright asciitilde Adieresis Aring Ccedilla Eacute Ntilde Odieresis Udieresis"
		+ " aacute agrave acircumflex adieresis atilde aring ccedilla eacute egrave ecircumflex"
		+ " edieresis iacute igrave icircumflex idieresis ntilde oacute ograve ocircumflex odieresis"
		+ " otilde uacute ugrave ucircumflex udieresis dagger degree cent sterling section bullet"
		+ " paragraph germandbls registered copyright trademark acute dieresis notequal AE Oslash"
		+ " infinity plusminus lessequal greaterequal yen mu partialdiff summation product pi integral"
		+ " ordfeminine ordmasculine Omega ae oslash questiondown exclamdown logicalnot radical florin"
		+ " approxequal Delta guillemotleft guillemotright ellipsis nonbreakingspace Agrave Atilde"
		+ " Otilde OE oe endash emdash quotedblleft quotedblright quoteleft quoteright divide lozenge"
		+ " ydieresis Ydieresis fraction currency guilsinglleft guilsinglright fi fl daggerdbl"
		+ " periodcentered quotesinglbase quotedblbase perthousand Acircumflex Ecircumflex Aacute"
		+ " Edieresis Egrave Iacute Icircumflex Idieresis Igrave Oacute Ocircumflex apple Ograve"
		+ " Uacute Ucircumflex Ugrave dotlessi circumflex tilde macron breve dotaccent ring cedilla"
		+ " hungarumlaut ogonek caron Lslash lslash Scaron scaron Zcaron zcaron brokenbar Eth eth"
		+ " Yacute yacute Thorn thorn minus multiply onesuperior twosuperior threesuperior onehalf"
		+ " onequarter threequarters franc Gbreve gbreve Idotaccent Scedilla scedilla Cacute cacute"
		+ " Ccaron ccaron dcroat").Split(' ');

	private readonly FontDescriptor3 font;

	/// <summary>
	/// Reads the program; a stream that holds no sfnt font program raises InvalidDataException.
	/// </summary>
	public FontFileReader(Stream source)
	{
		this.font = FontDescriptor3.Z(source, null, true) ?? throw new InvalidDataException();
	}

	/// <summary>Glyph name to glyph id; the first glyph with a name wins.</summary>
	public IDictionary<string, int> GetGlyphNameMap()
	{
		var map = new Dictionary<string, int>(StringComparer.Ordinal);
		int[] indexes = this.font.GetPostNameIndexes(out string[] custom);
		for (int glyph = 0; glyph < indexes.Length; glyph++)
		{
			int index = indexes[glyph];
			string name = index < macNames.Length ? macNames[index] : index - macNames.Length < custom.Length ? custom[index - macNames.Length] : null;
			if (name != null && !map.ContainsKey(name))
				map[name] = glyph;
		}
		return map;
	}

	/// <summary>
	/// Glyph name to character code, through the (3,0) map (codes in the F000 page are reduced to
	/// their low byte) or else the (1,0) map. Names of glyphs without a code are left out.
	/// </summary>
	public IDictionary<string, int> GetGlyphCodes()
	{
		ItemSource cmap = this.font.GetCMap(3, 0) ?? this.font.GetCMap(1, 0);
		var codes = new Dictionary<int, int>();
		if (cmap != null)
		{
			foreach (int key in cmap.ipj())
			{
				int glyph = cmap[key];
				int code = key >= 0xF000 && key <= 0xF0FF ? key - 0xF000 : key;
				if (!codes.ContainsKey(glyph))
					codes[glyph] = code;
			}
		}
		var result = new Dictionary<string, int>(StringComparer.Ordinal);
		foreach (KeyValuePair<string, int> pair in this.GetGlyphNameMap())
		{
			if (codes.TryGetValue(pair.Value, out int code))
				result[pair.Key] = code;
		}
		return result;
	}
}
