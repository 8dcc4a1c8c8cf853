/// <summary>
/// Where the first raster row and column of a decoded TIFF image lie.
/// </summary>
internal enum ImageOrigin
{
    TOPLEFT = 1
}
