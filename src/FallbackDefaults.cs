/// <summary>
/// Holds four mutable static defaults: a string-table name, parser DefaultSpaces.Lh, a null filter
/// and no font flags.
/// </summary>
internal static class FallbackDefaults
{
    public static string DefaultName = StringTable.Constant255;
    public static ColorSpaceRef DefaultParser = DefaultSpaces.Lh;
    public static Alignment DefaultFilter = null;
    public static FontFlags DefaultMode = FontFlags.None;
}
