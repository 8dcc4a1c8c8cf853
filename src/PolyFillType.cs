/// <summary>
/// The rule that decides which regions of a set of polygons are filled.
/// </summary>
internal enum PolyFillType
{
    EvenOdd,
    NonZero,
    Positive
}
