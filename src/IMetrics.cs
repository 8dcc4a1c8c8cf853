/// <summary>
/// Integer queries and setters over a sized block of values: height, width, depth, pitch and
/// offset, values by index, row or column, strides, tiles, regions, bounds, samples and planes, a
/// sample count, and IntPair clone and copy.
/// </summary>
internal interface IMetrics
{
    int GetHeight();

    int GetWidth();

    int GetDepth();

    int GetPitch();

    int GetOffset();

    int GetValueAt(int index);

    int GetRowValue(int row);

    int GetColumnValue(int column);

    int GetStride(int index);

    int GetTileIndex(int index);

    int GetTileOffset(int index);

    int SetPixel(int x, int y, int value);

    int SetRange(int start, int end, int value);

    int SetSize(int width, int height);

    IntPair Clone(IntPair pair);

    int GetRegion(int x, int y);

    int GetBounds(int x, int y);

    int GetSample(int index);

    int GetPlane(int index);

    IntPair CopyFrom(IntPair pair);

    int GetSampleCount();
}
