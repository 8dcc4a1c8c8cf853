using SautinSoft.Pdf.Content;
using SkiaSharp;

/// <summary>Turns page colours and flags into document formatting values.</summary>
internal static class RO
{
	/// <summary>The colour in RGB with the opacity as alpha; an empty colour stays empty.</summary>
	public static ColorValue Z(PdfColor color, double opacity)
	{
		if (color.hrw())
		{
			return ColorValue.q;
		}
		SKColor c = PathHelpers.ToSkiaColor(color, opacity);
		return new ColorValue(c.Red, c.Green, c.Blue, c.Alpha);
	}

	public static Aj Z(bool underline)
	{
		return underline ? Aj.Underline : Aj.None;
	}
}
