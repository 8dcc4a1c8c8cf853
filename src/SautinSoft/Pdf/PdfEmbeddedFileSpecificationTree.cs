/*
 * Exposes a PDF document's embedded-files name tree as a keyed collection of file specifications.
 * Reads walk the tree recursively: a node with a /Names array yields its string-key and dictionary
 * pairs, and any other node has its /Kids descended. Removal searches the tree the same way and
 * deletes the first matching pair. Insertion rebuilds the tree as one flat node: all current
 * entries plus the new one are sorted by key and written into a single /Names array on the root,
 * and /Kids is dropped. The public Add helpers build a file specification and pass it to the base
 * Add under a string key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// Represents /Names /EmbeddedFiles dictionary which is a name tree with key - embedded file specification name, value - embedded file specification.
	/// </summary>
	public sealed class PdfEmbeddedFileSpecificationTree : PdfTree<PdfString, PdfFileSpecification>, IList
	{
		internal PdfEmbeddedFileSpecificationTree(PdfDocument document) : base(document, PdfName.EmbeddedFiles)
		{
		}

		/// <summary>
		/// Yields pairs lazily, and a null root yields nothing. A node with a /Names array is
		/// treated as a leaf, so its /Kids are not visited.
		/// </summary>
		private System.Collections.Generic.IEnumerable<KeyValuePair<PdfString, PdfFileSpecification>> LeafEntries(PdfDictionary root)
		{
			if (root == null)
				yield break;

			// Snapshot of the tree version. Each step compares it, and the array count, so
			// changing the tree during enumeration throws.
			var version = this.version;

			if (DictionaryChain.GetEntryResolved(root, PdfName.Names, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) is PdfArray entries)
			{
				int count = entries.Count;
				// Rounds down to an even count so a trailing unpaired key is ignored; for example,
				// a count of 5 gives 4, which is two pairs.
				int n = count / 2 * 2;
				for (int index = 0; index < n; index += 2)
				{
					if (version != this.version || count != entries.Count)
						throw ExceptionFactory.CollectionModified();

					// A pair whose key is not a string or whose value is not a dictionary is
					// skipped silently.
					if (ObjectEnumerations.GetResolvedItem(entries, index, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) is PdfString item1
						&& ObjectEnumerations.GetResolvedItem(entries, index + 1, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) is PdfDictionary item2)
						yield return new KeyValuePair<PdfString, PdfFileSpecification>(item1, PdfFileSpecification.FromDictionary(item2));
				}

				yield break;
			}

			if (DictionaryChain.GetEntryResolved(root, PdfName.Kids, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) is PdfArray kids)
			{
				int count = kids.Count;
				for (int index = 0; index < count; index++)
				{
					if (version != this.version || count != kids.Count)
						throw ExceptionFactory.CollectionModified();

					// Recurses into each kid; recursion ends at nodes that hold a /Names array.
					foreach (var pair in LeafEntries((PdfDictionary)ObjectEnumerations.GetResolvedItem(kids, index, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary })))
						yield return pair;
				}
			}
		}

		/// <inheritdoc/>
		private protected override System.Collections.Generic.IEnumerable<KeyValuePair<PdfString, PdfFileSpecification>> EnumerateEntries() => LeafEntries(this.GetDictionary());

		/// <inheritdoc/>
		private protected override bool RemoveKey(PdfString key)
		{
			// With no collection there is nothing to remove, so the method returns false without
			// touching the document.
			if (GetCollection() == null)
				return false;

			return Remove(this.GetDictionary(), key);
		}

		private static bool Remove(PdfDictionary root, PdfString key)
		{
			if (DictionaryChain.GetEntryResolved(root, PdfName.Names, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) is PdfArray entries)
			{
				int n = entries.Count / 2 * 2;
				for (int index = 0; index < n; index += 2)
				{
					if (key.Equals(ObjectEnumerations.GetResolvedItem(entries, index, true)))
					{
						// Removing at the same index twice deletes the key and then its value,
						// which has shifted into that slot.
						entries.RemoveAt(index);
						entries.RemoveAt(index);
						return true;
					}
				}

				return false;
			}

			if (DictionaryChain.GetEntryResolved(root, PdfName.Kids, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) is PdfArray kids)
			{
				// Kids that do not resolve to dictionaries are skipped, and the search stops at
				// the first subtree that removes the key.
				foreach (var kid in kids.Select(x => x.Resolve()).OfType<PdfDictionary>())
				{
					if (Remove(kid, key))
						return true;
				}
			}

			return false;
		}

		/// <inheritdoc/>
		private protected override void InsertEntry(PdfString key, PdfFileSpecification value)
		{
			// ToArray materialises the entries before the /Names array is cleared below, because
			// EnumerateEntries reads that same array lazily.
			var entries = EnumerateEntries()
				.Concat(new[] { new KeyValuePair<PdfString, PdfFileSpecification>(key, value) })
				.Select(p => (Name: p.Key.ToString(PdfEncoding.Byte), Key: p.Key, Value: p.Value)).ToArray();
			// Ordinal comparison of the byte-encoded key text sets the order the keys are written
			// in.
			Array.Sort(entries, (a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));

			// An existing root loses its /Kids so the flat /Names array is the only source of
			// entries; otherwise GetBasicCollection supplies the root dictionary.
			var root = GetCollection() as PdfDictionary;
			if (root == null)
				root = (PdfDictionary) GetBasicCollection();
			else
				root.Remove(PdfName.Kids);

			var array = (PdfArray) DictionaryChain.GetEntryResolved(root, PdfName.Names, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array });
			if (array == null)
			{
				array = PdfArray.Create();
				root[PdfName.Names] = array;
			}
			else
				array.Clear();

			foreach (var x in entries)
			{
				array.Add(x.Key);
				// Each value dictionary is stored as an indirect object.
				array.Add(x.Value.GetDictionary().MakeIndirect(true));
			}
		}

		/// <summary>
		/// Adds the specified file specification name to the tree with a new empty file specification.
		/// </summary>
		public KeyValuePair<PdfString, PdfFileSpecification> AddEmpty(string fileSpecificationName)
		{
			// Null and empty names are both rejected with ArgumentNullException.
			if (string.IsNullOrEmpty(fileSpecificationName))
				throw new ArgumentNullException(StringLookup.Get(-1718246418));

			var pdfFileSpecification = PdfFileSpecification.CreateEmpty();
			pdfFileSpecification.SetEmbeddedFile();
			pdfFileSpecification.Name = fileSpecificationName;

			var key = PdfString.Create(fileSpecificationName, PdfEncoding.UTF16BE, PdfStringForm.Literal);
			Add(key, pdfFileSpecification);
			return new KeyValuePair<PdfString, PdfFileSpecification>(key, pdfFileSpecification);
		}

		/// <summary>
		/// Adds the specified embedded file to the tree.
		/// </summary>
		public KeyValuePair<PdfString, PdfFileSpecification> Add(string filePath)
		{
			var pdfFileSpecification = PdfFileSpecification.CreateFromFile(filePath);
			// The key comes from the Name that CreateFromFile set on the new specification.
			var key = PdfString.Create(pdfFileSpecification.Name, PdfEncoding.UTF16BE, PdfStringForm.Literal);
			Add(key, pdfFileSpecification);
			return new KeyValuePair<PdfString, PdfFileSpecification>(key, pdfFileSpecification);
		}
	}
}
