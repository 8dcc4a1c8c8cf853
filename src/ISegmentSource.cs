/// <summary>
/// Grid that fetches or searches RenderOptions2 segments by index and options.
/// </summary>
internal interface ISegmentSource : IGrid, IIndexed
{
    RenderOptions2 GetSegment(int index, RenderOptions2 options);

    RenderOptions2 FindSegment(int index, RenderOptions2 options);
}
