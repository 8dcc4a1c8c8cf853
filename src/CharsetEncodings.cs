/*
 * Maps charset names to shared System.Text.Encoding instances and pulls a charset value out of a
 * declaration string. A case-insensitive alias table is built once, during type initialization,
 * and aliases of one encoding share a single instance. GetEncodingFromCharset finds the keyword,
 * reads the value after '=', which may be double-quoted, single-quoted or bare, then checks it
 * with HasEncodingName and resolves it with GetEncodingByName. Every encoding is obtained through
 * GetEncoding, which swallows lookup failures. A name the runtime cannot supply therefore maps to
 * Utf8NoBom or to an explicit second choice instead of throwing.
 */
using System;
using System.Collections.Generic;
#pragma warning disable 1591
using System.Text;

/// <summary>
/// Being static lets IsUtf16 be called as an extension, encoding.IsUtf16(), and keeps all state in
/// static readonly fields that are set in declaration order.
/// </summary>
static class CharsetEncodings
{
    /// <summary>
    /// UTF-8 without a byte-order mark, and the default that GetEncoding and GetEncodingByName fall
    /// back to. It must stay declared before every field whose initializer calls GetEncoding, or
    /// those initializers would see null and could store null.
    /// </summary>
    public static readonly Encoding Utf8NoBom = new UTF8Encoding(false);
    /// <summary>
    /// UTF-16 big-endian without a byte-order mark (bigEndian true, byteOrderMark false). IsUtf16
    /// recognises this exact instance by reference.
    /// </summary>
    public static readonly Encoding BigEndianUnicode = new UnicodeEncoding(true, false);
    /// <summary>
    /// UTF-16 little-endian without a byte-order mark. The table hands out this shared instance, so
    /// IsUtf16 can recognise it.
    /// </summary>
    public static readonly Encoding LittleEndianUnicode = new UnicodeEncoding(false, false);

    /// <summary>
    /// Each of these fields resolves one name once, at type initialization. Encoding.GetEncoding
    /// either returns an encoding or throws, and GetEncoding turns a throw into Utf8NoBom, so none
    /// of these fields is null after initialization.
    /// </summary>
    public static readonly Encoding LookupEncodingLowerY = GetEncoding(StringLookup.Z(-1718130746), null);
    public static readonly Encoding LookupEncodingUpperU = GetEncoding(StringLookup.Z(-1718130729), null);
    /// <summary>
    /// This field's name is resolved again in init, as the first choice for a group of aliases that
    /// also has a second-choice name; this field itself has no second choice.
    /// </summary>
    public static readonly Encoding LookupEncodingLowerB = GetEncoding(StringLookup.Z(-1718130720), null);
    public static readonly Encoding LookupEncodingUpperD = GetEncoding(StringLookup.Z(-1718130702), null);
    /// <summary>
    /// This instance and several fields below it are also values in the table built by init, so an
    /// alias mapped to one of them returns the same object as the field.
    /// </summary>
    public static readonly Encoding LookupEncodingLowerT = GetEncoding(StringLookup.Z(-1718130689), null);
    public static readonly Encoding LookupEncodingUpperM = GetEncoding(StringLookup.Z(-1718130803), null);
    public static readonly Encoding LookupEncodingLowerE = GetEncoding(StringLookup.Z(-1718130782), null);
    public static readonly Encoding LookupEncodingLowerM = GetEncoding(StringLookup.Z(-1718130761), null);
    public static readonly Encoding LookupEncodingLowerK = GetEncoding(StringLookup.Z(-1718131132), null);
    public static readonly Encoding LookupEncodingLowerP = GetEncoding(StringLookup.Z(-1718131111), null);
    public static readonly Encoding LookupEncodingUpperO = GetEncoding(StringLookup.Z(-1718131090), null);
    public static readonly Encoding LookupEncodingUpperI = GetEncoding(StringLookup.Z(-1718131197), null);
    public static readonly Encoding LookupEncodingLowerD = GetEncoding(StringLookup.Z(-1718131184), null);
    public static readonly Encoding LookupEncodingLowerX = GetEncoding(StringLookup.Z(-1718131163), null);
    public static readonly Encoding LookupEncodingUpperE = GetEncoding(StringLookup.Z(-1718131142), null);
    public static readonly Encoding LookupEncodingLowerV = GetEncoding(StringLookup.Z(-1718130999), null);
    public static readonly Encoding LookupEncodingUpperN = GetEncoding(StringLookup.Z(-1718130984), null);
    public static readonly Encoding LookupEncodingUpperH = GetEncoding(StringLookup.Z(-1718130961), null);
    public static readonly Encoding LookupEncodingLowerQ = GetEncoding(StringLookup.Z(-1718130946), null);
    public static readonly Encoding LookupEncodingLowerC = GetEncoding(StringLookup.Z(-1718131060), null);
    public static readonly Encoding LookupEncodingUpperA = GetEncoding(StringLookup.Z(-1718131043), null);

