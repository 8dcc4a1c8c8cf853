/// <summary>
/// Static defaults held in public, writable fields: a primary name, three alternate names, a color
/// space reference, an alignment and font flags of zero.
/// </summary>
internal static class FallbackFontSettings
{
    public static string PrimaryName = StringTable.Constant063;

    public static string[] AlternateNames = new string[]
    {
        StringTable.Constant069,
        StringTable.Constant054,
        StringTable.Constant033
    };

    public static ColorSpaceRef Provider = DefaultSpaces.s;

    public static Alignment Source = AlignmentDefaults.i;

    public static FontFlags Kind = (FontFlags)0;
}
