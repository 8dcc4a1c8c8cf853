namespace SautinSoft.Pdf.Content.Colors;

using System;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Represents color spaces in a PDF file.
/// </summary>
public abstract partial class PdfColorSpace : PdfContentResource
{
    private static readonly PdfColorSpace _DeviceGray;
    private static readonly PdfColorSpace _DeviceRGB;
    private static readonly PdfColorSpace _DeviceCMYK;
    private static readonly PdfColorSpace _Pattern;

    #region Constructors

    /// <summary>
    /// These four instances are shared. FromArray and FromName return them for parameterless
    /// families, so reference comparison identifies them.
    /// </summary>
    static PdfColorSpace()
    {
        _DeviceGray = new DeviceGrayColorSpace();
        _DeviceRGB = new DeviceRgbColorSpace();
        _DeviceCMYK = new CmykColorSpace();
        _Pattern = new PatternColorSpace();
    }

    internal PdfColorSpace(PdfArray _) : base(_)
    {
    }

    #endregion

    #region Type-Specific Properties

    /// <summary>
    /// Gets the family of the color space.
    /// </summary>
    public abstract PdfColorSpaceFamily Family { get; }

    /// <summary>
    /// Gets the number of color components.
    /// </summary>
    public abstract int ColorantCount { get; }

    /// <summary>
    /// The color that a CS or cs operator selecting this space sets.
    /// </summary>
    internal abstract PdfColor InitialColor { get; }

    /// <summary>
    /// The Decode array of an image in this space when the image has none: one pair per component.
    /// </summary>
    internal abstract double[] DefaultDecode { get; }

    /// <summary>
    /// Gets the <b>DeviceGray</b> color space.
    /// </summary>
    public static PdfColorSpace DeviceGray => _DeviceGray;

    /// <summary>
    /// Gets the <b>DeviceRGB</b> color space.
    /// </summary>
    public static PdfColorSpace DeviceRGB => _DeviceRGB;

    /// <summary>
    /// Gets the <b>DeviceCMYK</b> color space.
    /// </summary>
    public static PdfColorSpace DeviceCMYK => _DeviceCMYK;

    /// <summary>
    /// Gets the <b>Pattern</b> color space.
    /// </summary>
    /// <remarks>This is a <b>special color space</b>. It can be used in C<i>x</i>sh&#160;and&#160;<b>[ C<i>x</i>sh</b>&#160;] operators only.</remarks>
    public static PdfColorSpace Pattern => _Pattern;

    /// <summary>
    /// Color spaces without an override report failure and set all three outputs to NaN.
    /// </summary>
    internal virtual bool TryConvertToRgb(double[] components, out double red, out double green, out double blue)
    {
        red = green = blue = double.NaN;

        return false;
    }

    #endregion

    #region Overrides

    /// <summary>
    /// The name of the color space.
    /// </summary>
    public override string ToString()
    {
        return this.Family.ToString();
    }

    /// <summary>
    /// Equality is not supported for this type. Use <see cref="Object.ReferenceEquals(object?, object?)"/> instead.
    /// </summary>
    public sealed override bool Equals(object? obj)
    {
        return base.Equals(obj);
    }

    /// <summary>
    /// Hash code is not supported for this type.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return base.GetHashCode();
    }

    #endregion

    #region Factory Methods

    /// <summary>
    /// Returns a color space from an array.
    /// </summary>
    /// <param name="array">A color space array.</param>
    /// <returns>A <see cref="PdfColorSpace"/> object.</returns>
    public static PdfColorSpace? FromArray(PdfArray array)
    {
        if (array == null)
            throw new ArgumentNullException(nameof(array));

        // A missing or non-name first element becomes None, which matches no family, so the result
        // is null.
        PdfName firstName = ObjectEnumerations.GetItemOrDefault<PdfName>(array, 0, PdfName.None);
        // For the device families, any further array elements are ignored.
        if (firstName.Equals(PdfName.DeviceGray))
            return DeviceGray;

        if (firstName.Equals(PdfName.DeviceRGB))
            return DeviceRGB;

        if (firstName.Equals(PdfName.DeviceCMYK))
            return DeviceCMYK;

        // Only a one-element Pattern array maps to the shared instance. A Pattern array with more
        // elements falls through to CreatePattern below, so this check must stay before that one.
        if (firstName.Equals(PdfName.Pattern) && array.Count == 1)
            return Pattern;

        if (firstName.Equals(PdfName.CalGray))
            return CalGrayColorSpace.FromArray2(array);

        if (firstName.Equals(PdfName.CalRGB))
            return CalRgbColorSpace.FromArray(array);

        if (firstName.Equals(PdfName.Lab))
            return LabColorSpace.Create(array);

        if (firstName.Equals(PdfName.ICCBased))
            return IccColorSpace.CreateIccBased(array);

        if (firstName.Equals(PdfName.Pattern))
            return PatternColorSpace.CreatePattern(array);

        if (firstName.Equals(PdfName.Indexed))
            return IndexedColorSpace.Create(array);

        if (firstName.Equals(PdfName.Separation))
            return SeparationColorSpace.Create(array);

        if (firstName.Equals(PdfName.DeviceN))
            return DeviceNColorSpace.CreateDeviceN(array);

        // An unrecognised family returns null rather than throwing.
        return null;
    }

    /// <summary>
    /// Only parameterless families resolve from a bare name. Any other name gives null.
    /// </summary>
    internal static PdfColorSpace? FromName(PdfName name)
    {
        if (name == null)
            throw new ArgumentNullException(nameof(name));

        if (name.Equals(PdfName.DeviceGray))
            return DeviceGray;

        if (name.Equals(PdfName.DeviceRGB))
            return DeviceRGB;

        if (name.Equals(PdfName.DeviceCMYK))
            return DeviceCMYK;

        if (name.Equals(PdfName.Pattern))
            return Pattern;

        return null;
    }

    #endregion
}
