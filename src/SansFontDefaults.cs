/// <summary>
/// Assignable static defaults for a sans face: a name and an alias from StringTable, encoding
/// DefaultSpaces.G, font AlignmentDefaults.WA, and the Symbolic and Script flags.
/// </summary>
internal static class SansFontDefaults
{
    public static string DefaultName = StringTable.Constant186;
    public static string[] Aliases = new string[] { StringTable.Constant188 };
    public static ColorSpaceRef DefaultEncoding = DefaultSpaces.G;
    public static Alignment DefaultFont = AlignmentDefaults.WA;
    public static FontFlags DefaultFlags = FontFlags.Symbolic | FontFlags.Script;
}
