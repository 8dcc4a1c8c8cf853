using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	/// Represents a filter of a PDF stream: it decodes the stored bytes on read and encodes the
	/// written bytes on write.
	/// </summary>
	public abstract class PdfFilter
	{
		private protected PdfFilter()
		{ }

		/// <summary>
		/// Gets the type of the filter.
		/// </summary>
		public abstract PdfFilterType FilterType { get; }

		/// <summary>
		/// The name written in the /Filter entry.
		/// </summary>
		internal abstract PdfName GetFilterName();

		/// <summary>
		/// The entry written in /DecodeParms for this filter, or null when it has none.
		/// </summary>
		internal virtual PdfDictionary GetDecodeParms() => null;

		private protected abstract byte[] Decode(byte[] encodedData);

		private protected abstract byte[] Encode(byte[] data);

		/// <summary>
		/// Decodes the data.
		/// </summary>
		internal byte[] C(byte[] encodedData) => Decode(encodedData);

		/// <summary>
		/// Encodes the data.
		/// </summary>
		internal byte[] y(byte[] data) => Encode(data);

		/// <summary>
		/// Returns the name of the filter.
		/// </summary>
		public override string ToString() => GetFilterName().ToString();

		/// <summary>
		/// Builds the filter named at position index of the /Filter entry of a stream dictionary,
		/// with its parameters from the /DecodeParms entry (a dictionary, or an array with one
		/// item per filter).
		/// </summary>
		internal static PdfFilter Create(PdfName name, PdfDictionary streamDictionary, int index)
		{
			PdfDictionary parms = null;
			PdfBasicObject entry = streamDictionary != null ? DictionaryChain.GetEntryResolved(streamDictionary, PdfName.DecodeParms, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.Array, PdfBasicObjectType.Null }) : null;
			if (entry is PdfDictionary single)
			{
				parms = index == 0 ? single : null;
			}
			else if (entry is PdfArray array && index < array.Count)
			{
				parms = array[index].Resolve() as PdfDictionary;
			}

			if (name.Equals(PdfName.FlateDecode))
				return new PdfFlateDecodeFilter(parms);
			if (name.Equals(PdfName.LZWDecode))
				return new PdfLZWDecodeFilter(parms);
			if (name.Equals(PdfName.ASCIIHexDecode))
				return new PdfASCIIHexDecodeFilter();
			if (name.Equals(PdfName.ASCII85Decode))
				return new PdfASCII85DecodeFilter();
			if (name.Equals(PdfName.RunLengthDecode))
				return new PdfRunLengthDecodeFilter();
			if (name.Equals(PdfName.Crypt))
				return new PdfCryptFilter(parms);
			if (name.Equals(PdfName.DCTDecode))
				return new PdfImageCodecFilter(PdfFilterType.DCTDecode, name, parms);
			if (name.Equals(PdfName.JPXDecode))
				return new PdfImageCodecFilter(PdfFilterType.JPXDecode, name, parms);
			if (name.Equals(PdfName.JBIG2Decode))
				return new PdfImageCodecFilter(PdfFilterType.JBIG2Decode, name, parms);
			if (name.Equals(PdfName.CCITTFaxDecode))
				return new PdfImageCodecFilter(PdfFilterType.CCITTFaxDecode, name, parms);
			return new PdfImageCodecFilter(PdfFilterType.Unknown, name, parms);
		}

		/// <summary>
		/// Builds a filter of the given type with default parameters.
		/// </summary>
		internal static PdfFilter Create(PdfFilterType filterType)
		{
			switch (filterType)
			{
				case PdfFilterType.ASCII85Decode: return new PdfASCII85DecodeFilter();
				case PdfFilterType.ASCIIHexDecode: return new PdfASCIIHexDecodeFilter();
				case PdfFilterType.FlateDecode: return new PdfFlateDecodeFilter(null);
				case PdfFilterType.LZWDecode: return new PdfLZWDecodeFilter(null);
				case PdfFilterType.RunLengthDecode: return new PdfRunLengthDecodeFilter();
				case PdfFilterType.Crypt: return new PdfCryptFilter(null);
				case PdfFilterType.DCTDecode: return new PdfImageCodecFilter(filterType, PdfName.DCTDecode, null);
				case PdfFilterType.JPXDecode: return new PdfImageCodecFilter(filterType, PdfName.JPXDecode, null);
				case PdfFilterType.JBIG2Decode: return new PdfImageCodecFilter(filterType, PdfName.JBIG2Decode, null);
				case PdfFilterType.CCITTFaxDecode: return new PdfImageCodecFilter(filterType, PdfName.CCITTFaxDecode, null);
				default: throw new System.ArgumentOutOfRangeException(nameof(filterType));
			}
		}

		/// <summary>
		/// Reads an integer entry of a /DecodeParms dictionary; an absent or non-integer entry
		/// gives the default.
		/// </summary>
		internal static int GetParameter(PdfDictionary parms, PdfName key, int defaultValue)
		{
			if (parms == null)
				return defaultValue;
			PdfInteger value = DictionaryChain.GetEntryResolved(parms, key, true, new PdfBasicObjectType[] { PdfBasicObjectType.Number }) as PdfInteger;
			return value != null ? value.Value : defaultValue;
		}
	}
}
