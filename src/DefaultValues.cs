/// <summary>
/// Holds a primary name, a one-element alias list, and default color space, alignment and font flag
/// values, all read-only.
/// </summary>
internal static class DefaultValues
{
    public static readonly string Name = StringTable.Constant135;
    public static readonly string[] AliasNames = new string[1] { StringTable.Constant137 };
    public static readonly ColorSpaceRef DefaultStyle = DefaultSpaces.Fh;
    public static readonly Alignment DefaultFormat = AlignmentDefaults.Nh;
    public static readonly FontFlags DefaultMode = FontFlags.Z;
}
