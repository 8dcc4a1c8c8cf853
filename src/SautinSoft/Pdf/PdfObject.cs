using System;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// A PDF object.
	/// </summary>
	public
	abstract class PdfObject
	{
		private PdfXmlMetadataStream metadataStream;

		/// <summary>
		/// The PDF collection (dictionary or array) that the object wraps, or null when it has none
		/// yet. <see cref="GetBasicCollection"/> creates it on demand.
		/// </summary>
		internal abstract
		PdfBasicCollection
		GetCollection();

		internal virtual
		PdfBasicCollection
		GetBasicCollection()
		{ throw new NotSupportedException(); }

		private protected
		PdfObject()
		{}

		/// <summary>
		/// Gets metadata of the object.
		/// </summary>
		public virtual
		PdfXmlMetadataStream Metadata
		{ get
			{
				// The wrapper is created once and reads the dictionary lazily through the
				// delegate. A subclass that does not override GetBasicCollection fails only when
				// metadata is first used.
				if (this.metadataStream == null)
					this.metadataStream = new
		  			PdfXmlMetadataStream(
					delegate ()
				  {
					  return (PdfDictionary)this.GetBasicCollection();
				  });

				return this.metadataStream;
			} }
	}
}
