namespace SautinSoft.Pdf.Content.Marked
{
	/// <summary>
	/// Start and End bracket a span of content; Point stands alone and has no matching End.
	/// </summary>
	public enum PdfContentMarkType
	{
		/// <summary>
		/// Represents the start point of marked content.
		/// </summary>
		Start,

		/// <summary>
		/// Represents the end point of marked content.
		/// </summary>
		End,

		/// <summary>
		///  Represents a single point of marked content.
		/// </summary>
		Point
	}
}
