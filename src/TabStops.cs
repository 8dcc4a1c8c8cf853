using System.Collections.Generic;
using System.Linq;

/// <summary>A paragraph's tab stops, kept in position order.</summary>
internal sealed class TabStops
{
	private readonly List<ic> stops = new List<ic>();

	/// <summary>The stops from left to right.</summary>
	public IEnumerable<ic> u() { return stops.ToList(); }

	public void Z(ic stop)
	{
		int index = stops.FindIndex(s => s.ivt() > stop.ivt());
		stops.Insert(index < 0 ? stops.Count : index, stop);
	}

	public int Count => stops.Count;
}
