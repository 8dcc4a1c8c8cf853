/*
 * Lazily turns a dictionary's Filter entry into PdfFilter objects. A single name yields one filter
 * at index 0, and an array yields one filter per item, in order. Each step re-reads the entry and
 * compares the entry, the array count and the collection version with the first values seen,
 * throwing a collection-modified exception if any of them changed during enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	///     Represents collection of filters.
	/// </summary>
	/// <remarks>
	///     <para>
	///         The class represents a set of sequentially applied filters. The filters are represented 
	///         by instances of <see cref="PdfFilter"/> objects or their descendants.
	///     </para>
	/// </remarks>
	[ComVisible(false)]
	public sealed partial class PdfFilterCollection: IList<PdfFilter>
	{
		private IEnumerable<PdfFilter> EnumerateFilters ()
		{
			// These hold the values seen on the first pass: the version now, the entry identity
			// and array count once read, with null and -1 meaning not read yet.
			int Version = version;
			int Count = -1;
			int Index = -1;
			PdfBasicObject Filter = null;
			
			while (true) {
				PdfBasicObject Current = DictionaryChain.GetEntryResolved (dictionary, PdfName.Filter, true, new PdfBasicObjectType[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
				// On the first pass a null Filter just adopts Current; later, any different
				// object, including a removed entry, throws.
				if (!ReferenceEquals (Filter, Current)) {
					if (Filter != null) {
						throw ExceptionFactory.CreateCollectionModified ();
					}
					Filter = Current;
				} else if (Current == null) {
					yield break;
				}
				
				PdfName AsName = Filter as PdfName;
				if (AsName != null) {
					yield return PdfFilter.Create (AsName, dictionary, 0);
					yield break;
				}
				
				PdfArray AsArray = (PdfArray) Filter;
				if (Count != AsArray.Count) {
					if (Count != -1) {
						throw ExceptionFactory.CreateCollectionModified ();
					}
					Count = AsArray.Count;
				}
				
				if (Version != version) {
					throw ExceptionFactory.CreateCollectionModified ();
				}
				
				++Index;
				if (Index >= Count) {
					yield break;
				}
				
				// Each array item must resolve to a name; any other type throws with that item's
				// index.
				AsName = AsArray [Index].Resolve () as PdfName;
				if (AsName == null) {
					throw InvalidPdfArrayItemException.Create (AsArray, Index, AsArray [Index].Resolve (), new PdfBasicObjectType[] { PdfBasicObjectType.Name });
				}
				yield return PdfFilter.Create (AsName, dictionary, Index);
			}
		}
	}
}
