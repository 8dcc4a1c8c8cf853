/// <summary>
/// Static defaults: a looked-up name string, a color-space rule, an alignment, and font flags value
/// 1.
/// </summary>
internal static class AltDefaults
{
    public static string AltName = StringTable.Constant204;

    public static ColorSpaceRef AltRule = DefaultSpaces.T;

    public static Alignment AltToken = AlignmentDefaults.j9;

    public static FontFlags AltKind = (FontFlags)1;
}
