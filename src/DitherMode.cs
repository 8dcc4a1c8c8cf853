/// <summary>
/// Three dithering choices numbered from 1: bilevel, halftone, error diffusion.
/// </summary>
internal enum DitherMode
{
    BILEVEL = 1,
    HALFTONE,
    ERRORDIFFUSE
}
