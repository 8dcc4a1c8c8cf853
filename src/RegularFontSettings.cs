/// <summary>
/// Public writable defaults: a primary name, one alternate name, a color space reference, an
/// alignment, and font flags cast from 12.
/// </summary>
internal static class RegularFontSettings
{
    public static string PrimaryName = StringTable.Constant162;

    public static string[] AlternateNames = new string[]
    {
        StringTable.Constant163
    };

    public static ColorSpaceRef Provider = DefaultSpaces.Zh;

    public static Alignment Source = AlignmentDefaults.hA;

    public static FontFlags Kind = (FontFlags)12;
}
