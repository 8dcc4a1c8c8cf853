/// <summary>
/// Holds four mutable static defaults: a string-table name, a parser built as cA(1), a filter and
/// no font flags.
/// </summary>
internal static class DefaultValues2
{
    public static string DefaultName = StringTable.Constant095;

    public static ColorSpaceRef DefaultParser = new cA(1);

    public static Alignment DefaultFilter = AlignmentDefaults.oh;

    public static FontFlags DefaultMode = FontFlags.None;
}
