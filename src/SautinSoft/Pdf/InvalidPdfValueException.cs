using SautinSoft.Pdf.Objects;
using System.Collections.Generic;
using System.Linq;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// Represents an exception that is thrown when a PDF value is missing or has an unexpected type.
	/// </summary>
	public abstract class InvalidPdfValueException : PdfException
	{
		private readonly PdfBasicObject value;
		private readonly PdfBasicObjectType[] expectedTypes;

		private protected InvalidPdfValueException(string message, PdfBasicObject value, IEnumerable<PdfBasicObjectType> expectedTypes) : base(message, null)
		{
			this.value = value;
			this.expectedTypes = (expectedTypes ?? Enumerable.Empty<PdfBasicObjectType>()).ToArray();
		}

		/// <summary>
		/// Gets the invalid value (<see cref="PdfBasicObject.Null"/> when the value is missing).
		/// </summary>
		public PdfBasicObject Value => value;

		/// <summary>
		/// Gets the types that the value was expected to have (empty when any type is accepted).
		/// </summary>
		public IEnumerable<PdfBasicObjectType> ExpectedTypes => expectedTypes;
	}
}