    #region Encodings

    /// <summary>
    /// Alias table, compared with OrdinalIgnoreCase. Static field initializers run in declaration
    /// order, and init reads the fields above, so moving this declaration higher would put null
    /// values into the table.
    /// </summary>
    private static readonly Dictionary<string, Encoding>
        ENCODINGS = init();
    #endregion Encodings


    /// <summary>
    /// Wraps Encoding.GetEncoding. If that call throws for any reason, such as an unknown name or a
    /// code page whose provider is not registered, it returns fileNotFoundValue, or Utf8NoBom when
    /// that is null. A misspelt name in the table therefore fails silently as UTF-8 instead of
    /// stopping initialization.
    /// </summary>
    private static Encoding GetEncoding(string name, Encoding fileNotFoundValue)
    {
        try
        {
            return Encoding.GetEncoding(name);
        }
        catch (Exception) { }
        return (fileNotFoundValue != null) ? fileNotFoundValue : Utf8NoBom;
    }

    /// <summary>
    /// Compares with == against the two shared UTF-16 instances, which is a reference comparison.
    /// It is true for instances handed out by this class and false for null and for any other
    /// UnicodeEncoding object, even one with the same settings.
    /// </summary>
    public static bool IsUtf16(this Encoding e)
    {
        return (e == BigEndianUnicode || e == LittleEndianUnicode);
    }

    /// <summary>
    /// Returns the table's encoding for the charset value found in meta, or null when no value is
    /// found or the value is not a known alias. Unlike GetEncodingByName it gives no Utf8NoBom
    /// default. A null meta throws NullReferenceException at meta.Length.
    /// </summary>
    public static Encoding GetEncodingFromCharset(string meta)
    {
        // This code parse meta and find name of encoding
        // charset=name_of_encoding

        int index = 0;
        // Stays empty when the keyword, the '=' or a closing quote is missing; the empty value
        // then goes through the same HasEncodingName check as any other.
        string charsetValue = string.Empty;

        index = 0;
        // Case-insensitive search for CharsetKeyword.A at each position. Because of the bound
        // meta.Length - 7, a match that starts within the last seven characters is never
        // considered.
        for (int i = index; i < meta.Length - 7; i++)
            if (meta.Substring(i).StartsWith(CharsetKeyword.A, StringComparison.OrdinalIgnoreCase))
            {
                // Moves seven characters past the match start. Any match therefore gives index >=
                // 7, so index == 0 in the test below means nothing was found.
                index = (i + 7);
                break;
            }

        if (index > 0 && index < meta.Length)
        {
            // Skips characters for which CharClass.p holds, up to the '='. The loop stops at
            // meta.Length - 2, so index never runs past the last character and meta[index] below
            // stays in range.
            for (int i = index; i < meta.Length - 1; i++)
            {
                if (!CharClass.p(meta[i]))
                {
                    break;
                }
                index++;
            }
            // A keyword not followed by '=' is not an assignment, so the search restarts on the
            // rest of the string. Each recursive call gets a string at least seven characters
            // shorter, so the recursion ends.
            if (meta[index] != '=')
            {
                return GetEncodingFromCharset(meta.Substring(index));
            }
            // Steps over '='. index may now equal meta.Length, which the loop bound and the check
            // below guard against.
            index++;
            for (int i = index; i < meta.Length; i++)
            {
                if (!CharClass.p(meta[i]))
                {
                    break;
                }
                index++;
            }
            if (index < meta.Length)
            {
                // Double-quoted value: everything up to the next '"'. Example: after the keyword
                // comes ="abc"; the rest becomes abc", IndexOf returns 3, and the value is abc.
                if (meta[index] == '"')
                {
                    meta = meta.Substring(index + 1);
                    index = meta.IndexOf('"');
                    if (index != -1)
                    {
                        charsetValue = meta.Substring(0, index);
                    }
                }
                else if (meta[index] == '\'')
                {
                    // Single-quoted value, handled the same way as the double-quoted case. An
                    // unmatched quote leaves charsetValue empty.
                    meta = meta.Substring(index + 1);
                    index = meta.IndexOf('\'');
                    if (index != -1)
                    {
                        charsetValue = meta.Substring(0, index);
                    }
                }
                else
                {
                    // Bare value: runs up to the first ';' or the first character for which
                    // CharClass.p holds, or to the end. Example: =abc;x gives abc.
                    meta = meta.Substring(index);
                    index = 0;
                    for (int i = 0; i < meta.Length; i++)
                    {
                        if (CharClass.p(meta[i]) || meta[i] == ';')
                        {
                            break;
                        }
                        index++;
                    }
                    charsetValue = meta.Substring(0, index);
                }
            }
        }

        // Unknown names return null here, not the Utf8NoBom that GetEncodingByName would give, so
        // callers can tell a missing charset from a supported one.
        if (!HasEncodingName(charsetValue))
            return null;

        return GetEncodingByName(charsetValue);
    }

