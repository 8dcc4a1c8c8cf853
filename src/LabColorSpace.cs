/*
 * Reads a PDF Lab colour space from its array and converts L*a*b* values to RGB through CIE XYZ
 * scaled by the white point. White point, black point and range come from the dictionary at index
 * 1, with static defaults when the last two are absent.
 */
using System;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;

internal sealed class LabColorSpace : PdfColorSpace
{
	private static readonly double[] DefaultRange;

	private static readonly double[] DefaultBlackPoint;

	private LabColorSpace(PdfArray array)
		: base(array)
	{
	}

	static LabColorSpace()
	{
		// Default a and b bounds in the order a minimum, a maximum, b minimum, b maximum; this one
		// array is returned to every caller without a Range entry.
		DefaultRange = new double[4] { -100d, 100d, -100d, 100d };
		DefaultBlackPoint = new double[3];
	}

	/// <summary>
	/// Cubes values at or above the threshold and uses a linear segment below it; at the threshold
	/// both branches give about 0.00886, so the curve has no jump.
	/// </summary>
	private static double InverseFunction(double value)
	{
		if (value >= 0.20689655172413793)
		{
			return value * value * value;
		}
		return 0.12841854934601665 * (value - 0.13793103448275862);
	}

	public override PdfColorSpaceFamily Family
	{
		get
		{
			return PdfColorSpaceFamily.Lab;
		}
	}

	private PdfDictionary GetDictionary()
	{
		return (PdfDictionary)ObjectEnumerations.GetResolvedItem(PdfObjectExtensions.GetArray((PdfObject)this), 1, new PdfBasicObjectType[1] { PdfBasicObjectType.Dictionary });
	}

	public override int ColorantCount
	{
		get
		{
			return 3;
		}
	}

	public double[] GetWhitePoint()
	{
		return Enumerable.ToArray<double>(Enumerable.Select<PdfBasicObject, double>((System.Collections.Generic.IEnumerable<PdfBasicObject>)(PdfArray)DictionaryChain.GetEntryResolved(GetDictionary(), PdfName.WhitePoint, new PdfBasicObjectType[1] { PdfBasicObjectType.Array }), (PdfBasicObject item) => ((PdfNumber)item).Value));
	}

	public double[] GetBlackPoint()
	{
		PdfArray array = DictionaryChain.GetEntryResolved(GetDictionary(), PdfName.BlackPoint, true, new PdfBasicObjectType[1] { PdfBasicObjectType.Array }) as PdfArray;
		// When no array comes back, the shared default of three zeros is returned.
		if (array != null)
		{
			return Enumerable.ToArray<double>(Enumerable.Select<PdfBasicObject, double>((System.Collections.Generic.IEnumerable<PdfBasicObject>)array, (PdfBasicObject item) => ((PdfNumber)item).Value));
		}
		return DefaultBlackPoint;
	}

	public double[] GetRange()
	{
		PdfArray array = DictionaryChain.GetEntryResolved(GetDictionary(), PdfName.Range, true, new PdfBasicObjectType[1] { PdfBasicObjectType.Array }) as PdfArray;
		if (array != null)
		{
			return Enumerable.ToArray<double>(Enumerable.Select<PdfBasicObject, double>((System.Collections.Generic.IEnumerable<PdfBasicObject>)array, (PdfBasicObject item) => ((PdfNumber)item).Value));
		}
		return DefaultRange;
	}

	internal override bool TryConvertToRgb(double[] values, out double red, out double green, out double blue)
	{
		double lightness = values[0];
		double a = values[1];
		double b = values[2];
		// Worked case: L=100, a=b=0 gives fy=fx=fz=1, each inverse is 1, so XYZ equals the white
		// point; L=0 gives fy=16/116, so the linear branch yields 0 and the result is black.
		double fy = (lightness + 16.0) / 116.0;
		double fx = fy + a / 500.0;
		double fz = fy - b / 200.0;
		double x = GetWhitePoint()[0] * InverseFunction(fx);
		double y = GetWhitePoint()[1] * InverseFunction(fy);
		double z = GetWhitePoint()[2] * InverseFunction(fz);
		// A 3x3 matrix with a per-channel scale maps XYZ to linear RGB; each channel is then
		// clamped to 0..1 and square-rooted, and every input reports success.
		red = (3.240449 * x + -1.537136 * y + -0.498531 * z) * 0.830026;
		green = (-0.969265 * x + 1.876011 * y + 0.041556 * z) * 1.05452;
		blue = (0.055643 * x + -0.204026 * y + 1.057229 * z) * 1.1003;
		red = Math.Sqrt(PdfFunction.Clamp(red, 0.0, 1.0));
		green = Math.Sqrt(PdfFunction.Clamp(green, 0.0, 1.0));
		blue = Math.Sqrt(PdfFunction.Clamp(blue, 0.0, 1.0));
		return true;
	}

	internal override PdfColor InitialColor => CreateInitialColor();

	private PdfColor CreateInitialColor()
	{
		double[] values = Enumerable.ToArray<double>(Enumerable.Repeat<double>(0.0, ColorantCount));
		return new PdfColor((PdfColorSpace)this, (PdfPattern)null, values);
	}

	internal override double[] DefaultDecode => GetDecodeArray();

	private double[] GetDecodeArray()
	{
		double[] second = GetRange();
		// Lightness decodes over 0 to 100, followed by the Range values.
		return Enumerable.ToArray<double>(Enumerable.Concat<double>((System.Collections.Generic.IEnumerable<double>)new double[2] { 0.0, 100.0 }, (System.Collections.Generic.IEnumerable<double>)second));
	}

	public static LabColorSpace Create(PdfArray array)
	{
		return PdfObjectExtensions.GetOrCreate<LabColorSpace>((PdfBasicCollection)array, () => new LabColorSpace(array));
	}
}
