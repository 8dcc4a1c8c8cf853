/*
 * Flags enum whose members are numbered 0 to 5; Installable is the default.
 */
namespace SautinSoft.Pdf.Content
{
	[System.Flags]
	public enum PdfFontEmbeddingRights
	{
		Installable = 0,
		RestrictedLicense = 1,
		PreviewAndPrint = 2,
		Editable = 3,
		NoSubsetting = 4,
		BitmapsOnly = 5
	}
}
