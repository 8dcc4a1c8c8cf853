namespace SautinSoft.Pdf.Content
{
	/// <summary>
	///     Specifies the style of the endpoint of a line of a path.
	/// </summary>
	public enum PdfLineCap
	{
		/// <summary>
		///     Specifies that the ends of the lines are squared off at endpoints that are coincident with the
		///     endpoint of a path.
		/// </summary>
		Butt,

		/// <summary>
		///     Specifies that the ends of the lines are rounded for endpoints that are coincident with the
		///     endpoint of a path.
		/// </summary>
		Round,

		/// <summary>
		///     Specifies that the ends of the lines are squared off by adding a box with an equal height
		///     and half of width as the thickness of the line for endpoints that are coincident with the endpoint of
		///     a path.
		/// </summary>
		Square
	}
}
