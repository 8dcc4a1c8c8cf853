/// <summary>
/// Byte-sized set of nine border placements, numbered 0 through 8.
/// </summary>
internal enum BorderPosition : byte
{
    Void,
    Box,
    Above,
    Below,
    HSides,
    VSides,
    LHS,
    RHS,
    Border
}
