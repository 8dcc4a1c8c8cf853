namespace SautinSoft.Pdf.Content.Colors
{
	/// <summary>
	///     Describes colour space families shared across PdfColor and related colour space classes.
	/// </summary>
	public enum PdfColorSpaceFamily
	{
		/// <summary>
		///     Specifies that a colour space is a greyscale device.
		/// </summary>
		DeviceGray,

		/// <summary>
		///     Specifies that a colour space is a RGB device.
		/// </summary>
		DeviceRGB,

		/// <summary>
		///     Specifies that a colour space is a CMYK device.
		/// </summary>
		DeviceCMYK,

		/// <summary>
		///     Specifies CalGray colour space.
		/// </summary>

		CalGray,

		/// <summary>
		///     Specifies CalRGB colour space.
		/// </summary>
		CalRGB,

		/// <summary>
		///     Specifies Lab colour space.
		/// </summary>
		Lab,

		/// <summary>
		///     Specifies ICC-based colour space.
		/// </summary>

		ICCBased,

		/// <summary>
		///     Specifies indexed colour space.
		/// </summary>
		Indexed,

		/// <summary>
		///     Specifies pattern colour space.
		/// </summary>
		Pattern,

		/// <summary>
		///     Specifies Separation colour space.
		/// </summary>
		Separation,

		/// <summary>
		///     Specifies DeviceN colour space.
		/// </summary>
		DeviceN,

		/// <summary>
		///     Specifies Pantone colour space.
		/// </summary>
		Pantone
	}
}
