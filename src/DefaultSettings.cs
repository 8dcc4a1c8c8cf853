/// <summary>
/// Shared default values for a name, color space, alignment and font flags; every field is a
/// public, reassignable static.
/// </summary>
internal static class DefaultSettings {
    public static string DefaultName = StringTable.Constant252;

    public static ColorSpaceRef DefaultSpace = DefaultSpaces.Standard;

    public static Alignment DefaultItem = AlignmentDefaults.Standard;

    public static FontFlags DefaultLevel = FontFlags.Script;
}
