/// <summary>
/// The FunctionType of a PDF function.
/// </summary>
internal enum FunctionKind
{
    Sampled = 0,
    Exponential = 2,
    Stitching = 3,
    PostScript = 4
}
