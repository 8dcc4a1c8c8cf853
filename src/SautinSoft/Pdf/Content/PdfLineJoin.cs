using System.Linq;

namespace SautinSoft.Pdf.Content
{
	/// <summary>
	///     Specifies the way by what lines are joined at vertices in the path.
	/// </summary>
	public enum PdfLineJoin
	{
		/// <summary>
		///     Specifies that the outer edges of the lines extend to the intersection point as if they were tacked on,
		///     however if the length from the endpoint is greater than the miter limit the corner is squared off.
		/// </summary>
		Miter,

		/// <summary>
		///     Specifies that the corner of the path is rounded.
		/// </summary>
		Round,

		/// <summary>
		///     Specifies that the points of separate lines joined are squared off.
		/// </summary>
		Bevel
	}
}
