namespace SautinSoft.Pdf.Content.Patterns
{
	/// <summary>
	/// Tiling is zero and so the default pattern type.
	/// </summary>
	public enum PdfPatternType
	{
		/// <summary>
		/// Specifies tiling type.
		/// </summary>
		Tiling,

		/// <summary>
		/// Specifies shading type.
		/// </summary>
		Shading
	}
}
