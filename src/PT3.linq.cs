/// <summary>
/// Builds a quadtree of wavelet bands in which each node holds per-entry x0, y0, x1, y1 coordinate
/// arrays. When its level is split, it halves every entry into low-pass and high-pass coordinates
/// for each axis and builds four child bands from those arrays. The children recurse in the same
/// way until a level is not split.
/// </summary>
internal sealed class WaveletBand : QuadTreeNode
{
	public int[] LowPassRows;

	public int[] HighPassRows;

	public int[] LowPassCols;

	public int[] HighPassCols;

	/// <summary>
	/// The arrays are stored by reference, not copied. Sibling children share them, for example
	/// both top children use lowX0, so only the first count entries of each array are read.
	/// </summary>
	public WaveletBand(WaveletLevel level, int[] x0, int[] y0, int[] x1, int[] y1, int count): base(level.X, level.Y, level.Width, level.Height)
	{
		this.LowPassRows = x0;
		this.HighPassRows = y0;
		this.LowPassCols = x1;
		this.HighPassCols = y1;
		if (level.IsSplit)
		{
			this.IsSubdivided = true;
			int index, xValue, yValue;
			FilterOffsets verticalOffsets;
			int[] lowX0, lowY0, lowX1, lowY1, highX0, highY0, highX1, highY1;
			// The origin's parity decides which half rounds up. With an even origin the low start
			// adds 1 before halving, and with an odd origin the high start does.
			int xParity = level.OriginX % 2;
			int yParity = level.OriginY % 2;
			FilterOffsets horizontalOffsets = level.GetHorizontalOffsets();
			verticalOffsets = level.GetVerticalOffsets();
			int lowStartX = horizontalOffsets.GetLowStartOffset();
			int highStartX = horizontalOffsets.GetHighStartOffset();
			int lowEndX = horizontalOffsets.GetLowEndOffset();
			int highEndX = horizontalOffsets.GetHighEndOffset();
			int lowStartY = verticalOffsets.GetLowStartOffset();
			int highStartY = verticalOffsets.GetHighStartOffset();
			int lowEndY = verticalOffsets.GetLowEndOffset();
			int highEndY = verticalOffsets.GetHighEndOffset();
			lowX0 = new int[count];
			lowY0 = new int[count];
			lowX1 = new int[count];
			lowY1 = new int[count];
			highX0 = new int[count];
			highY0 = new int[count];
			highX1 = new int[count];
			highY1 = new int[count];
			for (index = count - 1; index >= 0; index--)
			{
				xValue = x0[index];
				if (xParity == 0)
				{
					// With an even origin, x0 = 7, lowStartX = 0 and highStartX = 1, the low start
					// is (7 + 1 - 0) / 2 = 4 and the high start is (7 - 1) / 2 = 3. Integer
					// division truncates toward zero.
					lowX0[index] = (xValue + 1 - lowStartX) / 2;
					highX0[index] = (xValue - highStartX) / 2;
				}
				else
				{
					lowX0[index] = (xValue - lowStartX) / 2;
					highX0[index] = (xValue + 1 - highStartX) / 2;
				}
				yValue = y0[index];
				if (yParity == 0)
				{
					lowY0[index] = (yValue + 1 - lowStartY) / 2;
					highY0[index] = (yValue - highStartY) / 2;
				}
				else
				{
					lowY0[index] = (yValue - lowStartY) / 2;
					highY0[index] = (yValue + 1 - highStartY) / 2;
				}
				xValue = x1[index];
				if (xParity == 0)
				{
					// End coordinates mirror the starts: with an even origin the high end
					// subtracts 1 before halving, and with an odd origin the low end does.
					lowX1[index] = (xValue + lowEndX) / 2;
					highX1[index] = (xValue - 1 + highEndX) / 2;
				}
				else
				{
					lowX1[index] = (xValue - 1 + lowEndX) / 2;
					highX1[index] = (xValue + highEndX) / 2;
				}
				yValue = y1[index];
				if (yParity == 0)
				{
					lowY1[index] = (yValue + lowEndY) / 2;
					highY1[index] = (yValue - 1 + highEndY) / 2;
				}
				else
				{
					lowY1[index] = (yValue - 1 + lowEndY) / 2;
					highY1[index] = (yValue + highEndY) / 2;
				}
			}
			// Each child pairs an x set with a y set, for example the low-high band takes low x
			// with high y.
			base.BottomRightChild = new WaveletBand(level.GetHighHighBand(), highX0, highY0, highX1, highY1, count);
			base.TopRightChild = new WaveletBand(level.GetLowHighBand(), lowX0, highY0, lowX1, highY1, count);
			base.BottomLeftChild = new WaveletBand(level.GetHighLowBand(), highX0, lowY0, highX1, lowY1, count);
			base.TopLeftChild = new WaveletBand(level.GetLowLowBand(), lowX0, lowY0, lowX1, lowY1, count);
		}
	}
}
