/*
 * Picture formats numbered from zero; Unknown is the default value.
 */
using System.Drawing.Imaging;
using SautinSoft.Document.Drawing;

namespace SautinSoft.Document.Drawing
{
	internal enum PictureFormat
	{
		Unknown,
		Jpeg,
		Gif,
		Png,
		Tiff,
		Bmp
	}
}
