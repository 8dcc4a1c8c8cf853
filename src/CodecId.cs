/// <summary>
/// TIFF tags that image loading reads, numbered as in the TIFF specification.
/// </summary>
internal enum CodecId
{
    XRESOLUTION = 282,
    YRESOLUTION = 283
}
