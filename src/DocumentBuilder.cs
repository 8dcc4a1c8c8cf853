using System;
using System.IO;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Security;

/// <summary>
/// The state of a document's source or output file: its stream, where the PDF header starts,
/// the header version, the cross-reference table, the offset of the last cross-reference
/// section, the encryption and the file location.
/// </summary>
internal sealed class DocumentBuilder : IDisposable
{
	private Stream stream;

	private long headerOffset;

	private PdfVersion version = PdfVersion.PDF_1_6;

	private ObjectTable objectTable;

	private long crossReferenceOffset;

	private PdfEncryption encryption;

	private Uri location;

	internal Stream Z() => this.stream;

	internal void Z(Stream value) => this.stream = value;

	internal Stream GetStream() => this.stream;

	/// <summary>Offset of the PDF header in the stream; positions in the file count from it.</summary>
	internal long gwl() => this.headerOffset;

	internal void Z(long value) => this.headerOffset = value;

	internal PdfVersion gwm() => this.version;

	internal PdfVersion GetVersion() => this.version;

	internal void Z(PdfVersion value) => this.version = value;

	internal void SetVersion(PdfVersion value) => this.version = value;

	internal ObjectTable gwn() => this.objectTable;

	internal ObjectTable GetObjectTable() => this.objectTable;

	internal void Z(ObjectTable value) => this.objectTable = value;

	internal void SetObjectTable(ObjectTable value) => this.objectTable = value;

	internal long GetCrossReferenceOffset() => this.crossReferenceOffset;

	internal void u(long value) => this.crossReferenceOffset = value;

	internal void SetCrossReferenceOffset(long value) => this.crossReferenceOffset = value;

	internal PdfEncryption GetEncryption() => this.encryption;

	internal void Z(PdfEncryption value) => this.encryption = value;

	internal void SetEncryption(PdfEncryption value) => this.encryption = value;

	/// <summary>Location of the file, when the stream is a file.</summary>
	internal Uri gwp() => this.location;

	internal void Z(Uri value) => this.location = value;

	/// <summary>Writes buffered data through to the stream's store.</summary>
	internal void gwq()
	{
		if (this.stream != null && this.stream.CanWrite)
		{
			this.stream.Flush();
		}
	}

	public void Dispose()
	{
		if (this.stream != null)
		{
			this.stream.Dispose();
			this.stream = null;
		}
	}
}
