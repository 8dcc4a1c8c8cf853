namespace SautinSoft.Pdf.Filters
{
	/// <summary>
	/// Values are fixed explicitly, so reordering members keeps stored numbers. Unknown is 10, not
	/// 0, so a default-initialized value reads as ASCII85Decode.
	/// </summary>
	public enum PdfFilterType
	{
		/// <summary>
		///     Represents a filter for ASCII85 (also known as Base85) encoding.
		/// </summary>
		ASCII85Decode = 0,

		/// <summary>
		///     Represents a filter for ASCII Hexadecimal (also known as Base16) encoding.
		/// </summary>
		ASCIIHexDecode = 1,

		/// <summary>
		///     Represents a filter for CCITT Fax compression algorithm.
		/// </summary>
		CCITTFaxDecode = 2,

		/// <summary>
		///     Represents a filter for specifying an alternative encoding handler/filter for decrypting.
		/// </summary>
		Crypt = 3,

		/// <summary>
		///     Represents a filter for Still-Image standard JPEG compression.
		/// </summary>
		DCTDecode = 4,

		/// <summary>
		///     Represents a filter for the zlib/deflate compression algorithm.
		/// </summary>
		FlateDecode = 5,

		/// <summary>
		///     Represents a filter for Monochrome Raster standard JBIG2 compression.
		/// </summary>
		JBIG2Decode = 6,

		/// <summary>
		///     Represents a filter for still-image standard JPEG 2000 image compression.
		/// </summary>
		JPXDecode = 7,

		/// <summary>
		///     Represents a filter for the standard LZWDecode.
		/// </summary>
		LZWDecode = 8,

		/// <summary>
		///     Represents a filter for RunLength decoding.
		/// </summary>
		RunLengthDecode = 9,

		/// <summary>
		///     Represents a filter of unknown type.
		/// </summary>
		Unknown = 10
	}

	/// <summary>
	/// Identity is zero and so the default crypt filter; Unknown comes last.
	/// </summary>
	public enum PdfCryptFilterName
	{
		/// <summary>
		///     Represents 'Identity' crypt filter value.
		/// </summary>
		Identity,

		/// <summary>
		///     Represents 'StdCF' crypt filter value.
		/// </summary>
		StdCF,

		/// <summary>
		///     Represents an unknown crypt filter value.
		/// </summary>
		Unknown
	}

	/// <summary>
	/// None is zero, so a default value applies no prediction; Unknown comes last, after TIFF2.
	/// </summary>
	public enum PdfPredictorFunction
	{
		/// <summary>
		///     Represents no prediction for the data being compressed/decompressed.
		/// </summary>
		None,

		/// <summary>
		///     Represents applying the PNG-standard predict function - 'Average'
		/// </summary>
		PNGAverageOnAllRows,

		/// <summary>
		///     Represents applying the PNG-standard predict function - 'None'
		/// </summary>
		PNGNoneOnAllRows,

		/// <summary>
		///     Represents applying the PNG-standard predict function that appears to give the most optimum compression ratio.
		/// </summary>
		PNGOptimum,

		/// <summary>
		///     Represents applying the PNG-standard predict function - 'Paeth'
		/// </summary>
		PNGPaethOnAllRows,

		/// <summary>
		///     Represents applying the PNG-standard predict function - 'Sub'
		/// </summary>
		PNGSubOnAllRows,

		/// <summary>
		///     Represents applying the PNG-standard predict function - 'Up'
		/// </summary>
		PNGUpOnAllRows,

		/// <summary>
		///     Represents applying the TIFF-standard predict algorithm (No. 2)
		/// </summary>
		TIFF2,

		/// <summary>
		///     Represents an unknown predict function.
		/// </summary>
		Unknown
	}
}
