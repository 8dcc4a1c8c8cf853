/*
 * Holds an image's bytes with its format, pixel size, resolution, rotation and an optional source
 * path. FromStream and FromFile copy the bytes and probe them. SkiaSharp's codec gives the format
 * and pixel size, and header readers add resolution for PNG, BMP and JPEG. Bytes the codec cannot
 * open are tried as TIFF. Create takes format, size and resolution as given without probing.
 * PointSize turns pixels into points using the resolution.
 */
using System.IO;
using SkiaSharp;
using SautinSoft.Document.Drawing;

internal sealed class PictureData
{
    private PictureFormat format;
    private string filePath;
    /// <summary>
    /// The array is never replaced, and streams from OpenStream can read it but not write to it.
    /// </summary>
    private readonly byte[] data;
    private ImageRotation rotation;
    private Dimensions? pixelSize;
    private Dimensions? dpi;

    private PictureData(byte[] data, PictureFormat format, Dimensions? pixelSize = null, Dimensions? dpi = null)
    {
        this.data = data;
        this.format = format;
        this.SetPixelSize(pixelSize);
        this.Dpi(dpi);
        // Rotation is reset on every construction, so Clone sets it again afterwards.
        this.rotation = ImageRotation.Z;
    }

    public PictureFormat Format()
    {
        return this.format;
    }

    public string FilePath()
    {
        return this.filePath;
    }

    public MemoryStream OpenStream()
    {
        return new MemoryStream(this.data, false);
    }

    public ImageRotation Rotation()
    {
        return this.rotation;
    }

    public void Rotation(ImageRotation value)
    {
        this.rotation = value;
    }

    internal Dimensions? PixelSize()
    {
        return this.pixelSize;
    }

    private void SetPixelSize(Dimensions? value)
    {
        this.pixelSize = value;
    }

    internal Dimensions? Dpi()
    {
        return this.dpi;
    }

    internal void Dpi(Dimensions? value)
    {
        this.dpi = value;
    }

    internal Dimensions PointSize()
    {
        // With no pixel size the result is zero.
        if (!this.PixelSize().HasValue)
        {
            return new Dimensions(0.0, 0.0);
        }
        // Without a resolution, 0.75 points per pixel is used, which is the ratio 72/96. So 800
        // pixels give 600 points, while at 300 dpi they give 800 × 72 / 300 = 192.
        if (!this.Dpi().HasValue)
        {
            return new Dimensions(this.PixelSize().Value.u() * 0.75, this.PixelSize().Value.Z() * 0.75);
        }
        return new Dimensions(this.PixelSize().Value.u() * (72.0 / this.Dpi().Value.u()), this.PixelSize().Value.Z() * (72.0 / this.Dpi().Value.Z()));
    }

    private void DetectFormat()
    {
        // Clearing first means a failed probe keeps no size or resolution from earlier.
        this.SetPixelSize(default(Dimensions?));
        this.Dpi(default(Dimensions?));
        using (MemoryStream stream = this.OpenStream())
        {
            // The false argument leaves the MemoryStream open for the header readers and the TIFF
            // attempt.
            using (SKManagedStream skStream = new SKManagedStream(stream, false))
            {
                using (SKCodec codec = SKCodec.Create(skStream))
                {
                    if (null != codec)
                    {
                        this.SetPixelSize(new Dimensions((double)codec.Info.Width, (double)codec.Info.Height));
                        // PNG, BMP and JPEG take resolution from their headers when
                        // ImageHeaderReader finds it. GIF keeps none. Any other codec format
                        // becomes Unknown, keeps its pixel size and gets no TIFF attempt.
                        switch (codec.EncodedFormat)
                        {
                            case SKEncodedImageFormat.Png:
                                this.format = PictureFormat.Png;
                                {
                                    if (ImageHeaderReader.Z(stream, out int dpiX, out int dpiY))
                                    {
                                        this.Dpi(new Dimensions((double)dpiX, (double)dpiY));
                                    }
                                    return;
                                }
                            case SKEncodedImageFormat.Bmp:
                                this.format = PictureFormat.Bmp;
                                {
                                    if (ImageHeaderReader.u(stream, out int dpiX, out int dpiY))
                                    {
                                        this.Dpi(new Dimensions((double)dpiX, (double)dpiY));
                                    }
                                    return;
                                }
                            case SKEncodedImageFormat.Gif:
                                this.format = PictureFormat.Gif;
                                return;
                            case SKEncodedImageFormat.Jpeg:
                                this.format = PictureFormat.Jpeg;
                                {
                                    if (ImageHeaderReader.C(stream, out int dpiX, out int dpiY))
                                    {
                                        this.Dpi(new Dimensions((double)dpiX, (double)dpiY));
                                    }
                                    return;
                                }
                            default:
                                this.format = PictureFormat.Unknown;
                                break;
                        }
                        return;
                    }
                }
            }
            // Reached only when SKCodec could not open the bytes; rewinding lets the TIFF reader
            // start at the first byte.
            stream.Seek(0L, SeekOrigin.Begin);
            using (ArrayHelpers reader = ArrayHelpers.Z(StringLookup.Z(-1718296772), StringLookup.Z(-1718346906), stream, new TiffErrorHandler()))
            {
                if (reader == null)
                {
                    return;
                }
                TiffImage tiff = TiffImage.Z(reader, false, out string message);
                if (tiff == null)
                {
                    return;
                }
                // An opened TIFF sets format and pixel size. Resolution is set only when both
                // resolution tags are present, using the first entry of each.
                this.format = PictureFormat.Tiff;
                this.SetPixelSize(new Dimensions((double)tiff.jnt(), (double)tiff.u()));
                ImageFrame[] xResolution = reader.jui(CodecId.XRESOLUTION);
                ImageFrame[] yResolution = reader.jui(CodecId.YRESOLUTION);
                if (xResolution != null && yResolution != null)
                {
                    this.Dpi(new Dimensions((double)xResolution[0].jld(), (double)yResolution[0].jld()));
                }
            }
        }
    }

    internal PictureData Clone()
    {
        // Copying the array keeps the clone's bytes separate from this picture's.
        byte[] array = new byte[this.data.Length];
        this.data.CopyTo(array, 0);
        return new PictureData(array, this.Format(), this.PixelSize(), this.Dpi())
        {
            filePath = this.filePath,
            rotation = this.rotation
        };
    }

    internal static PictureData FromStream(Stream stream)
    {
        // Null or empty input gives an empty Unknown picture without probing.
        if (stream == null || stream.Length == 0L)
        {
            return new PictureData(System.Array.Empty<byte>(), PictureFormat.Unknown);
        }
        byte[] array;
        if (stream is MemoryStream memoryStream)
        {
            // ToArray copies the whole MemoryStream whatever its position; other streams are read
            // for Length bytes from where they stand.
            array = memoryStream.ToArray();
        }
        else
        {
            array = new byte[stream.Length];
            stream.Read(array, 0, (int)stream.Length);
        }
        PictureData picture = new PictureData(array, PictureFormat.Unknown);
        picture.DetectFormat();
        return picture;
    }

    internal static PictureData FromFile(string path, bool keepPath)
    {
        using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            PictureData picture = PictureData.FromStream(fileStream);
            // The path is recorded only when asked for. The file is closed once its bytes are
            // copied.
            if (keepPath)
            {
                picture.filePath = path;
            }
            return picture;
        }
    }

    internal static PictureData Create(byte[] data, PictureFormat format, Dimensions? pixelSize, Dimensions? dpi)
    {
        // Format, pixel size and resolution are taken as given, without probing the bytes.
        return new PictureData(data, format, pixelSize, dpi);
    }
}
