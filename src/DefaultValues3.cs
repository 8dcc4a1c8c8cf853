/*
 * Holds four read-only defaults: a string-table name, a color space reference, an alignment and
 * empty font flags.
 */
using SautinSoft.Document;

internal static class DefaultValues3
{
    public static readonly string DefaultName = StringTable.Constant138;
    public static readonly ColorSpaceRef DefaultFormat = DefaultSpaces.Vh;
    public static readonly Alignment DefaultFont = AlignmentDefaults.ch;
    public static readonly FontFlags DefaultFlags = 0;


}
