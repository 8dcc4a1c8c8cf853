#nullable enable

namespace SautinSoft.Pdf.Annotations
{
	/// <summary>
	///     Represents the highlight mode of a button widget annotation.
	/// </summary>
	public enum PdfHighlightMode
	{
		/// <summary>
		///     Specifies that the highlight mode is unknown.
		/// </summary>
		/// <remarks>
		///     This highlight mode means that highlight mode has got a value different than defined in an enumeration of
		///     highlight modes.
		/// </remarks>
		Unknown,

		/// <summary>
		///     Specifies the "None"-highlight mode.
		/// </summary>
		/// <remarks>
		///     This highlight mode means that when a button is pressed there will be no effect to its appearance.
		/// </remarks>
		None,

		/// <summary>
		///     Specifies the "Invert"-highlight mode.
		/// </summary>
		/// <remarks>
		///     This highlight mode means that when a button is pressed its appearance will be negatively transformed.
		/// </remarks>
		Invert,

		/// <summary>
		///     Specifies the "Outline"-highlight mode.
		/// </summary>
		/// <remarks>
		///     This highlight mode means that when a button is pressed its border colours changed with negative values.
		/// </remarks>
		Outline,

		/// <summary>
		///     Specifies the "Push"-highlight mode.
		/// </summary>
		/// <remarks>
		///     This highlight mode means that when a button is pressed its appearance will depict like the button was pushed.
		/// </remarks>
		Push,

		/// <summary>
		///     Specifies the "Toggle"-highlight mode.
		/// </summary>
		Toggle
	}
}
