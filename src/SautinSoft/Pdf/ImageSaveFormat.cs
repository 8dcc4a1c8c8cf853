namespace SautinSoft.Pdf
{
	/// <summary>
	///     Defines an enumeration of available image save formats for saving of result image renders.
	/// </summary>
	public enum ImageSaveFormat
	{
		/// <summary>
		///     Defines that the image should be saved in a '*.bmp' image format.
		/// </summary>
		Bmp,

		/// <summary>
		///     Defines that the image should be saved in a '*.gif' image format.
		/// </summary>
		Gif,

		/// <summary>
		///     Defines that the image should be saved in a '*.jpeg' image format.
		/// </summary>
		Jpeg,

		/// <summary>
		///     Defines that the image should be saved in a '*.png' image format.
		/// </summary>
		Png,

		/// <summary>
		///     Defines that the image should be saved in a '*.tiff' image format.
		/// </summary>
		Tiff,

		/// <summary>
		///     Defines that the image should be saved in a '*.wmp' image format.
		/// </summary>
		Wmp
	}
}
