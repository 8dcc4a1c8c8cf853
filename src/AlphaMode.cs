/// <summary>
/// The meaning of a TIFF extra sample: none, alpha premultiplied into the colors, or plain alpha.
/// </summary>
internal enum AlphaMode
{
    UNSPECIFIED = 0,
    ASSOCALPHA = 1,
    UNASSALPHA = 2
}
