/// <summary>
/// Mutable static fallbacks: a font name, a one-entry name array, a ColorSpaceRef from
/// SequenceHelper.u, an Alignment and FontFlags 0.
/// </summary>
internal static class FallbackStyles
{
    public static string FallbackFontName = StringTable.Constant047;
    public static string[] FallbackFontNames = new string[]
    {
        StringTable.Constant046
    };
    public static ColorSpaceRef FallbackFontStyle = SequenceHelper.u(DefaultSpaces.G);
    public static Alignment FallbackAlignment = AlignmentDefaults.M9;
    public static FontFlags FallbackSpacing = (FontFlags)0;
}
