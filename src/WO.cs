using SautinSoft.Pdf.Objects;

/// <summary>
/// Debugger view of a <see cref="PdfStream"/>: its dictionary and data lengths.
/// </summary>
internal sealed class WO
{
	private readonly PdfStream stream;

	public WO(PdfStream stream)
	{
		this.stream = stream;
	}

	public PdfDictionary Dictionary => stream.Dictionary;

	public int Length => stream.Length;

	public int? DecodedLength => stream.DecodedLength;
}
