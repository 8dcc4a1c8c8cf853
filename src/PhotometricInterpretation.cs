/// <summary>
/// Colour interpretation codes: 0–6 in order, then 8–10, then 32844–32845.
/// </summary>
internal enum PhotometricInterpretation
{
    MINISWHITE,
    MINISBLACK,
    RGB,
    PALETTE,
    MASK,
    SEPARATED,
    YCBCR,
    CIELAB = 8,
    ICCLAB,
    ITULAB,
    LOGL = 32844,
    LOGLUV
}
