/*
 * Pixel formats numbered from zero; the Default member is zero and the default value.
 */
namespace SautinSoft.Pdf
{
	public enum PixelFormat
	{
		Default,
		Bgr101010,
		Bgra32,
		Gray8,
		Pbgra32,
		Prgba128Float,
		Rgb128Float,
		Rgb24,
		Rgba32,
		Rgb565,
		Rgba128Float,
		Rgba64
	}
}
