/// <summary>
/// Assignable static defaults for a serif face, laid out like the sans defaults but with other
/// entries and only the Script flag.
/// </summary>
internal static class SerifFontDefaults
{
    public static string DefaultName = StringTable.Constant036;
    public static string[] Aliases = new string[] { StringTable.Constant034 };
    public static ColorSpaceRef DefaultEncoding = DefaultSpaces.Nh;
    public static Alignment DefaultFont = AlignmentDefaults.k9;
    public static FontFlags DefaultFlags = FontFlags.Script;
}
