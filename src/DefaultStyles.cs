/// <summary>
/// Mutable static defaults (a font name, a ColorSpaceRef, an Alignment and FontFlags 8);
/// reassigning one changes it for every later reader.
/// </summary>
internal static class DefaultStyles
{
    public static string DefaultFontName = StringTable.Constant170;
    public static ColorSpaceRef DefaultFontStyle = DefaultSpaces.oA;
    public static Alignment DefaultParagraphStyle = AlignmentDefaults.QA;
    public static FontFlags DefaultSpacing = (FontFlags)8;
}
