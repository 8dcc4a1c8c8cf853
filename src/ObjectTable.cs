using System;

/// <summary>
/// The cross-reference table of a document: for each object number, where the object is stored
/// and the object itself.
/// </summary>
internal sealed class ObjectTable
{
	private ObjectEntry[] entries = new ObjectEntry[0];

	/// <summary>One slot of the table.</summary>
	internal sealed class ObjectEntry
	{
		/// <summary>
		/// Byte offset of the object; for an object inside an object stream, the number of that
		/// stream.
		/// </summary>
		public long Offset;

		/// <summary>Generation number; for an object inside an object stream, its index there.</summary>
		public int Generation;

		/// <summary>The indirect object (or a parsed object stream index); null for a free entry.</summary>
		public object Value;

		/// <summary>True when the object is stored inside an object stream.</summary>
		public bool IsCompressed;

		/// <summary>True while the entry only stands for a reference met before its table entry.</summary>
		public bool U;

		public long Z { get => this.Offset; set => this.Offset = value; }

		public int u { get => this.Generation; set => this.Generation = value; }

		public object C { get => this.Value; set => this.Value = value; }

		public bool y { get => this.IsCompressed; set => this.IsCompressed = value; }
	}

	/// <summary>The entry for the object number, or null when there is none.</summary>
	public ObjectEntry this[int objectNumber]
	{
		get => objectNumber >= 0 && objectNumber < this.entries.Length ? this.entries[objectNumber] : null;
		set
		{
			this.EnsureCapacity(objectNumber + 1);
			this.entries[objectNumber] = value;
		}
	}

	/// <summary>Number of slots.</summary>
	internal int Z() => this.entries.Length;

	/// <summary>Makes room for object numbers below count.</summary>
	internal void EnsureCapacity(int count)
	{
		if (count > this.entries.Length)
		{
			Array.Resize(ref this.entries, count);
		}
	}

	internal void haj(int count) => this.EnsureCapacity(count);

	/// <summary>Removes every entry.</summary>
	internal void u() => this.entries = new ObjectEntry[0];

	/// <summary>Drops the entries that stand only for references never found in the table.</summary>
	internal void hak()
	{
		for (int i = 0; i < this.entries.Length; i++)
		{
			if (this.entries[i] != null && this.entries[i].U)
			{
				this.entries[i] = null;
			}
		}
	}

	/// <summary>The highest object number that has an entry (0 when there is none).</summary>
	internal int GetLastObjectNumber()
	{
		for (int i = this.entries.Length - 1; i > 0; i--)
		{
			if (this.entries[i] != null)
			{
				return i;
			}
		}
		return 0;
	}

	internal int hal() => this.GetLastObjectNumber();
}
