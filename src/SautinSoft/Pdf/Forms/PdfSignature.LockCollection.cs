/*
 * Exposes a PDF array of signature lock dictionaries as a typed collection nested in PdfSignature.
 * Each read resolves an array entry to a dictionary and wraps it as PdfSignatureLock. Each write
 * stores the lock's underlying dictionary, so the array itself stays the only store of items, and
 * clearing or removing acts directly on it.
 */
using System.Collections;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
	public sealed partial class PdfSignature : PdfObject
	{
		private sealed partial class PdfSignatureLockCollection : PdfCollection<PdfSignatureLock>
		{
			private readonly PdfArray lockArray;

			public static PdfSignatureLockCollection FromArray(PdfArray array)
			{
				return array.GetOrCreate(() => new PdfSignatureLockCollection(array));
			}

			private PdfSignatureLockCollection(PdfArray array)
			{
				lockArray = array;
				lockArray.SetOwner(this);
			}

			private protected override PdfSignatureLock GetItem(int index)
			{
				return PdfSignatureLock.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(lockArray, index, PdfBasicObjectType.Dictionary));
			}

			private protected override IEnumerable<PdfSignatureLock> EnumerateItems()
			{
				// Version and count are captured before iterating and rechecked before each item,
				// so adding, removing or clearing during a foreach throws instead of silently
				// skipping or repeating entries.
				int expectedKey = version;
				int expectedCount = lockArray.Count;
				for (int index = 0; index < expectedCount; index++)
				{
					if (expectedKey != version || expectedCount != lockArray.Count)
					{
						throw ExceptionFactory.CollectionModified();
					}
					yield return PdfSignatureLock.FromDictionary((PdfDictionary)ObjectEnumerations.GetResolvedItem(lockArray, index, PdfBasicObjectType.Dictionary));
				}
			}

			private protected override void AddItem(PdfSignatureLock item)
			{
				// Null is rejected up front because the array stores item.GetDictionary(), which a
				// null lock cannot supply; InsertItem applies the same check.
				if (item == null)
				{
					throw new System.ArgumentNullException(StringLookup.GetString(-1718223264));
				}
				lockArray.Add(item.GetDictionary());
			}

			private protected override void InsertItem(int index, PdfSignatureLock item)
			{
				if (item == null)
				{
					throw new System.ArgumentNullException(StringLookup.GetString(-1718223251));
				}
				lockArray.Insert(index, item.GetDictionary());
			}

			private protected override void RemoveItemAt(int index)
			{
				lockArray.RemoveAt(index);
			}

			private protected override void ClearItems()
			{
				lockArray.Clear();
			}

			[System.Runtime.CompilerServices.SpecialName]
			internal override PdfBasicCollection GetCollection()
			{
				return lockArray;
			}
		}
	}
}
