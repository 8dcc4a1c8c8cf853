/// <summary>
/// TIFF compression schemes, valued as the TIFF Compression tag numbers them.
/// </summary>
internal enum FilterParams
{
    NONE = 1,
    CCITTRLE = 2,
    CCITTFAX3 = 3,
    CCITTFAX4 = 4,
    LZW = 5,
    DEFLATE = 32946
}
