/*
 * Defines the exception raised for a bad entry in a PDF dictionary, storing the dictionary and key
 * besides the value and expected types kept by the base exception. Internal factories choose
 * between two message texts, and the ones about a missing or mistyped entry also list the expected
 * types.
 */
using SautinSoft.Pdf.Objects;
using System.Collections.Generic;
using System.Linq;

namespace SautinSoft.Pdf
{
	public sealed class InvalidPdfDictionaryEntryException : InvalidPdfValueException, System.Runtime.Serialization.ISerializable
	{
		private readonly PdfDictionary dictionary;
		private readonly PdfName key;

		#region Constructors
		private InvalidPdfDictionaryEntryException(string m, PdfBasicObject v, IEnumerable<PdfBasicObjectType> e, PdfDictionary d, PdfName k) : base(m, v, e) { dictionary = d; key = k; }
		internal static InvalidPdfDictionaryEntryException Create(PdfDictionary dictionary, PdfName key, PdfBasicObject value, params PdfBasicObjectType[] e) => new InvalidPdfDictionaryEntryException($"{nameof(InvalidPdfDictionaryEntryException)}: The entry of {key} is invalid and cannot be accepted.", value, e, dictionary, key);
		/// <summary>
		/// Expected types are joined with " or ", so e = {Number, String} gives "...expected with
		/// Number or String types...", while an empty e leaves that spot blank; PdfBasicObject.Null
		/// is stored as the value.
		/// </summary>
		internal static InvalidPdfDictionaryEntryException Create(PdfDictionary dictionary, PdfName key, params PdfBasicObjectType[] e) => new InvalidPdfDictionaryEntryException($"{nameof(InvalidPdfDictionaryEntryException)}: The entry of {key} was expected with {string.Join(" or ", e.Select(x => x.ToString()))} types but was not found or has another PDF object type.", PdfBasicObject.Null, e, dictionary, key);
		internal static InvalidPdfDictionaryEntryException CreateUnexpectedType(PdfDictionary dictionary, PdfName key, PdfBasicObject value, params PdfBasicObjectType[] e) => new InvalidPdfDictionaryEntryException($"{nameof(InvalidPdfDictionaryEntryException)}: The entry of {key} was expected with {string.Join(" or ", e.Select(x => x.ToString()))} types but was not found or has another PDF object type.", value, e, dictionary, key);
		internal static InvalidPdfDictionaryEntryException CreateMissingValue(PdfDictionary dictionary, PdfName key, PdfBasicObject value, params PdfBasicObjectType[] e) => new InvalidPdfDictionaryEntryException($"{nameof(InvalidPdfDictionaryEntryException)}: The entry of {key} was expected with {string.Join(" or ", e.Select(x => x.ToString()))} types but was not found or has another PDF object type.", value, e, dictionary, key);
		/// <summary>
		/// Same message text as the first Create overload, differing only in the factory name.
		/// </summary>
		internal static InvalidPdfDictionaryEntryException CreateInvalidValue(PdfDictionary dictionary, PdfName key, PdfBasicObject value, params PdfBasicObjectType[] e) => new InvalidPdfDictionaryEntryException($"{nameof(InvalidPdfDictionaryEntryException)}: The entry of {key} is invalid and cannot be accepted.", value, e, dictionary, key);
		#endregion

		#region Properties
		/// <summary>
		/// Dictionary and Key identify the failing entry for a handler.
		/// </summary>
		public PdfDictionary Dictionary => dictionary;
		public PdfName Key => key;
		#endregion
	}
}
