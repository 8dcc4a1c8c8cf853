/*
 * Keeps a list of string items with an optional selected index and a fallback pageIndex. The value
 * comes from the selection, and the display text comes from the selection or the fallback.
 */
using System.Collections.Generic;

internal sealed class ItemSelector : ElementFormatBase
{
	internal ItemSelector(ItemOwner owner) : base(owner)
	{
		this.items = new List<string>();
	}

	public int IsLocked()
	{
		return this.pageIndex;
	}

	public void SetPageIndex(int value)
	{
		this.pageIndex = value;
	}

    public IList<string> GetItems()
	{
		return this.items;
	}

    public int? GetSelectedIndex()
	{
		return this.selectedIndex;
	}

	public void SetSelectedIndex(int? value)
	{
		this.selectedIndex = value;
	}

	protected override object ComputeValue()
	{
		return this.GetSelectedItem();
	}

	public string GetSelectedItem()
	{
		if (this.GetSelectedIndex() != null)
		{
			int? c = this.GetSelectedIndex();
			// An out-of-range selection, e.g. 5 with two items, yields null rather than throwing.
			if (c >= 0 && c < this.items.Count)
			{
				return this.items[c.Value];
			}
		}
		return null;
	}

	protected override object ComputeDisplayValue()
	{
		return this.IsHidden();
	}

	public string IsHidden()
	{
		if (this.GetSelectedIndex() != null)
		{
			int? c = this.GetSelectedIndex();
			if (c >= 0 && c < this.items.Count)
			{
				return this.items[c.Value];
			}
		}
		// Falls back to the pageIndex item; with items ["a","b"], no selection and pageIndex 1
		// this returns "b".
		if (this.IsLocked() >= 0 && this.IsLocked() < this.items.Count)
		{
			return this.items[this.IsLocked()];
		}
		return string.Empty;
	}

	public override void Reset()
	{
		// Only the selection is cleared; items and pageIndex stay.
		this.selectedIndex = null;
	}

	internal override void CopyFrom(ElementFormatBase source)
	{
		base.CopyFrom(source);
		ItemSelector other = (ItemSelector)source;
		this.pageIndex = other.pageIndex;
		// Items are appended to any already present, not replaced.
		this.items.AddRange(other.items);
		this.selectedIndex = other.selectedIndex;
	}

	private int pageIndex;

	private List<string> items;

	private int? selectedIndex;
}