    /**
	 * Figure if this is a valid encoding name.
	 * @param name The name to test.
	 * @return <code>True</code> if this is a valid encoding name.
	 */
    public static bool HasEncodingName(string name)
    {
        // The lookup ignores case. A null name makes Dictionary.ContainsKey throw
        // ArgumentNullException; GetEncodingFromCharset never passes null.
        return ENCODINGS.ContainsKey(name);
    }
    /**
	 * Get an encoding by name.
	 * @param name The name to look up.
	 * @return The encoding with the specified name.
	 */
    public static Encoding GetEncodingByName(string name)
    {
        // Case-insensitive lookup. A null name and an unknown name both give Utf8NoBom, so the
        // result cannot tell a miss from a real UTF-8 alias; call HasEncodingName first when that
        // difference matters.
        if (name != null && ENCODINGS.TryGetValue(name, out var result))
            return result;

        return Utf8NoBom;
    }

    /// <summary>
    /// Builds the alias table once, from the initializer of ENCODINGS. The collection initializer
    /// and Add throw ArgumentException on a key already present, compared ignoring case. A
    /// duplicate alias here would fail the type initializer and make every member of the class
    /// throw TypeInitializationException.
    /// </summary>
    private static Dictionary<string, Encoding> init()
    {
        // This first block maps aliases to the three built-in instances and to the fields resolved
        // above, with several aliases per encoding.
        var enc = new Dictionary<string, Encoding>(StringComparer.OrdinalIgnoreCase){
                { StringLookup.Z(-1718131024), Utf8NoBom },
                { StringLookup.Z(-1718131384), Utf8NoBom },
                { StringLookup.Z(-1718131372), Utf8NoBom },
                { StringLookup.Z(-1718131359), BigEndianUnicode },
                { StringLookup.Z(-1718131342), LittleEndianUnicode },
                { StringLookup.Z(-1718131331), LittleEndianUnicode },
                { StringLookup.Z(-1718131442), LookupEncodingLowerT },
                { StringLookup.Z(-1718131432), LookupEncodingLowerT },
                { StringLookup.Z(-1718131410), LookupEncodingLowerT },
                { StringLookup.Z(-1718131395), LookupEncodingLowerT },
                { StringLookup.Z(-1718131251), LookupEncodingLowerT },
                { StringLookup.Z(-1718130689), LookupEncodingLowerT },
                { StringLookup.Z(-1718131233), LookupEncodingUpperM },
                { StringLookup.Z(-1718130803), LookupEncodingUpperM },
                { StringLookup.Z(-1718131222), LookupEncodingUpperM },
                { StringLookup.Z(-1718131205), LookupEncodingLowerE },
                { StringLookup.Z(-1718130782), LookupEncodingLowerE },
                { StringLookup.Z(-1718131322), LookupEncodingLowerE },
                { StringLookup.Z(-1718131305), LookupEncodingLowerM },
                { StringLookup.Z(-1718131286), LookupEncodingLowerM },
                { StringLookup.Z(-1718131267), LookupEncodingLowerM },
                { StringLookup.Z(-1718131639), LookupEncodingLowerM },
                { StringLookup.Z(-1718131628), LookupEncodingLowerM },
                { StringLookup.Z(-1718131616), LookupEncodingLowerM },
                { StringLookup.Z(-1718131594), LookupEncodingLowerM },
                { StringLookup.Z(-1718131711), LookupEncodingLowerM },
                { StringLookup.Z(-1718131696), LookupEncodingLowerM },
                { StringLookup.Z(-1718131673), LookupEncodingLowerM },
                { StringLookup.Z(-1718131657), LookupEncodingLowerM },
                { StringLookup.Z(-1718131520), LookupEncodingLowerM },
                { StringLookup.Z(-1718131497), LookupEncodingLowerM },
                { StringLookup.Z(-1718131479), LookupEncodingLowerM },
                { StringLookup.Z(-1718131472), LookupEncodingLowerM },
                { StringLookup.Z(-1718131060), LookupEncodingLowerM },
                { StringLookup.Z(-1718130761), LookupEncodingLowerM },
                { StringLookup.Z(-1718131581), LookupEncodingLowerM },
                { StringLookup.Z(-1718131572), LookupEncodingLowerK },
                { StringLookup.Z(-1718131132), LookupEncodingLowerK },
                { StringLookup.Z(-1718131553), LookupEncodingLowerK },
                { StringLookup.Z(-1718131544), LookupEncodingLowerP },
                { StringLookup.Z(-1718131525), LookupEncodingLowerP },
                { StringLookup.Z(-1718131895), LookupEncodingLowerP },
                { StringLookup.Z(-1718131880), LookupEncodingLowerP },
                { StringLookup.Z(-1718131857), LookupEncodingLowerP },
                { StringLookup.Z(-1718131841), LookupEncodingLowerP },
                { StringLookup.Z(-1718131960), LookupEncodingLowerP },
                { StringLookup.Z(-1718131937), LookupEncodingLowerP },
                { StringLookup.Z(-1718131919), LookupEncodingLowerP },
                { StringLookup.Z(-1718131912), LookupEncodingLowerP },
                { StringLookup.Z(-1718131111), LookupEncodingLowerP },
                { StringLookup.Z(-1718131765), LookupEncodingLowerP },
                { StringLookup.Z(-1718131756), LookupEncodingUpperO },
                { StringLookup.Z(-1718131090), LookupEncodingUpperO },
                { StringLookup.Z(-1718131737), LookupEncodingUpperO },
                { StringLookup.Z(-1718131728), LookupEncodingUpperI },
                { StringLookup.Z(-1718131197), LookupEncodingUpperI },
                { StringLookup.Z(-1718131837), LookupEncodingUpperI },
                { StringLookup.Z(-1718131828), LookupEncodingLowerD },
                { StringLookup.Z(-1718131184), LookupEncodingLowerD },
                { StringLookup.Z(-1718131809), LookupEncodingLowerD },
                { StringLookup.Z(-1718131800), LookupEncodingLowerX },
                { StringLookup.Z(-1718131163), LookupEncodingLowerX },
                { StringLookup.Z(-1718131781), LookupEncodingLowerX }};

        // Encodings not kept in fields are resolved once into a local and added under each of
        // their aliases. Here, as in most groups below, the resolved name is itself one of the
        // keys, so the canonical name works as well as its aliases.
        Encoding encoding1 = GetEncoding(StringLookup.Z(-1718132156), null);
        enc.Add(StringLookup.Z(-1718132140), encoding1);
        enc.Add(StringLookup.Z(-1718132118), encoding1);
        enc.Add(StringLookup.Z(-1718132156), encoding1);
        enc.Add(StringLookup.Z(-1718132112), encoding1);

        Encoding encoding2 = GetEncoding(StringLookup.Z(-1718132218), null);
        enc.Add(StringLookup.Z(-1718132218), encoding2);
        enc.Add(StringLookup.Z(-1718132199), encoding2);

        Encoding encoding3 = GetEncoding(StringLookup.Z(-1718132173), null);
        enc.Add(StringLookup.Z(-1718132161), encoding3);
        enc.Add(StringLookup.Z(-1718132173), encoding3);
        enc.Add(StringLookup.Z(-1718132027), encoding3);
        enc.Add(StringLookup.Z(-1718132010), encoding3);

        // Aliases of LookupEncodingUpperE. The field's own lookup name is among them, so the table
        // and the field return the same object.
        enc.Add(StringLookup.Z(-1718131999), LookupEncodingUpperE);
        enc.Add(StringLookup.Z(-1718131142), LookupEncodingUpperE);
        enc.Add(StringLookup.Z(-1718131977), LookupEncodingUpperE);
        enc.Add(StringLookup.Z(-1718132090), LookupEncodingUpperE);
        enc.Add(StringLookup.Z(-1718132074), LookupEncodingUpperE);
        enc.Add(StringLookup.Z(-1718132057), LookupEncodingUpperE);
        enc.Add(StringLookup.Z(-1718132042), LookupEncodingUpperE);
        enc.Add(StringLookup.Z(-1718132408), LookupEncodingUpperE);
        enc.Add(StringLookup.Z(-1718132393), LookupEncodingUpperE);

        // Aliases of LookupEncodingLowerV, including the field's own lookup name.
        enc.Add(StringLookup.Z(-1718132382), LookupEncodingLowerV);
        enc.Add(StringLookup.Z(-1718130999), LookupEncodingLowerV);
        enc.Add(StringLookup.Z(-1718132368), LookupEncodingLowerV);
        enc.Add(StringLookup.Z(-1718132473), LookupEncodingLowerV);
        enc.Add(StringLookup.Z(-1718132457), LookupEncodingLowerV);
        enc.Add(StringLookup.Z(-1718132448), LookupEncodingLowerV);
        enc.Add(StringLookup.Z(-1718132425), LookupEncodingLowerV);
        enc.Add(StringLookup.Z(-1718132279), LookupEncodingLowerV);
        enc.Add(StringLookup.Z(-1718132272), LookupEncodingLowerV);

        // Aliases of LookupEncodingUpperN, including the field's own lookup name.
        enc.Add(StringLookup.Z(-1718132253), LookupEncodingUpperN);
        enc.Add(StringLookup.Z(-1718130984), LookupEncodingUpperN);
        enc.Add(StringLookup.Z(-1718132239), LookupEncodingUpperN);
        enc.Add(StringLookup.Z(-1718132352), LookupEncodingUpperN);
        enc.Add(StringLookup.Z(-1718132336), LookupEncodingUpperN);
        enc.Add(StringLookup.Z(-1718132319), LookupEncodingUpperN);
        enc.Add(StringLookup.Z(-1718132304), LookupEncodingUpperN);
        enc.Add(StringLookup.Z(-1718132662), LookupEncodingUpperN);
        enc.Add(StringLookup.Z(-1718132655), LookupEncodingUpperN);

        // Aliases of LookupEncodingUpperH, including the field's own lookup name.
        enc.Add(StringLookup.Z(-1718132644), LookupEncodingUpperH);
        enc.Add(StringLookup.Z(-1718132613), LookupEncodingUpperH);
        enc.Add(StringLookup.Z(-1718130961), LookupEncodingUpperH);
        enc.Add(StringLookup.Z(-1718132732), LookupEncodingUpperH);
        enc.Add(StringLookup.Z(-1718132709), LookupEncodingUpperH);
        enc.Add(StringLookup.Z(-1718132693), LookupEncodingUpperH);
        enc.Add(StringLookup.Z(-1718132684), LookupEncodingUpperH);
        enc.Add(StringLookup.Z(-1718132533), LookupEncodingUpperH);

        // The largest group: fourteen keys share encoding4. If its name cannot be resolved, all
        // fourteen map to Utf8NoBom.
        Encoding encoding4 = GetEncoding(StringLookup.Z(-1718132515), null);
        enc.Add(StringLookup.Z(-1718132500), encoding4);
        enc.Add(StringLookup.Z(-1718132481), encoding4);
        enc.Add(StringLookup.Z(-1718132600), encoding4);
        enc.Add(StringLookup.Z(-1718132578), encoding4);
        enc.Add(StringLookup.Z(-1718132564), encoding4);
        enc.Add(StringLookup.Z(-1718149307), encoding4);
        enc.Add(StringLookup.Z(-1718132515), encoding4);
        enc.Add(StringLookup.Z(-1718149290), encoding4);
        enc.Add(StringLookup.Z(-1718149269), encoding4);
        enc.Add(StringLookup.Z(-1718149256), encoding4);
        enc.Add(StringLookup.Z(-1718149361), encoding4);
        enc.Add(StringLookup.Z(-1718149345), encoding4);
        enc.Add(StringLookup.Z(-1718149336), encoding4);
        enc.Add(StringLookup.Z(-1718149313), encoding4);

        // All keys of this group share encoding5, so they all change together if the runtime lacks
        // the name.
        Encoding encoding5 = GetEncoding(StringLookup.Z(-1718149167), null);
        enc.Add(StringLookup.Z(-1718149152), encoding5);
        enc.Add(StringLookup.Z(-1718149126), encoding5);
        enc.Add(StringLookup.Z(-1718149237), encoding5);
        enc.Add(StringLookup.Z(-1718149228), encoding5);
        enc.Add(StringLookup.Z(-1718149216), encoding5);
        enc.Add(StringLookup.Z(-1718149167), encoding5);
        enc.Add(StringLookup.Z(-1718149197), encoding5);
        enc.Add(StringLookup.Z(-1718149566), encoding5);
        enc.Add(StringLookup.Z(-1718149550), encoding5);
        enc.Add(StringLookup.Z(-1718149533), encoding5);
        enc.Add(StringLookup.Z(-1718149518), encoding5);
        enc.Add(StringLookup.Z(-1718149628), encoding5);

        // All keys of this group share encoding6, which is also resolved from one of its own keys.
        Encoding encoding6 = GetEncoding(StringLookup.Z(-1718149607), null);
        enc.Add(StringLookup.Z(-1718149592), encoding6);
        enc.Add(StringLookup.Z(-1718149570), encoding6);
        enc.Add(StringLookup.Z(-1718149417), encoding6);
        enc.Add(StringLookup.Z(-1718149607), encoding6);
        enc.Add(StringLookup.Z(-1718149406), encoding6);
        enc.Add(StringLookup.Z(-1718149385), encoding6);
        enc.Add(StringLookup.Z(-1718149498), encoding6);
        enc.Add(StringLookup.Z(-1718149482), encoding6);
        enc.Add(StringLookup.Z(-1718149465), encoding6);
        enc.Add(StringLookup.Z(-1718149450), encoding6);
        enc.Add(StringLookup.Z(-1718149816), encoding6);

        Encoding encoding7 = GetEncoding(StringLookup.Z(-1718149797), null);
        enc.Add(StringLookup.Z(-1718149784), encoding7);
        enc.Add(StringLookup.Z(-1718149797), encoding7);
        enc.Add(StringLookup.Z(-1718149762), encoding7);

        Encoding encoding8 = GetEncoding(StringLookup.Z(-1718130946), null);
        enc.Add(StringLookup.Z(-1718130946), encoding8);
        enc.Add(StringLookup.Z(-1718149880), encoding8);
        enc.Add(StringLookup.Z(-1718149857), encoding8);

        Encoding encoding9 = GetEncoding(StringLookup.Z(-1718149841), null);
        enc.Add(StringLookup.Z(-1718149827), encoding9);
        enc.Add(StringLookup.Z(-1718149841), encoding9);
        enc.Add(StringLookup.Z(-1718149677), encoding9);
        enc.Add(StringLookup.Z(-1718149662), encoding9);
        enc.Add(StringLookup.Z(-1718149646), encoding9);
        enc.Add(StringLookup.Z(-1718149760), encoding9);

        Encoding encoding10 = GetEncoding(StringLookup.Z(-1718149745), null);
        enc.Add(StringLookup.Z(-1718149734), encoding10);
        enc.Add(StringLookup.Z(-1718149724), encoding10);
        enc.Add(StringLookup.Z(-1718149710), encoding10);
        enc.Add(StringLookup.Z(-1718149745), encoding10);
        enc.Add(StringLookup.Z(-1718149697), encoding10);

        // Single-alias entry whose key is the name it resolves.
        enc.Add(StringLookup.Z(-1718150070), GetEncoding(StringLookup.Z(-1718150070), null));

        // Two-level fallback. The first name, the same one LookupEncodingLowerB resolves, is
        // tried; if it throws, the second name is used, and if that fails too the result is
        // Utf8NoBom. The inner GetEncoding call always runs first, whether or not the first name
        // succeeds.
        Encoding encoding11 = GetEncoding(StringLookup.Z(-1718130720), GetEncoding(StringLookup.Z(-1718150059), null));
        enc.Add(StringLookup.Z(-1718150043), encoding11);
        enc.Add(StringLookup.Z(-1718150025), encoding11);
        enc.Add(StringLookup.Z(-1718150144), encoding11);
        enc.Add(StringLookup.Z(-1718150118), encoding11);
        enc.Add(StringLookup.Z(-1718150107), encoding11);
        enc.Add(StringLookup.Z(-1718150089), encoding11);
        enc.Add(StringLookup.Z(-1718149946), encoding11);
        enc.Add(StringLookup.Z(-1718149940), encoding11);
        enc.Add(StringLookup.Z(-1718149924), encoding11);

        // The second key here reuses LookupEncodingLowerB, which has no second choice. When the
        // first name is unavailable, that key gets Utf8NoBom, while the encoding11 aliases get the
        // second-choice encoding.
        enc.Add(StringLookup.Z(-1718149912), GetEncoding(StringLookup.Z(-1718149912), null));
        enc.Add(StringLookup.Z(-1718149889), LookupEncodingLowerB);

        Encoding encoding12 = GetEncoding(StringLookup.Z(-1718150007), null);
        enc.Add(StringLookup.Z(-1718150007), encoding12);
        enc.Add(StringLookup.Z(-1718149991), encoding12);

        // Aliases of LookupEncodingUpperD, starting with the field's own lookup name.
        enc.Add(StringLookup.Z(-1718130702), LookupEncodingUpperD);
        enc.Add(StringLookup.Z(-1718149975), LookupEncodingUpperD);
        enc.Add(StringLookup.Z(-1718149960), LookupEncodingUpperD);
        enc.Add(StringLookup.Z(-1718150326), LookupEncodingUpperD);
        enc.Add(StringLookup.Z(-1718150315), LookupEncodingUpperD);

        // Small groups of one or two aliases follow, each resolving its own key as the encoding
        // name.
        Encoding encoding13 = GetEncoding(StringLookup.Z(-1718150298), null);
        enc.Add(StringLookup.Z(-1718150284), encoding13);
        enc.Add(StringLookup.Z(-1718150298), encoding13);

        Encoding encoding14 = GetEncoding(StringLookup.Z(-1718150390), null);
        enc.Add(StringLookup.Z(-1718150376), encoding14);
        enc.Add(StringLookup.Z(-1718150390), encoding14);

        Encoding encoding15 = GetEncoding(StringLookup.Z(-1718150354), null);
        enc.Add(StringLookup.Z(-1718150354), encoding15);
        enc.Add(StringLookup.Z(-1718150340), encoding15);

        enc.Add(StringLookup.Z(-1718150186), GetEncoding(StringLookup.Z(-1718150186), null));

        Encoding encoding16 = GetEncoding(StringLookup.Z(-1718150170), null);
        enc.Add(StringLookup.Z(-1718150170), encoding16);

        Encoding encoding17 = GetEncoding(StringLookup.Z(-1718150159), null);
        enc.Add(StringLookup.Z(-1718150159), encoding17);

        // After this point the table is only read, by HasEncodingName and GetEncodingByName, so
        // lookups need no locking.
        return enc;
    }



}
