using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;

/// <summary>
/// A list of layer items that is itself an item, bounded by what it holds once b() has run.
/// </summary>
internal class ObjectLayer : LayerItem
{
	private readonly List<LayerItem> items = new List<LayerItem>();

	public List<LayerItem> ipy() { return items; }
	public List<LayerItem> GetItems() { return items; }
	public int iqb() { return items.Count; }
	public LayerItem this[int index] { get { return items[index]; } }

	public void Add(LayerItem item) { items.Add(item); }
	public void Z(LayerItem item) { items.Add(item); }

	/// <summary>Moves nothing: adds every item of the other layer to this one.</summary>
	public void u(ObjectLayer other) { items.AddRange(other.ipy()); }

	/// <summary>Removes the listed items from this layer.</summary>
	public void u(List<LayerItem> remove)
	{
		HashSet<LayerItem> set = new HashSet<LayerItem>(remove);
		items.RemoveAll(set.Contains);
	}

	/// <summary>Empties the layer.</summary>
	public void iqf() { items.Clear(); }

	/// <summary>
	/// Sets the bounds to the union of the items' bounds and the id to the smallest item id, so the
	/// layer sorts by its first drawn item. An empty layer keeps its bounds.
	/// </summary>
	public void b()
	{
		if (items.Count == 0)
		{
			return;
		}
		((LayerItem)this).Z(items.Min(i => i.Z()));
		((LayerItem)this).C(items.Max(i => i.C()));
		((LayerItem)this).u(items.Max(i => i.u()));
		((LayerItem)this).y(items.Min(i => i.y()));
		((LayerItem)this).Z(items.Min(i => i.hzo()));
	}

	public override void UpdateBounds()
	{
		b();
	}

	public override void MoveVertically(double offset)
	{
		base.MoveVertically(offset);
		foreach (LayerItem item in items)
		{
			item.MoveVertically(offset);
		}
	}

	/// <summary>
	/// Fills found with the items that meet area, clearing it first, and returns how many there
	/// are. With horizontal (vertical) set an overlap on that axis is enough; otherwise the item's
	/// centre must lie inside the area on that axis.
	/// </summary>
	public int Z(List<LayerItem> found, PdfQuad area, bool horizontal, bool vertical)
	{
		found.Clear();
		foreach (LayerItem item in items)
		{
			double cx = (item.Z() + item.C()) / 2.0;
			double cy = (item.u() + item.y()) / 2.0;
			bool inX = horizontal ? item.Z() < area.Right && item.C() > area.Left : cx >= area.Left && cx <= area.Right;
			bool inY = vertical ? item.y() < area.Top && item.u() > area.Bottom : cy >= area.Bottom && cy <= area.Top;
			if (inX && inY)
			{
				found.Add(item);
			}
		}
		return found.Count;
	}

	/// <summary>
	/// As the four-argument form, but an item must also have at least the given share of its
	/// width and of its height inside the area.
	/// </summary>
	public int Z(List<LayerItem> found, PdfQuad area, bool horizontal, bool vertical, double widthShare, double heightShare)
	{
		Z(found, area, horizontal, vertical);
		found.RemoveAll(item =>
		{
			double w = Math.Min(item.C(), area.Right) - Math.Max(item.Z(), area.Left);
			double h = Math.Min(item.u(), area.Top) - Math.Max(item.y(), area.Bottom);
			bool okW = item.M() <= 0.0 ? w >= 0.0 : w / item.M() >= widthShare;
			bool okH = item.t() <= 0.0 ? h >= 0.0 : h / item.t() >= heightShare;
			return !(okW && okH);
		});
		return found.Count;
	}

	/// <summary>
	/// Gathers the items into groups: items whose bounds come within tolerance of each other,
	/// directly or through other items, share a group. Groups keep drawing order inside and are
	/// ordered by their first item.
	/// </summary>
	public ObjectLayer Z(double tolerance)
	{
		List<LayerItem> ordered = items.OrderBy(i => i.hzo()).ToList();
		int[] parent = Enumerable.Range(0, ordered.Count).ToArray();
		Func<int, int> find = null;
		find = i => parent[i] == i ? i : (parent[i] = find(parent[i]));
		for (int i = 0; i < ordered.Count; i++)
		{
			for (int j = i + 1; j < ordered.Count; j++)
			{
				if (ordered[i].Z(ordered[j].hzn(), tolerance / 2.0))
				{
					parent[find(j)] = find(i);
				}
			}
		}
		Dictionary<int, ObjectLayer> groups = new Dictionary<int, ObjectLayer>();
		ObjectLayer result = new ObjectLayer();
		for (int i = 0; i < ordered.Count; i++)
		{
			int root = find(i);
			ObjectLayer group;
			if (!groups.TryGetValue(root, out group))
			{
				group = new ObjectLayer();
				groups.Add(root, group);
				result.Add(group);
			}
			group.Add(ordered[i]);
		}
		foreach (ObjectLayer group in groups.Values)
		{
			group.b();
		}
		result.b();
		return result;
	}
}
