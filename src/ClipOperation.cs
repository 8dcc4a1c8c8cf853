/// <summary>
/// The boolean operation that <see cref="PathClipper"/> applies to subject and clip polygons.
/// </summary>
internal enum ClipOperation
{
    Intersection
}
