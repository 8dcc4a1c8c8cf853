using System.Collections.Generic;

/// <summary>
/// The text columns of a section: each with a width (u) and the space after it (Z), and whether
/// they are all equal (Z(bool)).
/// </summary>
internal sealed class dj
{
	private readonly List<Column> columns = new List<Column>();
	private bool equalWidth = true;

	public dj(int count)
	{
		for (int i = 0; i < count; i++)
		{
			columns.Add(new Column());
		}
	}

	public int Count => columns.Count;
	public Column this[int index] => columns[index];
	public bool EqualWidth() { return equalWidth; }
	public void Z(bool value) { equalWidth = value; }

	public dj Copy()
	{
		dj copy = new dj(0);
		copy.equalWidth = equalWidth;
		foreach (Column column in columns)
		{
			Column c = new Column();
			c.u(column.u());
			c.Z(column.Z());
			copy.columns.Add(c);
		}
		return copy;
	}

	internal sealed class Column
	{
		private double width;
		private double space = 36.0;

		public double u() { return width; }
		public void u(double value) { width = value; }
		public double Z() { return space; }
		public void Z(double value) { space = value; }
	}
}
