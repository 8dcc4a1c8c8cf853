/*
 * Holds mutable static defaults: a name from StringTable, DefaultSpaces.oA as the parser,
 * AlignmentDefaults.nA as the result, and Right priority.
 */
using System;
using String = System.String;

internal static class SharedDefaults
{
    public static String DefaultName = StringTable.Constant169;
    public static ColorSpaceRef DefaultParser = DefaultSpaces.oA;
    public static Alignment DefaultResult = AlignmentDefaults.nA;
    public static FontFlags DefaultPriority = FontFlags.Right;
}
