/*
 * TIFF compression choices from zero; Default is zero and None is one.
 */
namespace SautinSoft.Pdf
{
	public enum TiffCompression
	{
		Default,
		None,
		Ccitt3,
		Ccitt4,
		Lzw,
		Rle,
		Zip
	}
}
