/// <summary>
/// Reads a quoted literal when reader.Z() gives '"' or '\'', and returns null for any other
/// character. ReadDoubleQuoted and ReadSingleQuoted differ only in the closing quote. Both take a
/// pooled StringBuilder and hand it back through StringBuilderPool.Return on every exit, using that
/// call's result as the string.
/// </summary>
internal static class StringLiteralReader
{
    public static string ReadLiteral(this TokenReader reader)
    {
        switch (reader.Z())
        {
            case '"':
                return ReadDoubleQuoted(reader);
            case '\'':
                return ReadSingleQuoted(reader);
            default:
                return null;
        }
    }

    private static string ReadDoubleQuoted(TokenReader reader)
    {
        System.Text.StringBuilder stringBuilder = StringBuilderPool.Rent();
        while (true)
        {
            char c = reader.u();
            switch (c)
            {
                case '"':
                case '\uffff':
                    reader.u();
                    return StringBuilderPool.Return(stringBuilder);
                default:
                    // An unescaped '\n' or '\f' abandons the literal: the builder goes back to the
                    // pool and null is returned.
                    if (c == '\n' || c == '\f')
                    {
                        StringBuilderPool.Return(stringBuilder);
                        return null;
                    }
                    break;
                case '\\':
                    c = reader.u();
                    if (CharClass.k(c))
                    {
                        stringBuilder.AppendLine();
                        continue;
                    }
                    if (c != '\uffff')
                    {
                        reader.C();
                        stringBuilder.Append(UL.hyk(reader));
                        continue;
                    }
                    return StringBuilderPool.Return(stringBuilder);
            }
            stringBuilder.Append(c);
        }
    }

    private static string ReadSingleQuoted(TokenReader reader)
    {
        System.Text.StringBuilder stringBuilder = StringBuilderPool.Rent();
        while (true)
        {
            char c = reader.u();
            switch (c)
            {
                case '\'':
                case '\uffff':
                    reader.u();
                    return StringBuilderPool.Return(stringBuilder);
                default:
                    if (c == '\n' || c == '\f')
                    {
                        StringBuilderPool.Return(stringBuilder);
                        return null;
                    }
                    break;
                case '\\':
                    c = reader.u();
                    if (CharClass.k(c))
                    {
                        stringBuilder.AppendLine();
                        continue;
                    }
                    if (c != '\uffff')
                    {
                        reader.C();
                        stringBuilder.Append(UL.hyk(reader));
                        continue;
                    }
                    return StringBuilderPool.Return(stringBuilder);
            }
            stringBuilder.Append(c);
        }
    }
}
