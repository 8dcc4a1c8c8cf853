/*
 * Holds four public, non-readonly static defaults (a string, color space, alignment and font
 * flags) copied from shared constants.
 */
using SautinSoft.Pdf.Content;

internal static class Defaults4
{
    #region Fields: Public (static)

    public static string DefaultKey = StringTable.Constant250;
    public static ColorSpaceRef DefaultSettings = DefaultSpaces.QA;
    public static Alignment DefaultFunction = AlignmentDefaults.N9;
    public static FontFlags DefaultMode = FontFlags.None;

    #endregion
}
