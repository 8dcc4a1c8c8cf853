using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A collection of nodes owned by a node (Z). Every insert and removal goes through InsertItem
/// and RemoveItem, which keep each node's owner link. The categories name the kinds of node the
/// collection was made for.
/// </summary>
internal abstract class IEditorOperation : IList
{
	private readonly Document2 owner;
	private readonly Category[] categories;

	protected IEditorOperation(Document2 owner, Category[] categories)
	{
		this.owner = owner;
		this.categories = categories ?? new Category[0];
	}

	public Document2 Z() { return owner; }
	public Category[] GetCategories() { return categories; }

	protected abstract IList GetItemList();

	public int Count => GetItemList().Count;

	internal int IndexOfNode(Document2 node) { return GetItemList().IndexOf(node); }
	internal Document2 NodeAt(int index) { return (Document2)GetItemList()[index]; }

	/// <summary>The first node, or null.</summary>
	public Document2 u() { return Count > 0 ? NodeAt(0) : null; }

	/// <summary>The last node, or null.</summary>
	public Document2 C() { return Count > 0 ? NodeAt(Count - 1) : null; }

	/// <summary>Inserts a node, taking it out of any collection it was in.</summary>
	internal void c8FgZ(int index, Document2 item)
	{
		if (item == null)
		{
			throw new ArgumentNullException();
		}
		if (item.ayv != null)
		{
			item.Z((IEditorOperation)null);
		}
		InsertItem(index, item);
	}

	internal void c8Fgu(int index)
	{
		RemoveItem(index);
	}

	protected virtual void InsertItem(int index, Document2 item)
	{
		GetItemList().Insert(index, item);
		item.ayv = this;
	}

	protected virtual void RemoveItem(int index)
	{
		Document2 item = NodeAt(index);
		GetItemList().RemoveAt(index);
		item.ayv = null;
	}

	public void Clear()
	{
		for (int i = Count - 1; i >= 0; i--)
		{
			RemoveItem(i);
		}
	}

	public void RemoveAt(int index)
	{
		c8Fgu(index);
	}

	/// <summary>Attaches a node after the last one, or through the owner when empty.</summary>
	internal virtual EditResult Attach(Document2 item, EditContext context)
	{
		return Count > 0 ? C().AttachNode(item, context) : owner.ResolveFromRoot(item, context);
	}

	/// <summary>
	/// The nodes of the given kinds, in document order. With deep set, the collections of child
	/// providers are searched too.
	/// </summary>
	public IEnumerable<Document2> Z(bool deep, params Category[] kinds)
	{
		foreach (Document2 node in GetItemList())
		{
			if (Array.IndexOf(kinds, node.GetElementKind()) >= 0)
			{
				yield return node;
			}
			if (deep && node is IChildProvider provider)
			{
				foreach (IEditorOperation children in provider.w8FgZ())
				{
					foreach (Document2 inner in children.Z(true, kinds))
					{
						yield return inner;
					}
				}
			}
		}
	}

	object IList.this[int index]
	{
		get { return GetItemList()[index]; }
		set
		{
			RemoveItem(index);
			InsertItem(index, (Document2)value);
		}
	}

	bool IList.IsReadOnly => false;
	bool IList.IsFixedSize => false;
	object ICollection.SyncRoot => this;
	bool ICollection.IsSynchronized => false;
	int IList.Add(object value) { c8FgZ(Count, (Document2)value); return Count - 1; }
	bool IList.Contains(object value) { return GetItemList().Contains(value); }
	int IList.IndexOf(object value) { return GetItemList().IndexOf(value); }
	void IList.Insert(int index, object value) { c8FgZ(index, (Document2)value); }
	void IList.Remove(object value)
	{
		int index = GetItemList().IndexOf(value);
		if (index >= 0)
		{
			c8Fgu(index);
		}
	}
	void ICollection.CopyTo(Array array, int index) { GetItemList().CopyTo(array, index); }
	IEnumerator IEnumerable.GetEnumerator() { return GetItemList().GetEnumerator(); }
}
