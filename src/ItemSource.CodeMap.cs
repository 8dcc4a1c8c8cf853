using System.Collections.Generic;

/// <summary>
/// A character map from codes to glyph ids, kept in code order. Reading a code that is not mapped
/// gives glyph 0.
/// </summary>
internal sealed partial class ItemSource
{
	private readonly SortedDictionary<int, int> entries = new SortedDictionary<int, int>();

	public int this[int code]
	{
		get
		{
			int glyph;
			return entries.TryGetValue(code, out glyph) ? glyph : 0;
		}
		set { entries[code] = value; }
	}

	public int Count => entries.Count;

	/// <summary>True when the code is mapped.</summary>
	public bool u(int code) { return entries.ContainsKey(code); }

	public bool TryGetGlyph(int code, out int glyph) { return entries.TryGetValue(code, out glyph); }

	/// <summary>The mapped codes in order.</summary>
	public IEnumerable<int> ipj() { return new List<int>(entries.Keys); }

	/// <summary>The entries in code order.</summary>
	public IEnumerable<ChildNode> ipl()
	{
		ItemEnumerator enumerator = new ItemEnumerator(-2);
		enumerator.Owner = this;
		return enumerator;
	}

	/// <summary>A cursor over the entries: Z() moves to the next, ipp() reads it.</summary>
	public Cursor ipk() { return new Cursor(this); }

	/// <summary>One entry: the code (C) and its glyph (esm).</summary>
	internal sealed class ChildNode
	{
		public readonly int C;
		public readonly int esm;

		public ChildNode(int code, int glyph)
		{
			C = code;
			esm = glyph;
		}
	}

	internal sealed class Cursor
	{
		private readonly IEnumerator<KeyValuePair<int, int>> entries;

		public Cursor(ItemSource owner)
		{
			entries = new List<KeyValuePair<int, int>>(owner.entries).GetEnumerator();
		}

		public bool Z() { return entries.MoveNext(); }

		public ChildNode ipp() { return new ChildNode(entries.Current.Key, entries.Current.Value); }
	}
}
