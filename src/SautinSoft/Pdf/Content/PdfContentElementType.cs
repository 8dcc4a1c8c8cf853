namespace SautinSoft.Pdf.Content
{
	/// <summary>
	/// Text is the zero value, so a default element type reads as Text; there is no Unknown member
	/// to fall back on.
	/// </summary>
	public enum PdfContentElementType
	{
		/// <summary>
		/// Represents the element is text.
		/// </summary>
		Text,

		/// <summary>
		/// Represents the element is path.
		/// </summary>
		Path,

		/// <summary>
		/// Represents the element is image.
		/// </summary>
		Image,

		/// <summary>
		/// Represents the element is form.
		/// </summary>
		Form,

		/// <summary>
		/// Represents the element is shading.
		/// </summary>
		Shading,

		/// <summary>
		/// Represents the element is group.
		/// </summary>
		Group,

		/// <summary>
		/// Represents the element is mark point.
		/// </summary>
		Mark
	}
}
