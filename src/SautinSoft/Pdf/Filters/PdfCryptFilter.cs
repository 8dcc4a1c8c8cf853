using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	/// Represents the Crypt filter. It leaves the data as it is: the Identity crypt filter means no
	/// encryption, and the StdCF crypt filter is applied by the document's security handler when
	/// the document is loaded and saved.
	/// </summary>
	public sealed class PdfCryptFilter : PdfFilter
	{
		private readonly PdfDictionary parms;

		/// <summary>
		/// Initializes a new Crypt filter with the Identity crypt filter.
		/// </summary>
		public PdfCryptFilter() : this(null)
		{ }

		internal PdfCryptFilter(PdfDictionary parms)
		{
			this.parms = parms;
		}

		public override PdfFilterType FilterType => PdfFilterType.Crypt;

		/// <summary>
		/// Gets the name of the crypt filter (/Name in the decode parameters; Identity when absent).
		/// </summary>
		public PdfCryptFilterName CryptFilterName
		{
			get
			{
				PdfName name = this.parms != null ? DictionaryChain.GetEntryResolved(this.parms, PdfName.Name, true, new PdfBasicObjectType[] { PdfBasicObjectType.Name }) as PdfName : null;
				if (name == null || name.Equals(PdfName.Identity))
					return PdfCryptFilterName.Identity;
				return name.Equals(PdfName.StdCF) ? PdfCryptFilterName.StdCF : PdfCryptFilterName.Unknown;
			}
		}

		internal override PdfName GetFilterName() => PdfName.Crypt;

		internal override PdfDictionary GetDecodeParms() => this.parms;

		private protected override byte[] Decode(byte[] encodedData) => encodedData;

		private protected override byte[] Encode(byte[] data) => data;
	}
}
