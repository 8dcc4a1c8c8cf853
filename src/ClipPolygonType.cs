/// <summary>
/// The role of a polygon added to a <see cref="PathClipper"/>.
/// </summary>
internal enum ClipPolygonType
{
    Subject,
    Clip
}
