using System;
using System.Collections;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// Represents a node of the page tree (a dictionary of type Pages) and gives access to all
	/// pages below it, in page order.
	/// </summary>
	/// <seealso cref="PdfPage"/>
	public sealed class PdfPages : PdfPageObject, IEnumerable<PdfPage>
	{
		private PdfPages(PdfDictionary dictionary) : base(dictionary)
		{
		}

		/// <summary>
		/// Creates an empty page tree node; an indirect one when indirect is set.
		/// </summary>
		internal static PdfPages Z(bool indirect)
		{
			PdfDictionary dictionary = PdfDictionary.Create();
			dictionary[PdfName.Type] = PdfName.Pages;
			dictionary[PdfName.Kids] = PdfArray.Create();
			dictionary[PdfName.Count] = PdfInteger.Create(0);
			if (indirect)
			{
				dictionary.MakeIndirect(true);
			}
			return PdfPages.CreateFromDictionary(dictionary);
		}

		internal static PdfPages Z(PdfDictionary dictionary) => PdfPages.CreateFromDictionary(dictionary);

		internal static new PdfPages CreateFromDictionary(PdfDictionary dictionary)
		{
			return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfPages(dictionary));
		}

		/// <summary>
		/// Gets the number of pages below this node, as its Count entry gives it.
		/// </summary>
		public int Count
		{
			get
			{
				PdfInteger count = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Count, true, PdfBasicObjectType.Number) as PdfInteger;
				return count != null ? count.Value : CountLeaves(this.GetDictionary(), new HashSet<PdfDictionary>());
			}
		}

		/// <summary>
		/// Gets the page at the specified index.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is negative or not less than <see cref="Count"/>.</exception>
		public PdfPage this[int index]
		{
			get
			{
				PdfDictionary parent;
				int position;
				return PdfPage.CreateFromDictionary(this.FindLeaf(index, out parent, out position));
			}
		}

		/// <summary>
		/// Adds a new empty A4 page to the end of the page tree.
		/// </summary>
		/// <returns>The added page.</returns>
		public PdfPage Add()
		{
			PdfPage page = PdfPage.CreateEmpty();
			this.Append(page.GetDictionary());
			return page;
		}

		/// <summary>
		/// Inserts a new empty A4 page at the specified index.
		/// </summary>
		/// <returns>The inserted page.</returns>
		public PdfPage Insert(int index)
		{
			PdfPage page = PdfPage.CreateEmpty();
			this.InsertAt(index, page.GetDictionary());
			return page;
		}

		/// <summary>
		/// Adds a copy of a page, which can belong to another document, to the end of the page tree.
		/// </summary>
		/// <returns>The added copy.</returns>
		public PdfPage AddClone(PdfPage page)
		{
			if (page == null)
			{
				throw new ArgumentNullException(nameof(page));
			}
			PdfPage copy = (PdfPage)page.CopyToDocument(this.GetDictionary().GetDocument(), true);
			this.Append(copy.GetDictionary());
			return copy;
		}

		/// <summary>
		/// Removes the page at the specified index.
		/// </summary>
		public void RemoveAt(int index)
		{
			PdfDictionary parent;
			int position;
			this.FindLeaf(index, out parent, out position);
			((PdfArray)DictionaryChain.GetEntryResolved(parent, PdfName.Kids, PdfBasicObjectType.Array)).RemoveAt(position);
			ChangeCounts(parent, -1);
		}

		/// <summary>
		/// Removes all pages.
		/// </summary>
		public void Clear()
		{
			this.GetDictionary()[PdfName.Kids] = PdfArray.Create();
			this.GetDictionary()[PdfName.Count] = PdfInteger.Create(0);
		}

		/// <summary>All pages below this node, in page order.</summary>
		internal IEnumerable<PdfPage> Z()
		{
			foreach (PdfDictionary leaf in EnumerateLeaves(this.GetDictionary(), new HashSet<PdfDictionary>()))
			{
				yield return PdfPage.CreateFromDictionary(leaf);
			}
		}

		/// <summary>Returns an enumerator that iterates through the pages.</summary>
		public IEnumerator<PdfPage> GetEnumerator() => this.Z().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

		internal override PdfPageObject CopyToDocument(PdfDocument document, bool deepCopy)
		{
			PdfPages copy = PdfPages.Z(true);
			copy.GetDictionary().Indirect.SetDocument(document);
			foreach (PdfPage page in this)
			{
				copy.AddClone(page);
			}
			return copy;
		}

		private void Append(PdfDictionary page)
		{
			PdfDictionary root = this.GetDictionary();
			page[PdfName.Parent] = root.MakeIndirect(true);
			GetKids(root).Add(page.MakeIndirect(true));
			ChangeCounts(root, 1);
		}

		private void InsertAt(int index, PdfDictionary page)
		{
			if (index == this.Count)
			{
				this.Append(page);
				return;
			}
			PdfDictionary parent;
			int position;
			this.FindLeaf(index, out parent, out position);
			page[PdfName.Parent] = parent.MakeIndirect(true);
			GetKids(parent).Insert(position, page.MakeIndirect(true));
			ChangeCounts(parent, 1);
		}

		private static PdfArray GetKids(PdfDictionary node)
		{
			PdfArray kids = DictionaryChain.GetEntryResolved(node, PdfName.Kids, true, PdfBasicObjectType.Array) as PdfArray;
			if (kids == null)
			{
				kids = PdfArray.Create();
				node[PdfName.Kids] = kids;
			}
			return kids;
		}

		/// <summary>Adds delta to the Count of the node and of every node above it.</summary>
		private static void ChangeCounts(PdfDictionary node, int delta)
		{
			HashSet<PdfDictionary> visited = new HashSet<PdfDictionary>();
			while (node != null && visited.Add(node))
			{
				PdfInteger count = DictionaryChain.GetEntryResolved(node, PdfName.Count, true, PdfBasicObjectType.Number) as PdfInteger;
				int value = count != null ? count.Value : CountLeaves(node, new HashSet<PdfDictionary>()) - delta;
				node[PdfName.Count] = PdfInteger.Create(Math.Max(0, value + delta));
				node = DictionaryChain.GetEntryResolved(node, PdfName.Parent, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
			}
		}

		private static bool IsPageNode(PdfDictionary node)
		{
			PdfName type = DictionaryChain.GetEntryResolved(node, PdfName.Type, true, PdfBasicObjectType.Name) as PdfName;
			return PdfName.Pages.Equals(type) || (type == null && node.ContainsKey(PdfName.Kids));
		}

		private static IEnumerable<PdfDictionary> EnumerateLeaves(PdfDictionary node, HashSet<PdfDictionary> visited)
		{
			if (!visited.Add(node))
			{
				yield break;
			}
			PdfArray kids = DictionaryChain.GetEntryResolved(node, PdfName.Kids, true, PdfBasicObjectType.Array) as PdfArray;
			if (kids == null)
			{
				yield break;
			}
			for (int i = 0; i < kids.Count; i++)
			{
				PdfDictionary kid = ObjectEnumerations.GetResolvedItem(kids, i, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
				if (kid == null)
				{
					continue;
				}
				if (IsPageNode(kid))
				{
					foreach (PdfDictionary leaf in EnumerateLeaves(kid, visited))
					{
						yield return leaf;
					}
				}
				else
				{
					yield return kid;
				}
			}
		}

		private static int CountLeaves(PdfDictionary node, HashSet<PdfDictionary> visited)
		{
			int count = 0;
			foreach (PdfDictionary leaf in EnumerateLeaves(node, visited))
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// Finds the page at index, with the node that lists it and its position in that node's Kids.
		/// </summary>
		private PdfDictionary FindLeaf(int index, out PdfDictionary parent, out int position)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			PdfDictionary node = this.GetDictionary();
			HashSet<PdfDictionary> visited = new HashSet<PdfDictionary>();
			while (visited.Add(node))
			{
				PdfArray kids = DictionaryChain.GetEntryResolved(node, PdfName.Kids, true, PdfBasicObjectType.Array) as PdfArray;
				if (kids == null)
				{
					break;
				}
				PdfDictionary next = null;
				for (int i = 0; i < kids.Count; i++)
				{
					PdfDictionary kid = ObjectEnumerations.GetResolvedItem(kids, i, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
					if (kid == null)
					{
						continue;
					}
					if (!IsPageNode(kid))
					{
						if (index == 0)
						{
							parent = node;
							position = i;
							return kid;
						}
						index--;
						continue;
					}
					PdfInteger countEntry = DictionaryChain.GetEntryResolved(kid, PdfName.Count, true, PdfBasicObjectType.Number) as PdfInteger;
					int count = countEntry != null ? countEntry.Value : CountLeaves(kid, new HashSet<PdfDictionary>());
					if (index < count)
					{
						next = kid;
						break;
					}
					index -= count;
				}
				if (next == null)
				{
					break;
				}
				node = next;
			}
			throw new ArgumentOutOfRangeException(nameof(index));
		}
	}
}
