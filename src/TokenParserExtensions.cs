/*
 * Reads identifier-like tokens from a TokenReader, accepting a leading hyphen and backslash
 * escapes decoded by UL.hyl and UL.hyk. On top of this it offers keyword lookups, function-name
 * matching, single values and comma-separated lists. Each token is built in a builder from
 * StringBuilderPool, and every path hands it back through StringBuilderPool.Return. Methods that
 * can fail save irh() first and pass it to ReaderHelper.ijz when they fail.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class TokenParserExtensions
{
    public static string ReadTokenLower(this TokenReader reader)
    {
        // A null token passes through unchanged; any other token is lowercased with the invariant
        // culture.
        string text = TokenParserExtensions.ReadToken(reader);
        if (text == null)
        {
            return text;
        }
        return text.ToLowerInvariant();
    }

    public static string ReadSignedToken(this TokenReader reader)
    {
        char c = reader.Z();
        StringBuilder Sb = StringBuilderPool.Rent();
        // Only one hyphen is consumed here, so "--x" hands the second hyphen to
        // ReadIdentifierStart, which may add it as well.
        if (c == '-')
        {
            Sb.Append('-');
            c = reader.u();
        }
        return TokenParserExtensions.ReadIdentifierStart(reader, c, Sb);
    }

    public static string ReadToken(this TokenReader reader)
    {
        char c = reader.Z();
        StringBuilder Sb = StringBuilderPool.Rent();
        return TokenParserExtensions.ReadIdentifierStart(reader, c, Sb);
    }

    /// <summary>
    /// The lookup uses the caller's dictionary comparer, so case rules come from that dictionary.
    /// </summary>
    public static Alignment ReadKeywordValue<T>(this TokenReader reader, IDictionary<string, T> values) where T : struct
    {
        int position = reader.irh();
        string text = TokenParserExtensions.ReadToken(reader);
        T t;
        if (text != null && values.TryGetValue(text, out t))
        {
            // A T that is already an Alignment is returned as is; otherwise it is wrapped in Uy<T>
            // with the lowercased text.
            return (object)t as Alignment ?? (Alignment)new Uy<T>(text.ToLowerInvariant(), t);
        }
        // On a miss the saved irh() position goes to ReaderHelper.ijz before null is returned.
        ReaderHelper.ijz(reader, position);
        return null;
    }

    /// <summary>
    /// Unlike ReadKeywordValue, no position is saved or handed back here on a miss.
    /// </summary>
    public static Uy<T>? TryReadKeywordValue<T>(this TokenReader reader, IDictionary<string, T> values)
    {
        string text = TokenParserExtensions.ReadToken(reader);
        T t;
        if (text != null && values.TryGetValue(text, out t))
        {
            return new Uy<T>?(new Uy<T>(text.ToLowerInvariant(), t));
        }
        return null;
    }

    public static bool ReadFunctionName(this TokenReader reader, string name)
    {
        // Requires iri().Length minus irh() to be at least name.Length + 2; for "rgb" that is 5.
        if (reader.iri().Length - reader.irh() >= name.Length + 2)
        {
            int matched = 0;
            char c = reader.Z();
            int position = reader.irh();
            while (matched < name.Length)
            {
                // An escape counts only if it decodes to exactly one character, which is then
                // compared like a plain one.
                if (c == '\\' && UL.hyl(reader))
                {
                    string text = UL.hyk(reader);
                    if (text.Length != 1)
                    {
                        break;
                    }
                    c = text[0];
                }
                // Compared case-insensitively with invariant lowercasing, so "RGB(" matches name
                // "rgb".
                if (char.ToLowerInvariant(c) != char.ToLowerInvariant(name[matched]))
                {
                    break;
                }
                matched++;
                c = reader.u();
            }
            // The full name must be followed directly by '(': "rgba(" fails for "rgb" because 'a'
            // follows. On success ReaderHelper.C is called.
            if (matched == name.Length && c == '(')
            {
                ReaderHelper.C(reader);
                return true;
            }
            ReaderHelper.ijz(reader, position);
        }
        return false;
    }

    public static bool ReadKeywordIfMatches(this TokenReader reader, string keyword)
    {
        int position = reader.irh();
        string text = TokenParserExtensions.ReadToken(reader);
        // The token is compared with StringHelper.u; on a mismatch the saved position goes to
        // ReaderHelper.ijz.
        if (text != null && StringHelper.u(text, keyword))
        {
            return true;
        }
        ReaderHelper.ijz(reader, position);
        return false;
    }

    public static Alignment ReadObject(this TokenReader reader)
    {
        // A literal becomes a PR. Failing that, the remaining identifiers joined by single spaces
        // become an XR, and if there are none the result is null.
        string text = StringLiteralReader.ReadLiteral(reader);
        if (text == null)
        {
            string text2 = TokenParserExtensions.ReadRemainingText(reader);
            if (text2 != null)
            {
                return (Alignment)new XR(text2);
            }
            return null;
        }
        return (Alignment)new PR(text);
    }

    public static Alignment[] ReadObjectArray(this TokenReader reader)
    {
        // At least one value is required, or the result is null.
        Alignment value = reader.ReadObject();
        if (value != null)
        {
            List<Alignment> list = new List<Alignment>();
            char c = ReaderHelper.u(reader);
            list.Add(value);
            while (!reader.irg())
            {
                // Until irg() is true, each value must be followed by ','. Any other character, or
                // a comma with no value after it, discards the whole list and returns null.
                if (c != ',')
                {
                    return null;
                }
                ReaderHelper.C(reader);
                value = reader.ReadObject();
                if (value == null)
                {
                    return null;
                }
                list.Add(value);
                c = ReaderHelper.u(reader);
            }
            return list.ToArray();
        }
        return null;
    }

    public static string ReadRemainingText(this TokenReader reader)
    {
        StringBuilder Sb = StringBuilderPool.Rent();
        while (!reader.irg())
        {
            // The result of ReaderHelper.u is ignored; the loop ends at the first non-token or
            // when irg() is true.
            ReaderHelper.u(reader);
            string text = TokenParserExtensions.ReadToken(reader);
            if (text == null)
            {
                break;
            }
            // Joins tokens with single spaces, so "a", "b" becomes "a b".
            if (Sb.Length > 0)
            {
                Sb.Append(' ');
            }
            Sb.Append(text);
        }
        string text2 = StringBuilderPool.Return(Sb);
        // An empty result becomes null, which lets ReadObject tell that nothing was read.
        if (text2.Length <= 0)
        {
            return null;
        }
        return text2;
    }

    public static string ReadKnownKeyword(this TokenReader reader)
    {
        int position = reader.irh();
        string text = TokenParserExtensions.ReadTokenLower(reader);
        if (text != null)
        {
            // The token is already lowercased; it is accepted if StringHelper.u matches
            // TokenKeywords.zg or if it is in KnownKeywords.
            if (StringHelper.u(text, TokenKeywords.zg) || TokenParserExtensions.KnownKeywords.Contains(text))
            {
                return text;
            }
        }
        // Any other token, or no token at all, hands the saved position to ReaderHelper.ijz and
        // returns null.
        ReaderHelper.ijz(reader, position);
        return null;
    }

    private static string ReadIdentifierStart(TokenReader reader, char current, StringBuilder builder)
    {
        // A hyphen starts a token only if the following character passes CharClass.m or UL.hyl
        // accepts an escape; otherwise reader.C() runs and the token fails.
        if (current == '-')
        {
            current = reader.u();
            if (CharClass.m(current) || UL.hyl(reader))
            {
                builder.Append('-');
                return TokenParserExtensions.ReadIdentifierRest(reader, current, builder);
            }
            reader.C();
        }
        else
        {
            if (CharClass.m(current))
            {
                builder.Append(current);
                return TokenParserExtensions.ReadIdentifierRest(reader, reader.u(), builder);
            }
            // A backslash starts a token only when UL.hyl accepts it, and the decoded text from
            // UL.hyk is appended in its place.
            if (current == '\\' && UL.hyl(reader))
            {
                builder.Append(UL.hyk(reader));
                return TokenParserExtensions.ReadIdentifierRest(reader, reader.u(), builder);
            }
        }
        // On failure the rented builder is returned to the pool here, because ReadIdentifierRest
        // is never reached.
        StringBuilderPool.Return(builder);
        return null;
    }

    private static string ReadIdentifierRest(TokenReader reader, char current, StringBuilder builder)
    {
        while (true)
        {
            // Appends characters that pass CharClass.e, or escapes that UL.hyl accepts, and stops
            // at the first character that fits neither.
            if (CharClass.e(current))
            {
                builder.Append(current);
            }
            else if (UL.hyl(reader))
            {
                builder.Append(UL.hyk(reader));
            }
            else
            {
                break;
            }
            current = reader.u();
        }
        // StringBuilderPool.Return both gives the builder back and yields the token text.
        return StringBuilderPool.Return(builder);
    }

    /// <summary>
    /// Membership uses StringComparer.OrdinalIgnoreCase, and any duplicate in the initializer is
    /// ignored by Add without throwing.
    /// </summary>
    private static readonly HashSet<string> KnownKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        StringLookup.Z(-1718191155), StringLookup.Z(-1718191129), StringLookup.Z(-1718191114), StringLookup.Z(-1718191217), StringLookup.Z(-1718191195), StringLookup.Z(-1718191169), StringLookup.Z(-1718191542), StringLookup.Z(-1718191522), StringLookup.Z(-1718191500), StringLookup.Z(-1718191596),
        StringLookup.Z(-1718191557), StringLookup.Z(-1718191407), StringLookup.Z(-1718191386), StringLookup.Z(-1718191372), StringLookup.Z(-1718191476), StringLookup.Z(-1718191452), StringLookup.Z(-1718191432), StringLookup.Z(-1718191795), StringLookup.Z(-1718191772), StringLookup.Z(-1718191869),
        StringLookup.Z(-1718191854), StringLookup.Z(-1718191829), StringLookup.Z(-1718191674), StringLookup.Z(-1718191648), StringLookup.Z(-1718191623), StringLookup.Z(-1718203151), StringLookup.Z(-1718191730), StringLookup.Z(-1718200913), StringLookup.Z(-1718191715), StringLookup.Z(-1718205160),
        StringLookup.Z(-1718191699), StringLookup.Z(-1718192062), StringLookup.Z(-1718192047), StringLookup.Z(-1718192025), StringLookup.Z(-1718192001), StringLookup.Z(-1718192105), StringLookup.Z(-1718192092), StringLookup.Z(-1718192074), StringLookup.Z(-1718202620), StringLookup.Z(-1718191935),
        StringLookup.Z(-1718191920), StringLookup.Z(-1718191904), StringLookup.Z(-1718191882), StringLookup.Z(-1718191997), StringLookup.Z(-1718191981), StringLookup.Z(-1718191964), StringLookup.Z(-1718191943), StringLookup.Z(-1718192305), StringLookup.Z(-1718192287), StringLookup.Z(-1718192270), StringLookup.Z(-1718206242),
        StringLookup.Z(-1718201817), StringLookup.Z(-1718192377), StringLookup.Z(-1718192358), StringLookup.Z(-1718192344), StringLookup.Z(-1718192325), StringLookup.Z(-1718192177), StringLookup.Z(-1718192163), StringLookup.Z(-1718192142), StringLookup.Z(-1718192255), StringLookup.Z(-1718192242), StringLookup.Z(-1718192222),
        StringLookup.Z(-1718206066), StringLookup.Z(-1718205954), StringLookup.Z(-1718205766), StringLookup.Z(-1718205782), StringLookup.Z(-1718192206), StringLookup.Z(-1718192570), StringLookup.Z(-1718192552), StringLookup.Z(-1718192526), StringLookup.Z(-1718192516), StringLookup.Z(-1718192632),
        StringLookup.Z(-1718192614), StringLookup.Z(-1718192594), StringLookup.Z(-1718192447), StringLookup.Z(-1718192427), StringLookup.Z(-1718192409), StringLookup.Z(-1718192390), StringLookup.Z(-1718192497), StringLookup.Z(-1718192477), StringLookup.Z(-1718191099), StringLookup.Z(-1718192463),
        StringLookup.Z(-1718201812), StringLookup.Z(-1718192824), StringLookup.Z(-1718192789), StringLookup.Z(-1718192891), StringLookup.Z(-1718192863), StringLookup.Z(-1718192842), StringLookup.Z(-1718192694), StringLookup.Z(-1718192676), StringLookup.Z(-1718192648), StringLookup.Z(-1718192756),
        StringLookup.Z(-1718192726), StringLookup.Z(-1718192712), StringLookup.Z(-1718198794), StringLookup.Z(-1718193074), StringLookup.Z(-1718193058), StringLookup.Z(-1718193033), StringLookup.Z(-1718193142), StringLookup.Z(-1718206254), StringLookup.Z(-1718193127), StringLookup.Z(-1718193106)
    };
}
