namespace SautinSoft.Pdf
{
	/// <summary>
	/// Defines an enumeration of available ways of displaying a PDF document.
	/// </summary>
	public enum PdfPageMode
	{
		/// <summary>
		/// UseNone is zero and so the default page mode.
		/// </summary>
		UseNone, UseOutlines, UseThumbs, FullScreen, UseOC, UseAttachments
	}
}
