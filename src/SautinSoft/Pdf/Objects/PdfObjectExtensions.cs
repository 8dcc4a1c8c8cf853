using System;
using System.Collections.Generic;
namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Contains helper methods for working with values instances.
	/// </summary>
	public static class PdfObjectExtensions
	{
		/// <summary>
		/// Returns dictionary object (either direct or in indirect object) or 'null' if object is not dictionary.
		/// </summary>
		/// <param name="obj">Source object.</param>
		/// <returns>Dictionary or 'null'.</returns>
		public static PdfDictionary GetDictionary(this PdfObject obj)
		{
			// Null when the object's collection is missing or of the other kind.
			return obj.GetCollection() as PdfDictionary;
		}
		/// <summary>
		/// Returns array object (either direct or in indirect object) or 'null' if object is not array.
		/// </summary>
		/// <param name="obj">Source object.</param>
		/// <returns>Array or 'null'.</returns>
		public static PdfArray GetArray(this PdfObject obj)
		{
			return obj.GetCollection() as PdfArray;
		}
		/// <summary>
		/// Returns array object (either direct or in indirect object) or 'null' if object is not array.
		/// </summary>
		/// <param name="collection">Source collection.</param>
		/// <returns>Array or 'null'.</returns>
		public static PdfArray GetArray(this PdfCollection collection)
		{
			return collection.GetCollection() as PdfArray;
		}
		/// <summary>
		/// Returns array object (either direct or in indirect object) or create new array if object is not array.
		/// </summary>
		/// <param name="collection">Source collection (array or dictionary).</param>
		/// <returns>Array or 'null' if source object is not array or dictionary.</returns>
		public static PdfArray GetOrAddArray(this PdfCollection collection)
		{
			PdfBasicCollection pdfBasicCollection = collection.GetCollection();
			if (pdfBasicCollection != null)
			{
				// An existing collection of another kind gives null here; it is not replaced.
				return pdfBasicCollection as PdfArray;
			}
			return collection.GetBasicCollection() as PdfArray;
		}
		/// <summary>
		/// Returns dictionary object (either direct or in indirect object) or create new dictionary if object is not dictionary.
		/// </summary>
		/// <param name="obj">Source object.</param>
		/// <returns>Dictionary.</returns>
		public static PdfDictionary GetOrAddDictionary(this PdfObject obj)
		{
			PdfBasicCollection pdfBasicCollection = obj.GetCollection();
			if (pdfBasicCollection != null)
			{
				return pdfBasicCollection as PdfDictionary;
			}
			// An existing non-dictionary collection gives null here; it is not replaced.
			return obj.GetBasicCollection() as PdfDictionary;
		}
		internal static T GetOrCreate<T>(this PdfBasicCollection collection, Func<T> factory) where T : PdfObject
		{
			// Reuses the wrapper already owning the collection. The factory runs only when the
			// owner is not a T.
			T val = collection.GetOwner() as T;
			if (val != null)
			{
				return val;
			}
			return factory();
		}
		/// <summary>
		/// Stops at the first match. Returns -1 for an empty sequence or when nothing matches.
		/// </summary>
		internal static int FindFirstIndex<T>(this IEnumerable<T> source, Predicate<T> predicate)
		{
			int num = 0;
			foreach (T item in source)
			{
				if (predicate(item))
				{
					return num;
				}
				num++;
			}
			return -1;
		}
		/// <summary>
		/// Reads the whole sequence to keep the last match. For example, matches at 1 and 3 return
		/// 3. Returns -1 when nothing matches.
		/// </summary>
		internal static int FindLastIndex<T>(this IEnumerable<T> source, Predicate<T> predicate)
		{
			int num = 0;
			int result = -1;
			foreach (T item in source)
			{
				if (predicate(item))
				{
					result = num;
				}
				num++;
			}
			return result;
		}
	}
}
