/*
 * Defines the exception raised for a bad item in a PDF array, keeping the array and item index
 * alongside the offending value and expected types that the base exception holds. Internal factory
 * methods build the message from the index, for example index 3 gives
 * "InvalidPdfArrayItemException: The item 3 is invalid and cannot be accepted."
 */
using SautinSoft.Pdf.Objects;
using System;
using System.Collections.Generic;

namespace SautinSoft.Pdf
{
	public sealed class InvalidPdfArrayItemException : InvalidPdfValueException, System.Runtime.Serialization.ISerializable
	{
		private readonly PdfArray array;
		private readonly int index;

		#region Constructors
		/// <summary>
		/// Only the factory methods below can reach this private constructor.
		/// </summary>
		private InvalidPdfArrayItemException(string m, PdfBasicObject v, IEnumerable<PdfBasicObjectType> e, PdfArray a, int i) : base(m, v, e) { array = a; index = i; }
		internal static InvalidPdfArrayItemException Create(PdfArray array, int index, PdfBasicObject value, params PdfBasicObjectType[] e) => new InvalidPdfArrayItemException($"{nameof(InvalidPdfArrayItemException)}: The item {index} is invalid and cannot be accepted.", value, e, array, index);
		internal static InvalidPdfArrayItemException CreateUnexpectedType(PdfArray array, int index, PdfBasicObject value, params PdfBasicObjectType[] e) => new InvalidPdfArrayItemException($"{nameof(InvalidPdfArrayItemException)}: The item {index} was expected but was not found or the type of object is invalid.", value, e, array, index);
		internal static InvalidPdfArrayItemException CreateMissingValue(PdfArray array, int index, PdfBasicObject value, params PdfBasicObjectType[] e) => new InvalidPdfArrayItemException($"{nameof(InvalidPdfArrayItemException)}: The item {index} was expected but was not found or the type of object is invalid.", value, e, array, index);
		/// <summary>
		/// Without a value argument, PdfBasicObject.Null is recorded as the offending value.
		/// </summary>
		internal static InvalidPdfArrayItemException Create(PdfArray array, int index, params PdfBasicObjectType[] e) => new InvalidPdfArrayItemException($"{nameof(InvalidPdfArrayItemException)}: The item {index} was expected but was not found or the type of object is invalid.", PdfBasicObject.Null, e, array, index);
		internal static InvalidPdfArrayItemException CreateInvalidValue(PdfArray array, int index, PdfBasicObject value, params PdfBasicObjectType[] e) => new InvalidPdfArrayItemException($"{nameof(InvalidPdfArrayItemException)}: The value of {index} is accessible but is not valid.", value, e, array, index);
		#endregion

		#region Properties
		/// <summary>
		/// The array and index let a handler locate the failing item.
		/// </summary>
		public PdfArray Array => array;
		public int Index => index;
		#endregion
	}
}
