using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	/// An image compression filter (DCTDecode, JPXDecode, JBIG2Decode, CCITTFaxDecode) or a filter
	/// of an unknown name. The image codecs keep their data as it is: the image decoder reads the
	/// compressed image. Data under an unknown filter cannot be decoded or encoded.
	/// </summary>
	internal sealed class PdfImageCodecFilter : PdfFilter
	{
		private readonly PdfFilterType filterType;

		private readonly PdfName name;

		private readonly PdfDictionary parms;

		internal PdfImageCodecFilter(PdfFilterType filterType, PdfName name, PdfDictionary parms)
		{
			this.filterType = filterType;
			this.name = name;
			this.parms = parms;
		}

		public override PdfFilterType FilterType => this.filterType;

		internal override PdfName GetFilterName() => this.name;

		internal override PdfDictionary GetDecodeParms() => this.parms;

		private protected override byte[] Decode(byte[] encodedData)
		{
			if (this.filterType == PdfFilterType.Unknown)
				throw new System.NotSupportedException("Filter " + this.name + " is not supported.");
			return encodedData;
		}

		private protected override byte[] Encode(byte[] data)
		{
			if (this.filterType == PdfFilterType.Unknown)
				throw new System.NotSupportedException("Filter " + this.name + " is not supported.");
			return data;
		}
	}
}
