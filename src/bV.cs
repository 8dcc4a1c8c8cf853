using System.Collections.Generic;

/// <summary>A table found on the page: its rows, bounded like any layer item.</summary>
internal sealed class bV : LayerItem
{
	private readonly List<mV> rows = new List<mV>();

	public new List<mV> Z() { return rows; }
}
