/// <summary>
/// Holds shared, writable static defaults for a label string, a source color space, an alignment
/// and a font flags value.
/// </summary>
internal static class Defaults2
{
	public static string DefaultLabel = StringTable.Constant249;

	public static ColorSpaceRef DefaultSource = DefaultSpaces.BA;

	public static Alignment DefaultNode = AlignmentDefaults.fA;

	public static FontFlags DefaultKind = (FontFlags)13;
}
