namespace SautinSoft.Pdf.Operators;

/// <summary>
/// The operand of the Tr operator: 0 fill, 1 stroke, 2 fill and stroke, 3 invisible, and 4 to 7
/// the same four with the glyph outlines added to the clip.
/// </summary>
internal static class TextRenderingMode
{
	public static bool Fills(int mode)
	{
		return mode == 0 || mode == 2 || mode == 4 || mode == 6;
	}

	public static bool Strokes(int mode)
	{
		return mode == 1 || mode == 2 || mode == 5 || mode == 6;
	}

	public static bool Clips(int mode)
	{
		return mode >= 4 && mode <= 7;
	}

	public static int Compose(bool fill, bool stroke, bool clip)
	{
		int mode = fill ? (stroke ? 2 : 0) : (stroke ? 1 : 3);
		return clip ? mode + 4 : mode;
	}
}
