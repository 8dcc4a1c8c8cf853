/*
 * Presents the arrays in a file specification's RF dictionary as a list of name and embedded-file
 * pairs, stored flat with each PdfString key followed by its stream. GetCollection picks which
 * array to read. GetBasicCollection creates the storage the first time an item is inserted. Count,
 * enumeration, insertion and removal all map a pair index i to array slots 2i and 2i+1.
 * RemoveItemAt and ClearItems remove the RF entry once nothing is left.
 */
using SautinSoft.Pdf.Objects;
using System;
using System.Collections.Generic;

namespace SautinSoft.Pdf
{
	public sealed partial class PdfFileSpecification : PdfObject
	{
		private sealed class EmbeddedFileCollection:PdfCollection<KeyValuePair<PdfString,PdfEmbeddedFile>>
		{
			private readonly PdfFileSpecification fileSpecification;

			public EmbeddedFileCollection(PdfFileSpecification fileSpecification)
			{
				this.fileSpecification = fileSpecification;
			}

			internal override PdfBasicCollection GetCollection()
			{
				PdfDictionary dictionary;
				PdfArray unicodeNames;
				PdfArray fileNames;
				PdfArray macNames;
				PdfArray dosNames;
				PdfArray unixNames;
				// If there is no RF dictionary, null is returned, so the count is 0 and
				// enumeration yields nothing.
				dictionary = (PdfDictionary)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(fileSpecification), PdfName.RF, true, PdfBasicObjectType.Dictionary);
				if (dictionary == null)
				{
					return null;
				}
				// UF is checked first and F second. The first entry that resolves to an array
				// wins, and the others are ignored.
				unicodeNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.UF, true, PdfBasicObjectType.Array) as PdfArray;
				if (unicodeNames != null)
				{
					return unicodeNames;
				}
				fileNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.F, true, PdfBasicObjectType.Array) as PdfArray;
				if (fileNames != null)
				{
					return fileNames;
				}
				// If neither UF nor F is an array, the order of Mac, DOS and Unix depends on the
				// platform checks. The current platform's key comes first, and otherwise DOS is
				// tried first.
				if (FontCatalog.IsMacOs())
				{
					macNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.Mac, true, PdfBasicObjectType.Array) as PdfArray;
					if (macNames != null)
					{
						return macNames;
					}
					dosNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.DOS, true, PdfBasicObjectType.Array) as PdfArray;
					if (dosNames != null)
					{
						return dosNames;
					}
					unixNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.Unix, true, PdfBasicObjectType.Array) as PdfArray;
					if (unixNames != null)
					{
						return unixNames;
					}
				}
				else
				{
					if (FontCatalog.IsUnix())
					{
						unixNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.Unix, true, PdfBasicObjectType.Array) as PdfArray;
						if (unixNames != null)
						{
							return unixNames;
						}
						dosNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.DOS, true, PdfBasicObjectType.Array) as PdfArray;
						if (dosNames != null)
						{
							return dosNames;
						}
						macNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.Mac, true, PdfBasicObjectType.Array) as PdfArray;
						if (macNames != null)
						{
							return macNames;
						}
					}
					else
					{
						dosNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.DOS, true, PdfBasicObjectType.Array) as PdfArray;
						if (dosNames != null)
						{
							return dosNames;
						}
						macNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.Mac, true, PdfBasicObjectType.Array) as PdfArray;
						if (macNames != null)
						{
							return macNames;
						}
						unixNames = DictionaryChain.GetEntryResolved(dictionary, PdfName.Unix, true, PdfBasicObjectType.Array) as PdfArray;
						if (unixNames != null)
						{
							return unixNames;
						}
					}
				}
				return null;
			}

			internal override PdfBasicCollection GetBasicCollection()
			{
				PdfDictionary dictionary;
				PdfArray pdfArray;
				dictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(fileSpecification), PdfName.RF, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
				if (dictionary == null)
				{
					dictionary = PdfDictionary.Create();
					PdfObjectExtensions.GetDictionary(fileSpecification)[PdfName.RF] = dictionary;
				}
				// InsertItem calls this only after GetCollection found no array, so a fresh empty
				// F array is set in the RF dictionary.
				pdfArray = PdfArray.Create();
				dictionary[PdfName.F] = pdfArray;
				return pdfArray;
			}

			private protected override int GetCount()
			{
				PdfArray pdfArray;
				pdfArray = GetCollection() as PdfArray;
				if (pdfArray == null)
				{
					return 0;
				}
				// Each item takes two array slots, so an array of 6 objects gives 3 items.
				return pdfArray.Count / 2;
			}

			private protected override IEnumerable<KeyValuePair<PdfString,PdfEmbeddedFile>> EnumerateItems()
			{
				PdfArray array;
				int currentVersion;
				int count;
				int limit;
				int i;
				array = GetCollection() as PdfArray;
				if (array == null)
				{
					yield break;
				}
				currentVersion = version;
				count = array.Count;
				// Any trailing unpaired element is skipped. For example, a count of 5 gives a
				// limit of 4, so two pairs are read.
				limit = count / 2 * 2;
				for (i = 0; i < limit; i += 2)
				{
					// Enumeration stops with an exception if the collection version or the array
					// length changed since it began.
					if (currentVersion != version || count != array.Count)
					{
						throw ExceptionFactory.CollectionModified();
					}
					yield return new KeyValuePair<PdfString, PdfEmbeddedFile>((PdfString)ObjectEnumerations.GetResolvedItem(array, i, PdfBasicObjectType.String), PdfEmbeddedFile.FromDictionary(((PdfStream)ObjectEnumerations.GetResolvedItem(array, i + 1, PdfBasicObjectType.Stream)).Dictionary));
				}
			}

			private protected override void InsertItem(int index,KeyValuePair<PdfString,PdfEmbeddedFile> item)
			{
				if (item.Key == null)
				{
					throw new ArgumentNullException(StringLookup.GetString(-1718246405));
				}
				if (item.Value == null)
				{
					throw new ArgumentNullException(StringLookup.GetString(-1718246527));
				}
				// With no existing array, only index 0 is valid, because the new array starts
				// empty.
				if (!(GetCollection() is PdfArray pdfArray))
				{
					if (index != 0)
					{
						throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718246515));
					}
					pdfArray = (PdfArray)GetBasicCollection();
				}
				// The item index is turned into the slot of its key. For example, item 2 starts at
				// slot 4, and its stream goes to slot 5.
				index *= 2;
				pdfArray.Insert(index, item.Key);
				// The embedded file's dictionary is made indirect before it is stored in the value
				// slot.
				pdfArray.Insert(index + 1, PdfObjectExtensions.GetDictionary(item.Value).MakeIndirect(true));
			}

			private protected override void RemoveItemAt(int index)
			{
				PdfArray array;
				array = PdfObjectExtensions.GetArray(this);
				if (array == null)
				{
					throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718246502));
				}
				index *= 2;
				array.RemoveAt(index);
				// After the first removal the stream moves down into the same slot, so removing at
				// the same index a second time drops it.
				array.RemoveAt(index);
				// Once the last pair is gone, the whole RF entry is removed, and GetCollection
				// then returns null.
				if (array.Count == 0)
				{
					PdfObjectExtensions.GetDictionary(fileSpecification).Remove(PdfName.RF);
				}
			}

			private protected override void ClearItems()
			{
				// Clearing removes the whole RF dictionary, including any UF, Mac, DOS or Unix
				// arrays.
				PdfObjectExtensions.GetDictionary(fileSpecification).Remove(PdfName.RF);
			}
		}
	}
}
