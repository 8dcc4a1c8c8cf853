/*
 * Keeps at most one border per side of a table cell: u replaces any border already stored for that
 * side, and Get returns null for a side that was never set.
 */
using System.Collections.Generic;

/// <summary>The borders of a table cell, by side.</summary>
internal sealed class rZ
{
	private readonly Dictionary<QZ, Border> borders = new Dictionary<QZ, Border>();

	public void u(QZ side, J8 style, ColorValue color, double width)
	{
		borders[side] = new Border(style, color, width);
	}

	public Border Get(QZ side)
	{
		Border border;
		return borders.TryGetValue(side, out border) ? border : null;
	}

	internal sealed class Border
	{
		public Border(J8 style, ColorValue color, double width)
		{
			Style = style;
			Color = color;
			Width = width;
		}

		public J8 Style { get; }
		public ColorValue Color { get; }
		public double Width { get; }
	}
}
