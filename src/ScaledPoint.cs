/// <summary>A point in whole clipper units (page units times 10000).</summary>
internal sealed class ScaledPoint
{
	public ScaledPoint(long x, long y)
	{
		X = x;
		Y = y;
	}

	public long X { get; set; }

	public long Y { get; set; }

	public override bool Equals(object obj)
	{
		ScaledPoint other = obj as ScaledPoint;
		return other != null && other.X == X && other.Y == Y;
	}

	public override int GetHashCode()
	{
		return X.GetHashCode() * 31 ^ Y.GetHashCode();
	}
}
