/*
 * Read-only struct holding character codes, text parts, a layout source and a combined flag,
 * returned by reference. GetSingleCode returns the only code, or -1 for none or several. ToString
 * converts the codes to characters through ByteParser.
 */
using System.Linq;

internal readonly struct TextRun2
{
    public int[] Codes() => codes;

    public int GetSingleCode()
    {
        if (Codes().Length != 1) return -1;
        return Codes()[0];
    }

    public TextPart[] GetParts() => parts;

    public TextLayoutMetrics GetSource() => source;

    public bool IsCombined() => isCombined;

    public TextRun2(int[] codes, TextPart[] parts, TextLayoutMetrics source, bool isCombined)
    {
        this.codes = codes;
        this.parts = parts;
        this.source = source;
        this.isCombined = isCombined;
    }

    public override string ToString() => new string(ByteParser.ToChars(Codes()).ToArray());

    private readonly int[] codes;
    private readonly TextPart[] parts;
    private readonly TextLayoutMetrics source;
    private readonly bool isCombined;
}
