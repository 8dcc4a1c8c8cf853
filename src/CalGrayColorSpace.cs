#nullable enable

using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Objects;

/// <summary>
///		Represents a CalGray colour space.
/// </summary>
internal sealed class CalGrayColorSpace : PdfColorSpace
{
	private static readonly double[] defaultDecode;

	#region Constructors, Destructors, Dispose

	/// <summary>
	///		Initializes static data for <see cref="CalGrayColorSpace"/> class.
	/// </summary>
	static CalGrayColorSpace()
	{
		// Decode range 0 to 1 for the single gray component. One array is shared by every
		// instance, so callers must not write to it.
		defaultDecode = new double[] { 0, 1 };
	}

	/// <summary>
	///     Initializes a new instance of <see cref="CalGrayColorSpace" /> class defined by an array.
	/// </summary>
	private CalGrayColorSpace(PdfArray array) : base(array)
	{
	}

	#endregion

	#region Properties

	/// <inheritdoc/>
	/// <remarks>
	///		Returns <see cref="PdfColorSpaceFamily.CalGray"/>.
	/// </remarks>
	public override PdfColorSpaceFamily Family => PdfColorSpaceFamily.CalGray;

	/// <inheritdoc/>
	/// <remarks>
	///		Returns 1.
	/// </remarks>
	public override int ColorantCount => 1;

	/// <inheritdoc/>
	[System.Runtime.CompilerServices.SpecialName]
	internal override double[] DefaultDecode => defaultDecode;

	#endregion

	#region Methods

	/// <inheritdoc/>
	[System.Runtime.CompilerServices.SpecialName]
	internal override PdfColor InitialColor =>
		new PdfColor(this, null, Enumerable.Repeat(0d, ColorantCount).ToArray());

	/// <inheritdoc/>
	internal override bool TryConvertToRgb(double[] values, out double gray, out double gray2, out double gray3)
	{
		// Any value count other than one sets all three outputs to NaN and returns false; two
		// values give NaN, NaN, NaN.
		if (values.Length != ColorantCount)
		{
			gray = gray2 = gray3 = double.NaN;
			return false;
		}

		// The one gray value is copied unchanged into all three channels; 0.5 gives (0.5, 0.5,
		// 0.5).
		gray = values[0];
		gray2 = values[0];
		gray3 = values[0];
		return true;
	}

	/// <summary>
	/// Gets an instance of <see cref="CalGrayColorSpace"/> class for the array.
	/// </summary>
	/// <param name="array">The array that defines the colour space.</param>
	public static CalGrayColorSpace FromArray2(PdfArray array) =>
		PdfObjectExtensions.GetOrCreate(array, () => new CalGrayColorSpace(array));

	#endregion
}
