/*
 * Two stream data states: Decoded is zero and the default, Encoded is one.
 */
namespace SautinSoft.Pdf.Objects
{
	#region State

	public enum PdfStreamDataState
	{
		Decoded,
		Encoded
	}

	#endregion
}
