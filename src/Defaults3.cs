/// <summary>
/// Static defaults: a looked-up name, a one-element name array, a color-space rule, an alignment,
/// and font flags value 0.
/// </summary>
internal static class Defaults3
{
    public static string DefaultName = StringTable.Constant076;

    public static string[] DefaultNames = new string[1] { StringTable.Constant074 };

    public static ColorSpaceRef DefaultRule = DefaultSpaces.s;

    public static Alignment DefaultToken = AlignmentDefaults.L;

    public static FontFlags DefaultKind = (FontFlags)0;
}
