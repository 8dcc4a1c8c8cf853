using System;
using System.IO;

/// <summary>
/// An open TIFF file: the directory of its first image, read through <see cref="TiffReader"/>, and
/// the helpers that take the channels out of the packed pixels that <see cref="TiffImage"/>
/// produces (red in the low byte, then green, blue and alpha).
/// </summary>
internal sealed class ArrayHelpers : IDisposable
{
	private TiffReader reader;

	private ArrayHelpers(TiffReader reader)
	{
		this.reader = reader;
	}

	/// <summary>
	/// The reader of the file; null once disposed.
	/// </summary>
	internal TiffReader Reader => reader;

	/// <summary>
	/// Opens the TIFF data of the stream. The name and mode are the file name and open mode of the
	/// caller and are not needed to read a stream. Returns null, after the handler has been told
	/// why, when the data is not a TIFF file.
	/// </summary>
	internal static ArrayHelpers Z(string name, string mode, Stream stream, TiffErrorHandler handler)
	{
		TiffReader tiffReader = TiffReader.Open(stream, handler);
		return (tiffReader == null) ? null : new ArrayHelpers(tiffReader);
	}

	/// <summary>
	/// The values of a field of the first image, or null when the field is absent.
	/// </summary>
	internal ImageFrame[] jui(CodecId tag)
	{
		if (reader == null)
		{
			throw new ObjectDisposedException(nameof(ArrayHelpers));
		}
		return reader.GetField(tag);
	}

	/// <summary>
	/// Red channel of a packed pixel.
	/// </summary>
	internal static int jwa(int pixel) => pixel & 0xFF;

	/// <summary>
	/// Green channel of a packed pixel.
	/// </summary>
	internal static int jwg(int pixel) => (pixel >> 8) & 0xFF;

	/// <summary>
	/// Blue channel of a packed pixel.
	/// </summary>
	internal static int jwi(int pixel) => (pixel >> 16) & 0xFF;

	/// <summary>
	/// Alpha channel of a packed pixel.
	/// </summary>
	internal static int jwm(int pixel) => (pixel >> 24) & 0xFF;

	/// <summary>
	/// Releases the file data.
	/// </summary>
	public void Dispose()
	{
		reader = null;
	}
}
