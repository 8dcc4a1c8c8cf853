/*
 * Holds fallback values: a name, a one-element name list, a color space reference from
 * SequenceHelper.Z, an alignment and empty flags. The fields are not readonly, so any code can
 * reassign them.
 */
using SautinSoft.Document;

internal static class FallbackValues2
{
    public static string FallbackName = StringTable.Constant010;
    public static string[] FallbackNames = new string[] { StringTable.Constant006 };
    public static ColorSpaceRef FallbackFormat = SequenceHelper.Z(DefaultSpaces.f);
    public static Alignment FallbackFont = AlignmentDefaults.uA;
    public static FontFlags FallbackFlags = 0;


}
