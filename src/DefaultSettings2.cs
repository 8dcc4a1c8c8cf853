/// <summary>
/// Holds four public mutable static defaults, so any code can replace them at run time.
/// </summary>
internal static class DefaultSettings2
{
    public static string DefaultLabel = StringTable.Constant197;

    public static ColorSpaceRef DefaultKind = DefaultSpaces.AA;

    public static Alignment DefaultToken = AlignmentDefaults.ah;

    public static FontFlags DefaultLevel = default(FontFlags);
}
