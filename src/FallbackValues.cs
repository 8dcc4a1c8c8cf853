/// <summary>
/// Holds a second set of name, alias, color space, alignment and font flag values; unlike
/// DefaultValues these fields are writable.
/// </summary>
internal static class FallbackValues
{
    public static string FallbackName = StringTable.Constant023;
    public static string[] FallbackAliases = new string[1] { StringTable.Constant021 };
    public static ColorSpaceRef FallbackStyle = SequenceHelper.Z(DefaultSpaces.Q);
    public static Alignment FallbackFormat = AlignmentDefaults.t;
    public static FontFlags FallbackMode = FontFlags.h;
}
