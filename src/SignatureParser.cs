/*
 * Parses a signature made of an optional modifier keyword and a name. After a TokenKeywords.Tg
 * separator comes a sequence of parenthesised items, each holding a name and an optional type
 * name, bound to a type from TypeResolver. Parse wraps ParseSpec and rejects the result unless
 * reader.irg() holds afterwards.
 */
using System.Collections.Generic;

internal static class SignatureParser
{
    #region Methods: Public (static)

    /// <summary>
    /// Returns null when ParseSpec returns null or when reader.irg() is false after it, so a result
    /// comes back only when both checks pass.
    /// </summary>
    public static ParseResult Parse(string text, TypeResolver resolver)
    {
        var reader = new TokenReader(text);
        var result = SignatureParser.ParseSpec(reader, resolver);
        if (!reader.irg())
        {
            return null;
        }

        return result;
    }


    public static ParseResult ParseSpec(this TokenReader reader, TypeResolver resolver)
    {
        ReaderHelper.u(reader);
        var token = TokenParserExtensions.ReadToken(reader);
        ParsedItem item;
        var hasFirstModifier = false;
        var hasSecondModifier = false;
        var name = string.Empty;
        // At most one modifier is taken. gg is tested first, so text starting with ng sets only
        // the second flag.
        if (token != null)
        {
            if (StringHelper.u(token, TokenKeywords.gg))
            {
                hasFirstModifier = true;
                ReaderHelper.u(reader);
                token = TokenParserExtensions.ReadToken(reader);
            }
            else if (StringHelper.u(token, TokenKeywords.ng))
            {
                hasSecondModifier = true;
                ReaderHelper.u(reader);
                token = TokenParserExtensions.ReadToken(reader);
            }
        }

        List<ParsedItem> items;
        // With no name token, the name stays empty and parsing goes straight to the items.
        if (token != null)
        {
            name = token;
            ReaderHelper.u(reader);
            var position = reader.irh();
            token = TokenParserExtensions.ReadToken(reader);
            // When the token after the name is missing or is not Tg, the reader gets back the
            // position saved before that token, and a result with no items is returned.
            if (token == null || !StringHelper.u(token, TokenKeywords.Tg))
            {
                ReaderHelper.ijz(reader, position);
                return new ParseResult(name, hasFirstModifier, hasSecondModifier);
            }

            ReaderHelper.u(reader);
        }

        items = new List<ParsedItem>();
        do
        {
            var open = reader.Z();
            ReaderHelper.C(reader);
            item = SignatureParser.ParseItem(reader);
            var close = reader.Z();
            // Each item must lie between '(' and ')' as returned by reader.Z(). Any mismatch or
            // missing item makes the whole parse return null, and items already bound are
            // discarded.
            if (item == null || open != '(' || close != ')')
            {
                return null;
            }

            // Without a resolver, Binder.Z receives a null type.
            ResolvedType type = resolver != null ? resolver.XTFgZ(item.axFgZ()) : null;
            Binder.Z(item, type);
            items.Add(item);
            ReaderHelper.C(reader);
            var position = reader.irh();
            token = TokenParserExtensions.ReadToken(reader);
            // Another Tg after ')' continues the loop; anything else is handed back to the reader
            // and ends the loop.
            if (token == null || !StringHelper.u(token, TokenKeywords.Tg))
            {
                ReaderHelper.ijz(reader, position);
                break;
            }

            ReaderHelper.u(reader);
        } while (!reader.irg());

        return new ParseResult(name, hasFirstModifier, hasSecondModifier, items);
    }

    #endregion

    #region Methods: Private (static)

    private static ParsedItem ParseItem(TokenReader reader)
    {
        var token = TokenParserExtensions.ReadToken(reader);
        string typeName = null;
        if (token != null)
        {
            var next = reader.Z();
            // Only a ':' right after the item token leads to a type name taken from
            // ReaderHelper.Z; otherwise typeName stays null.
            if (next == ':')
            {
                ReaderHelper.C(reader);
                typeName = ReaderHelper.Z(reader);
            }

            return new NamedParsedItem(token, typeName);
        }

        return null;
    }

    #endregion
}
