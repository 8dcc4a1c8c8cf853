/*
 * Wraps a PDF image object so its dictionary entries can be read, and builds new image streams
 * from BMP, GIF, PNG, JPEG or TIFF data. Load chooses a path by the format SkiaSharp reports. BMP,
 * GIF and PNG pixels are unpacked into a Flate-filtered 8-bit DeviceGray or DeviceRGB stream, with
 * an optional alpha soft mask. JPEG bytes are stored unchanged under DCTDecode. Any other input,
 * including formats the switch does not list, is retried as TIFF. Each loader wraps the finished
 * stream with FromStream and sets Size from the pixel counts and a per-axis resolution, which is
 * 96 when none is found.
 */
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents an image in PDF document.
    /// </summary>
    public sealed class PdfImage : PdfExternalObject
    {
        /// <summary>
        /// Explicit size in points; it stays null until a valid value is assigned, and until then
        /// Size reports the pixel dimensions instead.
        /// </summary>
        private PdfSize? _size;

        /// <summary>
        /// Size of image in points.
        /// </summary>
        public PdfSize Size
        {
            // Without an explicit size, pixel counts double as point sizes, so a 200 x 100 pixel
            // image reports 200 x 100; an array-backed instance reports 0 x 0 because Width and
            // Height return 0.
            get { return _size ?? new PdfSize(Width, Height); }
            set
            {
                // Zero or negative sizes are ignored without an error, so the previous value (or
                // the pixel fallback) stays in effect.
                if (value.Width <= 0 || value.Height <= 0)
                    return;
                _size = value;
            }
        }
        /// <summary>
        /// Width of image in pixels.
        /// </summary>
        public int Width
        {
            // Array-backed instances have no dictionary and report 0; otherwise the Width entry is
            // looked up with GetEntryResolved, restricted to number objects, and read as an
            // integer.
            get { return this.GetArray() != null ? 0 : ((PdfInteger)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Width, new PdfBasicObjectType[] { PdfBasicObjectType.Number })).Value; }
        }
        /// <summary>
        /// Height of image in pixels.
        /// </summary>
        public int Height
        {
            // Same rule as Width, applied to the Height entry.
            get { return this.GetArray() != null ? 0 : ((PdfInteger)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Height, new PdfBasicObjectType[] { PdfBasicObjectType.Number })).Value; }
        }
        /// <summary>
        /// <para>Color space of image components.</para>
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get
            {
                // An array-backed image has no dictionary to read a color space from.
                if (this.GetArray() != null)
                    return null;

                // Both PDF forms are accepted: a name such as DeviceRGB, or an array describing a
                // parameterised space; any other result, including a missing entry, gives null.
                PdfBasicObject colorSpace = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.ColorSpace, true, new PdfBasicObjectType[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
                if (colorSpace is PdfName)
                    return PdfColorSpace.FromName((PdfName)colorSpace);
                else if (colorSpace is PdfArray)
                    return PdfColorSpace.FromArray((PdfArray)colorSpace);
                else
                    return null;
            }
        }

        /// <summary>
        /// <para>Number of bits in components.</para>
        /// </summary>
        public int? BitsPerComponent
        {
            get
            {
                if (this.GetArray() != null)
                    return null;

                // The as-cast turns a missing or non-integer entry into null instead of throwing.
                PdfInteger bitsPerComponent = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.BitsPerComponent, true,
                    new PdfBasicObjectType[] { PdfBasicObjectType.Number }) as PdfInteger;

                return bitsPerComponent != null ? bitsPerComponent.Value : (int?)null;
            }
        }
        /// <summary>
        /// Indicates whether the image is a mask.
        /// </summary>
        public bool ImageMask
        {
            // An absent ImageMask entry counts as false, and array-backed instances are never
            // masks.
            get { return this.GetArray() != null ? false : DictionaryChain.GetEntryOrDefault<PdfBoolean>(this.GetDictionary(), PdfName.ImageMask, PdfBoolean.False).Value; }
        }
        /// <summary>
        /// Explicit mask of image. Can be <see langword="null" />.
        /// </summary>
        public PdfImage ExplicitMask
        {
            get
            {
                if (this.GetArray() != null)
                    return null;

                // The Mask entry may be a stream (an image used as a stencil) or an array, which
                // in PDF holds color-key ranges; an array is wrapped with FromArray, and that
                // wrapper answers the dictionary-based properties with their empty defaults.
                PdfBasicObject mask = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Mask, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream, PdfBasicObjectType.Array });
                PdfStream maskStream = mask as PdfStream;
                if (maskStream != null)
                    return FromStream(maskStream);
                else
                {
                    PdfArray maskArray = mask as PdfArray;
                    if (maskArray != null)
                        return FromArray(maskArray);
                    else
                        return null;
                }
            }
        }
        /// <summary>
        /// Soft mask of image. Can be <see langword="null" />.
        /// </summary>
        public PdfImage SoftMask
        {
            get
            {
                if (this.GetArray() != null)
                    return null;

                // Only a stream is accepted here; LoadBitmap and LoadTiff write this entry when
                // the source carries alpha.
                PdfStream softMask = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.SMask, true, new PdfBasicObjectType[] { PdfBasicObjectType.Stream }) as PdfStream;
                if (softMask != null)
                    return FromStream(softMask);
                else
                    return null;
            }
        }
        /// <summary>
        /// Converts the Decode array item by item, so [1 0] becomes {1.0, 0.0}; the result is null
        /// when the entry is absent or the instance is array-backed, and every item must be a
        /// PdfNumber.
        /// </summary>
        internal double[] DecodeValues()
        {
            if (this.GetArray() != null)
                return null;

            PdfArray decode = (PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Decode, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array });
            if (decode != null)
                return decode.Select(item => ((PdfNumber)item).Value).ToArray();
            else
                return null;
        }
        /// <summary>
        /// Reads the Matte entry into doubles in the same way as DecodeValues.
        /// </summary>
        internal double[] MatteValues()
        {
            if (this.GetArray() != null)
                return null;

            PdfArray matte = (PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Matte, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array });
            if (matte != null)
                return matte.Select(item => ((PdfNumber)item).Value).ToArray();
            else
                return null;
        }
        /// <summary>
        /// Decodes every pixel through the SkiaSharp codec and rewrites it as 8-bit samples,
        /// splitting color and alpha into separate streams in a single pass.
        /// </summary>
        private static PdfImage LoadBitmap(Stream stream, SKCodec codec, ImageLoadOptions options)
        {
            SKImageInfo info = codec.Info;
            int width = info.Width;
            int height = info.Height;
            int rowStride = info.RowBytes;
            int bytesPerPixel = info.BytesPerPixel;

            // The whole image is decoded into one buffer in the codec's own color type; a decode
            // failure throws InvalidOperationException before any PDF object is built.
            if (codec.GetPixels(out byte[] pixelData) != SKCodecResult.Success)
                throw new InvalidOperationException(StringLookup.Z(-1718232877));

            PdfStream pdfImage;
            // Only these four layouts map directly to 8-bit gray or RGB. Any other color type
            // throws NotSupportedException, which propagates out of Load without a TIFF retry.
            if (info.ColorType == SKColorType.Gray8 ||
                info.ColorType == SKColorType.Bgra8888 ||
                info.ColorType == SKColorType.Rgba8888 ||
                info.ColorType == SKColorType.Rgb888x)
            {
                pdfImage = PdfStream.Create();
                pdfImage.Dictionary[PdfName.Subtype] = PdfName.Image;
                pdfImage.Dictionary[PdfName.Width] = PdfInteger.Create(width);
                pdfImage.Dictionary[PdfName.Height] = PdfInteger.Create(height);
                pdfImage.Dictionary[PdfName.ColorSpace] =
                    info.ColorType == SKColorType.Gray8 ?
                    PdfName.DeviceGray : PdfName.DeviceRGB;
                pdfImage.Dictionary[PdfName.BitsPerComponent] = PdfInteger.Create(8);
                // The pixel loop below writes raw samples with the Decoded state; FlateDecode is
                // the filter recorded for the stored data.
                pdfImage.Filters.AddFilter(PdfFilterType.FlateDecode);
            }
            else
                throw new NotSupportedException(StringLookup.Z(-1718232864));

            PdfStream pdfImageMask = null;
            using (Stream pdfImageStream = pdfImage.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
            {
                Stream pdfImageMaskStream = null;
                // Only unpremultiplied alpha creates a soft mask; for other alpha types the alpha
                // read per pixel is discarded.
                if (info.AlphaType == SKAlphaType.Unpremul)
                {
                    pdfImageMask = PdfStream.Create();
                    pdfImageMask.Dictionary[PdfName.Subtype] = PdfName.Image;
                    pdfImageMask.Dictionary[PdfName.Width] = PdfInteger.Create(width);
                    pdfImageMask.Dictionary[PdfName.Height] = PdfInteger.Create(height);
                    pdfImageMask.Dictionary[PdfName.ColorSpace] = PdfName.DeviceGray;
                    pdfImageMask.Dictionary[PdfName.BitsPerComponent] = PdfInteger.Create(8);
                    pdfImageMask.Filters.AddFilter(PdfFilterType.FlateDecode);
                    // The mask is attached as an indirect reference before it is filled, and its
                    // write stream stays open beside the image stream so that both are filled in
                    // the same loop.
                    pdfImage.Dictionary[PdfName.SMask] = pdfImageMask.ToIndirect(true);
                    pdfImageMaskStream = pdfImageMask.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded);
                }

                // C# allows using on a null reference and then skips disposal, so one block covers
                // both the masked and the unmasked case.
                using (pdfImageMaskStream)
                {
                    for (int y = 0; y < height; ++y)
                    {
                        for (int x = 0; x < width; ++x)
                        {
                            // Gray8 has no alpha byte, so the value stays 0 for it.
                            byte alpha = 0;
                            switch (info.ColorType)
                            {
                                case SKColorType.Gray8:
                                    // Each row starts at y * rowStride, which can be larger than
                                    // width * bytesPerPixel when rows are padded; within a row,
                                    // pixels step by bytesPerPixel.
                                    pdfImageStream.WriteByte(pixelData[y * rowStride + x * bytesPerPixel]);
                                    break;
                                case SKColorType.Rgba8888:
                                case SKColorType.Rgb888x:
                                    // Example: for a 10-pixel-wide Rgba8888 image with a 40-byte
                                    // stride, pixel (2, 1) starts at 1*40 + 2*4 = 48; bytes 48, 49
                                    // and 50 are written as R, G, B and byte 51 is taken as alpha.
                                    pdfImageStream.WriteByte(pixelData[y * rowStride + x * bytesPerPixel]);
                                    pdfImageStream.WriteByte(pixelData[y * rowStride + x * bytesPerPixel + 1]);
                                    pdfImageStream.WriteByte(pixelData[y * rowStride + x * bytesPerPixel + 2]);
                                    alpha = pixelData[y * rowStride + x * bytesPerPixel + 3];
                                    break;
                                // BGRA memory order is reversed to RGB; with the same numbers,
                                // bytes 50, 49 and 48 are written in that order, and byte 51 is
                                // again the alpha.
                                case SKColorType.Bgra8888:
                                    alpha = pixelData[y * rowStride + x * bytesPerPixel + 3];
                                    pdfImageStream.WriteByte(pixelData[y * rowStride + x * bytesPerPixel + 2]);
                                    pdfImageStream.WriteByte(pixelData[y * rowStride + x * bytesPerPixel + 1]);
                                    pdfImageStream.WriteByte(pixelData[y * rowStride + x * bytesPerPixel]);
                                    break;
                            }

                            // The mask receives one gray byte per pixel, in the same row-major
                            // order as the color samples.
                            if (pdfImageMaskStream is not null)
                                pdfImageMaskStream.WriteByte(alpha);
                        }
                    }
                }
            }

            // These defaults remain for GIF, whose header is not consulted.
            int resolutionX = 96;
            int resolutionY = 96;

            // Only PNG and BMP headers are read, and their out parameters overwrite both defaults.
            if (codec.EncodedFormat == SKEncodedImageFormat.Png)
                ImageHeaderReader.Z(stream, out resolutionX, out resolutionY);
            else if (codec.EncodedFormat == SKEncodedImageFormat.Bmp)
                ImageHeaderReader.u(stream, out resolutionX, out resolutionY);

            // Size is set after wrapping, with PathFlattener.u given each axis's pixel count
            // together with that axis's resolution.
            PdfImage image = FromStream(pdfImage);
            image.Size = new PdfSize(
                PathFlattener.u(width, resolutionX),
                PathFlattener.u(height, resolutionY));
            return image;
        }

        /// <summary>
        /// JPEG data is embedded without re-encoding: the original file bytes become the stream
        /// content, and only the width, height and color space come from the codec.
        /// </summary>
        private static PdfImage LoadJpeg(Stream stream, SKCodec codec, ImageLoadOptions options)
        {
            SKImageInfo info = codec.Info;
            int width = info.Width;
            int height = info.Height;

            PdfStream pdfImage = PdfStream.Create();
            pdfImage.Dictionary[PdfName.Subtype] = PdfName.Image;
            pdfImage.Dictionary[PdfName.Width] = PdfInteger.Create(width);
            pdfImage.Dictionary[PdfName.Height] = PdfInteger.Create(height);
            // Any color type other than Gray8 is declared as DeviceRGB with 8 bits per component.
            pdfImage.Dictionary[PdfName.ColorSpace] =
                info.ColorType == SKColorType.Gray8 ?
                PdfName.DeviceGray : PdfName.DeviceRGB;
            pdfImage.Dictionary[PdfName.BitsPerComponent] = PdfInteger.Create(8);
            pdfImage.Filters.AddFilter(PdfFilterType.DCTDecode);

            // The stream is opened in the Encoded state because the bytes are already
            // DCT-compressed and must be stored as they are.
            using (Stream pdfImageStream = pdfImage.Open(PdfStreamDataMode.Write, PdfStreamDataState.Encoded))
            {
                // The codec has already read from the stream, so it is rewound to copy the file
                // from its first byte; this needs a seekable stream.
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(pdfImageStream);
            }

            PdfImage image = FromStream(pdfImage);
            // If ImageHeaderReader.C returns false, both resolutions fall back to 96.
            if (!ImageHeaderReader.C(stream, out int resX, out int resY))
                resX = resY = 96;

            image.Size = new PdfSize(
                PathFlattener.u(width, resX),
                PathFlattener.u(height, resY));

            return image;
        }

        /// <summary>
        /// Every failure, including a thrown exception, returns null, so that Load can report a
        /// single NotSupportedException.
        /// </summary>
        private static PdfImage LoadTiff(Stream stream, ImageLoadOptions options)
        {
            TiffImage image;
            PdfStream pdfImage;
            ArrayHelpers wic;
            ImageFrame[] resolutions;

            try
            {
                // The two lookup strings, the source stream and a TiffErrorHandler are passed to
                // ArrayHelpers.Z; the using block below disposes the result.
                wic = ArrayHelpers.Z(StringLookup.Z(-1718296772), StringLookup.Z(-1718346906), stream, new TiffErrorHandler());
                using (wic)
                {
                    if (wic == null)
                        return null;

                    // The out value is discarded.
                    image = TiffImage.Z(wic, false, out _);
                    if (image == null)
                        return null;

                    image.Z(ImageOrigin.TOPLEFT);

                    // One int per pixel. image.jnt() is the row length used in the indexing below
                    // and is written as the PDF Width; image.u() is the row count and is written
                    // as the Height.
                    int[] pixels = new int[image.u() * image.jnt()];
                    if (!image.Z(pixels, 0, image.jnt(), image.u()))
                        return null;

                    pdfImage = PdfStream.Create();
                    pdfImage.Dictionary[PdfName.Subtype] = PdfName.Image;
                    pdfImage.Dictionary[PdfName.Width] = PdfInteger.Create(image.jnt());
                    pdfImage.Dictionary[PdfName.Height] = PdfInteger.Create(image.u());
                    pdfImage.Dictionary[PdfName.ColorSpace] = PdfName.DeviceRGB;
                    pdfImage.Dictionary[PdfName.BitsPerComponent] = PdfInteger.Create(8);
                    pdfImage.Filters.AddFilter(PdfFilterType.FlateDecode);

                    PdfStream pdfImageMask = null;
                    using (Stream pdfImageStream = pdfImage.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
                    {
                        Stream pdfImageMaskStream = null;
                        // Both associated and unassociated alpha modes produce a soft mask; any
                        // other mode writes color only.
                        if (image.jns() == AlphaMode.ASSOCALPHA || image.jns() == AlphaMode.UNASSALPHA)
                        {
                            pdfImageMask = PdfStream.Create();
                            pdfImageMask.Dictionary[PdfName.Subtype] = PdfName.Image;
                            pdfImageMask.Dictionary[PdfName.Width] = PdfInteger.Create(image.jnt());
                            pdfImageMask.Dictionary[PdfName.Height] = PdfInteger.Create(image.u());
                            pdfImageMask.Dictionary[PdfName.ColorSpace] = PdfName.DeviceGray;
                            pdfImageMask.Dictionary[PdfName.BitsPerComponent] = PdfInteger.Create(8);
                            pdfImageMask.Filters.AddFilter(PdfFilterType.FlateDecode);
                            pdfImage.Dictionary[PdfName.SMask] = pdfImageMask.ToIndirect(true);
                            pdfImageMaskStream = pdfImageMask.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded);
                        }

                        using (pdfImageMaskStream)
                        {
                            for (int y = 0; y < image.u(); ++y)
                            {
                                for (int x = 0; x < image.jnt(); ++x)
                                {
                                    // Each packed int is split by the ArrayHelpers accessors: jwa,
                                    // jwg and jwi give the three color bytes in that order, and
                                    // jwm gives the byte written to the mask.
                                    int pixel = pixels[y * image.jnt() + x];

                                    pdfImageStream.WriteByte((byte)ArrayHelpers.jwa(pixel));
                                    pdfImageStream.WriteByte((byte)ArrayHelpers.jwg(pixel));
                                    pdfImageStream.WriteByte((byte)ArrayHelpers.jwi(pixel));

                                    if (pdfImageMaskStream is not null)
                                        pdfImageMaskStream.WriteByte((byte)ArrayHelpers.jwm(pixel));
                                }
                            }
                        }
                    }

                    // A missing resolution tag gives 96 for that axis; otherwise the first
                    // returned entry is used.
                    resolutions = wic.jui(CodecId.XRESOLUTION);
                    int resolutionX = resolutions == null ? 96 : resolutions[0].jld();
                    resolutions = wic.jui(CodecId.YRESOLUTION);
                    int resolutionY = resolutions == null ? 96 : resolutions[0].jld();

                    PdfImage result = FromStream(pdfImage);
                    result.Size = new PdfSize(
                        PathFlattener.u(image.jnt(), resolutionX),
                        PathFlattener.u(image.u(), resolutionY));
                    return result;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Loads image from specified <paramref name="path" />.
        /// </summary>
        public static PdfImage Load(string path)
        {
            return Load(path, ImageLoadOptions.Default);
        }
        /// <summary>
        /// Loads image from specified <paramref name="path" />.
        /// </summary>
        public static PdfImage Load(string path, ImageLoadOptions options)
        {
            // The file is opened read-only with FileShare.Read and is closed when this Load call
            // returns.
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                return Load(fileStream, options);
        }
        /// <summary>
        /// Loads image stored in specified stream. The current position of the <paramref name="stream" /> is advanced by
        /// number of bytes read. If the image format is not supported then <see cref="NotSupportedException" />
        /// is thrown.
        /// </summary>
        public static PdfImage Load(Stream stream)
        {
            return Load(stream, ImageLoadOptions.Default);
        }
        /// <summary>
        /// Loads image stored in specified stream. The current position of the <paramref name="stream" /> is advanced by
        /// number of bytes read. If the image format is not supported then <see cref="NotSupportedException" />
        /// is thrown.
        /// </summary>
        public static PdfImage Load(Stream stream, ImageLoadOptions options)
        {
            // SkiaSharp's managed stream wrapper is told not to dispose the caller's stream, so
            // the stream can still be rewound for JPEG copying and TIFF parsing.
            using (SKStream sKStream = new SKManagedStream(stream, false))
            using (SKCodec sKCodec = SKCodec.Create(sKStream))
            {
                // SKCodec.Create returns null for data it cannot recognise; that case and every
                // format missing from the switch fall through to the TIFF attempt.
                if (sKCodec is not null)
                {
                    switch (sKCodec.EncodedFormat)
                    {
                        case SKEncodedImageFormat.Bmp:
                        case SKEncodedImageFormat.Gif:
                        case SKEncodedImageFormat.Png:
                            return LoadBitmap(stream, sKCodec, options);
                        case SKEncodedImageFormat.Jpeg:
                            return LoadJpeg(stream, sKCodec, options);
                    }
                }
            }


            // The stream is rewound after SkiaSharp's reads so that TIFF parsing starts at the
            // first byte.
            stream.Seek(0, SeekOrigin.Begin);
            PdfImage image = LoadTiff(stream, options);
            if (image != null)
                return image;

            // Reached only when LoadTiff returned null.
            throw new NotSupportedException(StringLookup.Z(-1718232941));
        }
        /// <summary>
        /// Obtains the wrapper through GetOrCreate on the stream's dictionary, with the lambda as
        /// the factory; all loaders return images created this way.
        /// </summary>
        internal static PdfImage FromStream(PdfStream stream)
        {
            return ((PdfBasicCollection)stream.Dictionary).GetOrCreate(() => new PdfImage(stream));
        }
        internal static PdfImage FromArray(PdfArray array)
        {
            return ((PdfBasicCollection)array).GetOrCreate(() => new PdfImage(array));
        }
        /// <summary>
        /// The constructors are private, so instances come only through FromStream and FromArray;
        /// the stream constructor passes the stream's dictionary, not the stream, to the base.
        /// </summary>
        private PdfImage(PdfStream stream) : base(stream.Dictionary)
        {
        }
        private PdfImage(PdfArray array) : base(array)
        {
        }
    }
}
