#nullable enable

namespace SautinSoft.Pdf
{
	/// <summary>
	///     Represents the DOCX page layout mode used when rendering a DOCX document.
	/// </summary>
	public enum DocxLayoutMode
	{
		/// <summary>
		///     Represents Flowing mode. Specifies that pages have fixed page size, but text flows from page to page.
		/// </summary>
		Flowing,

		/// <summary>
		///     Represents Continuous flow mode.
		///     Specifies that content flows continuously top-down, no hard page breaks.
		/// </summary>
		Continuous,

		/// <summary>
		///     Represents Exact mode, like in the Microsoft Word layout model.
		///     Specifies that document paginated exactly as Word renders it.
		/// </summary>
		Exact
	}
}
