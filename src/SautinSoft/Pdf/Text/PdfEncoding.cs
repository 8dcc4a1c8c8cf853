using System;

namespace SautinSoft.Pdf.Text
{
	/// <summary>
	/// Represents the text encodings used in PDF documents: PDFDocEncoding, UTF-16BE and the
	/// standard single-byte font encodings.
	/// </summary>
	public abstract class PdfEncoding : IPdfEncoding
	{
		private static PdfEncoding ascii, bytes, pdfDoc, utf16BE, winAnsi, macRoman, macExpert, standard, symbol, zapfDingbats, wingdings;

		private protected PdfEncoding()
		{ }

		/// <summary>
		/// Gets the 7-bit ASCII encoding; other characters are written as '?'.
		/// </summary>
		public static PdfEncoding ASCII => ascii ??= new SingleBytePdfEncoding(PdfEncodingTables.Ascii, '?');

		/// <summary>
		/// Gets the encoding that maps each byte to the character with the same code (characters
		/// above 255 keep their low byte).
		/// </summary>
		public static PdfEncoding Byte => bytes ??= new SingleBytePdfEncoding(null, 0);

		/// <summary>
		/// Gets the PDFDocEncoding; characters that it cannot encode are left out, and undefined
		/// bytes give no character.
		/// </summary>
		public static PdfEncoding PDFDoc => pdfDoc ??= new SingleBytePdfEncoding(PdfEncodingTables.PDFDoc, -1);

		/// <summary>
		/// Gets the UTF-16BE encoding; encoded text starts with the byte order mark FE FF.
		/// </summary>
		public static PdfEncoding UTF16BE => utf16BE ??= new Utf16BEPdfEncoding();

		/// <summary>
		/// Gets the WinAnsiEncoding (Windows code page 1252).
		/// </summary>
		public static PdfEncoding WinAnsi => winAnsi ??= new SingleBytePdfEncoding(PdfEncodingTables.WinAnsi, 0);

		internal static PdfEncoding GetMacRoman() => macRoman ??= new SingleBytePdfEncoding(PdfEncodingTables.MacRoman, 0);

		internal static PdfEncoding GetMacExpert() => macExpert ??= new SingleBytePdfEncoding(PdfEncodingTables.MacExpert, 0);

		internal static PdfEncoding GetStandard() => standard ??= new SingleBytePdfEncoding(PdfEncodingTables.Standard, 0);

		/// <summary>
		/// The built-in encoding of the Symbol font.
		/// </summary>
		internal static PdfEncoding GetSymbol() => symbol ??= new SingleBytePdfEncoding(PdfEncodingTables.Symbol, 0);

		/// <summary>
		/// The Wingdings font's codes, placed in the symbol-font private use area (U+F020 to
		/// U+F0FF).
		/// </summary>
		internal static PdfEncoding GetWingdings() => wingdings ??= new SingleBytePdfEncoding(PdfEncodingTables.Wingdings, 0);

		/// <summary>
		/// The Symbol font's encoding.
		/// </summary>
		internal static PdfEncoding y() => GetSymbol();

		/// <summary>
		/// The ZapfDingbats font's encoding.
		/// </summary>
		internal static PdfEncoding b() => zapfDingbats ??= new SingleBytePdfEncoding(PdfEncodingTables.ZapfDingbats, 0);

		/// <summary>
		/// The Wingdings font's encoding.
		/// </summary>
		internal static PdfEncoding U() => GetWingdings();

		/// <inheritdoc/>
		public abstract int GetByteCount(string s);

		/// <inheritdoc/>
		public abstract int GetBytes(string s, byte[] bytes, int byteIndex);

		/// <inheritdoc/>
		public abstract int GetMaxByteCount(int charCount);

		/// <inheritdoc/>
		public abstract string GetString(byte[] bytes, int index, int count);

		/// <summary>
		/// Encodes all characters of the string.
		/// </summary>
		public byte[] GetBytes(string s) => PdfEncodingExtensions.GetBytes(this, s);

		/// <summary>
		/// Decodes all the bytes.
		/// </summary>
		public string GetString(byte[] bytes) => this.GetString(bytes, 0, bytes.Length);
	}
}
