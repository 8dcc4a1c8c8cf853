using System.Collections.Generic;

/// <summary>
/// One outer contour that <see cref="PathClipper"/> produced, with the holes inside it as children.
/// </summary>
internal sealed class ClipPolygon
{
    public List<ScaledPoint> Contour { get; } = new List<ScaledPoint>();

    public List<ClipPolygon> Children { get; } = new List<ClipPolygon>();
}
