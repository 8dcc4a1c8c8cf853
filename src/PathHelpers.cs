/*
 * Extension methods translate SautinSoft.Pdf values into SkiaSharp equivalents for drawing: font
 * properties, matrices, points, paths, fill rules, colors, stroke settings and bitmaps. Each
 * method is stateless apart from two static tables backing the font weight and stretch
 * conversions. Paths are rebuilt contour by contour. Colors pass through RGB components that are
 * scaled by 255.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SkiaSharp;

internal static partial class PathHelpers
{

	public static SKFontStyleWeight ToSkiaWeight(this PdfFontWeight weight)
	{
		// Dictionary indexer: a weight without an entry in WeightMap throws KeyNotFoundException.
		return PathHelpers.WeightMap[weight];
	}

	public static SKFontStyleWidth ToSkiaWidth(this PdfFontStretch stretch)
	{
		return PathHelpers.StretchMap[stretch];
	}

	public static SKFontStyleSlant ToSkiaSlant(this PdfFontStyle style)
	{
		// Only Oblique and Italic are slanted; every other style maps to Upright.
		if (style == PdfFontStyle.Oblique)
		{
			return SKFontStyleSlant.Oblique;
		}
		if (style != PdfFontStyle.Italic)
		{
			return SKFontStyleSlant.Upright;
		}
		return SKFontStyleSlant.Italic;
	}

	public static SKMatrix ToSkiaMatrix(this PdfMatrix matrix)
	{
		// PDF matrices use row vectors, so M21 fills Skia's skewX slot and M12 skewY. A point (x,
		// y) maps to x' = M11·x + M21·y + OffsetX and y' = M12·x + M22·y + OffsetY, with no
		// perspective.
		return new SKMatrix((float)matrix.M11, (float)matrix.M21, (float)matrix.OffsetX, (float)matrix.M12, (float)matrix.M22, (float)matrix.OffsetY, 0f, 0f, 1f);
	}

	public static SKPoint ToSkiaPoint(this PdfPoint point)
	{
		return new SKPoint((float)point.X, (float)point.Y);
	}

	public static SKPath ToSkiaPath(this PdfPathContent content)
	{
		SKPath sKPath = new SKPath();
		foreach (PdfSubpath subpath in content.Subpaths)
		{
			sKPath.MoveTo(subpath.StartPoint.ToSkiaPoint());
			foreach (PdfLineSegment segment in subpath.Segments)
			{
				// Straight segments become lines; any other segment becomes a cubic Bézier through
				// its two control points.
				if (segment.IsStraight)
				{
					sKPath.LineTo(segment.EndPoint.ToSkiaPoint());
				}
				else
				{
					sKPath.CubicTo(segment.ControlPoint1.ToSkiaPoint(), segment.ControlPoint2.ToSkiaPoint(), segment.EndPoint.ToSkiaPoint());
				}
			}
			if (subpath.IsClosed)
			{
				sKPath.Close();
			}
		}
		return sKPath;
	}

	public static SKPath QuadToSkiaPath(this PdfQuad quad)
	{
		SKPath sKPath = new SKPath();
		sKPath.MoveTo((float)quad.Point0.X, (float)quad.Point0.Y);
		sKPath.LineTo((float)quad.Point1.X, (float)quad.Point1.Y);
		sKPath.LineTo((float)quad.Point2.X, (float)quad.Point2.Y);
		sKPath.LineTo((float)quad.Point3.X, (float)quad.Point3.Y);
		sKPath.Close();
		return sKPath;
	}

	public static SKPath PointsToSkiaPath(this PdfPoint[] points, bool close)
	{
		SKPath sKPath = new SKPath();
		// An empty array yields an empty path, and a single point only a MoveTo.
		if (points.Length != 0)
		{
			sKPath.MoveTo((float)points[0].X, (float)points[0].Y);
			for (int i = 1; i < points.Length; i++)
			{
				sKPath.LineTo((float)points[i].X, (float)points[i].Y);
			}
			if (close)
			{
				sKPath.Close();
			}
		}
		return sKPath;
	}

	public static SKPath PolylinesToSkiaPath(this IEnumerable<PdfPoint[]> polylines, bool close)
	{
		SKPath sKPath = new SKPath();
		foreach (PdfPoint[] item in polylines)
		{
			// Each polyline is built as its own path and appended, so each stays a separate
			// contour and close applies to each one.
			sKPath.AddPath(item.PointsToSkiaPath(close));
		}
		return sKPath;
	}

	public static PdfPoint ToPdfPoint(this SKPoint point)
	{
		return new PdfPoint(point.X, point.Y);
	}

	public static SKPathFillType ToSkiaFillType(this PdfFillRule fillRule)
	{
		// The default PdfFillRule value maps to nonzero winding; any other value to even-odd.
		if (fillRule != default(PdfFillRule))
		{
			return SKPathFillType.EvenOdd;
		}
		return SKPathFillType.Winding;
	}

	public static SKColor ToSkiaColor(this PdfColorSpace colorSpace, double[] components, double alpha)
	{
		double num;
		double num2;
		double num3;
		if (!colorSpace.TryConvertToRgb(components, out num, out num2, out num3))
		{
			return SKColor.Empty;
		}
		// Channels are scaled by 255 and truncated by the byte cast, e.g. 0.5 becomes 127; a
		// failed conversion returns SKColor.Empty.
		return new SKColor((byte)(255.0 * num), (byte)(255.0 * num2), (byte)(255.0 * num3), (byte)(alpha * 255.0));
	}

	public static SKColor ToSkiaColor(this PdfColor color, double alpha)
	{
		double num;
		double num2;
		double num3;
		if (!color.TryGetRgb(out num, out num2, out num3))
		{
			return SKColor.Empty;
		}
		return new SKColor((byte)(255.0 * num), (byte)(255.0 * num2), (byte)(255.0 * num3), (byte)(alpha * 255.0));
	}

	public static void ApplyStroke(this SKPaint paint, double width, PdfLineCap lineCap, PdfLineJoin lineJoin, double miterLimit, PdfLineDashPattern dashPattern, bool autohinted)
	{
		paint.StrokeWidth = (float)width;
		// Cap and join values outside the listed cases leave the paint's current setting
		// unchanged.
		switch (lineCap)
		{
		case PdfLineCap.Butt:
			paint.StrokeCap = SKStrokeCap.Butt;
			break;
		case PdfLineCap.Round:
			paint.StrokeCap = SKStrokeCap.Round;
			break;
		case PdfLineCap.Square:
			paint.StrokeCap = SKStrokeCap.Square;
			break;
		}
		switch (lineJoin)
		{
		case PdfLineJoin.Miter:
			paint.StrokeJoin = SKStrokeJoin.Miter;
			break;
		case PdfLineJoin.Round:
			paint.StrokeJoin = SKStrokeJoin.Round;
			break;
		case PdfLineJoin.Bevel:
			paint.StrokeJoin = SKStrokeJoin.Bevel;
			break;
		}
		paint.StrokeMiter = (float)miterLimit;
		if (!dashPattern.IsEmpty())
		{
			float[] array;
			// An odd-length dash array gets its last entry repeated to make the count even, e.g.
			// [3, 2, 1] becomes [3, 2, 1, 1]. An empty pattern leaves PathEffect untouched.
			if (dashPattern.Array.Count % 2 != 0)
			{
				List<float> list = (from n in dashPattern.Array
					select (float)n).ToList<float>();
				list.Add((float)dashPattern.Array.Last<double>());
				array = list.ToArray();
			}
			else
			{
                array = (from n in dashPattern.Array select (float)n).ToArray<float>();
            }
			paint.PathEffect = SKPathEffect.CreateDash(array, (float)dashPattern.Phase);
		}
		paint.IsAutohinted = autohinted;
	}

	public static SKBitmap ToBitmap(this BitmapSource bitmap)
	{
		// Checked in order: u() gives an opaque 8-bit gray bitmap, then Z() gives RGBA with
		// unpremultiplied alpha, else RGB with an unused fourth byte.
		if (bitmap.u())
		{
			return BitmapFactory.Z(bitmap.iea(), bitmap.idy(), bitmap.ieb(), SKColorType.Gray8, SKAlphaType.Opaque);
		}
		if (bitmap.Z())
		{
			return BitmapFactory.Z(bitmap.iea(), bitmap.idy(), bitmap.ieb(), SKColorType.Rgba8888, SKAlphaType.Unpremul);
		}
		return BitmapFactory.Z(bitmap.iea(), bitmap.idy(), bitmap.ieb(), SKColorType.Rgb888x, SKAlphaType.Unpremul);
	}

	/// <summary>
	/// Backs ToSkiaWeight, mapping nine named weights one to one.
	/// </summary>
	private static readonly Dictionary<PdfFontWeight, SKFontStyleWeight> WeightMap = new Dictionary<PdfFontWeight, SKFontStyleWeight>
	{
		{
			PdfFontWeight.Thin,
			SKFontStyleWeight.Thin
		},
		{
			PdfFontWeight.ExtraLight,
			SKFontStyleWeight.ExtraLight
		},
		{
			PdfFontWeight.Light,
			SKFontStyleWeight.Light
		},
		{
			PdfFontWeight.Normal,
			SKFontStyleWeight.Normal
		},
		{
			PdfFontWeight.Medium,
			SKFontStyleWeight.Medium
		},
		{
			PdfFontWeight.SemiBold,
			SKFontStyleWeight.SemiBold
		},
		{
			PdfFontWeight.Bold,
			SKFontStyleWeight.Bold
		},
		{
			PdfFontWeight.ExtraBold,
			SKFontStyleWeight.ExtraBold
		},
		{
			PdfFontWeight.Black,
			SKFontStyleWeight.Black
		}
	};

	/// <summary>
	/// Backs ToSkiaWidth, mapping nine named stretches one to one onto Skia widths.
	/// </summary>
	private static readonly Dictionary<PdfFontStretch, SKFontStyleWidth> StretchMap = new Dictionary<PdfFontStretch, SKFontStyleWidth>
	{
		{
			PdfFontStretch.UltraCondensed,
			SKFontStyleWidth.UltraCondensed
		},
		{
			PdfFontStretch.ExtraCondensed,
			SKFontStyleWidth.ExtraCondensed
		},
		{
			PdfFontStretch.Condensed,
			SKFontStyleWidth.Condensed
		},
		{
			PdfFontStretch.SemiCondensed,
			SKFontStyleWidth.SemiCondensed
		},
		{
			PdfFontStretch.Normal,
			SKFontStyleWidth.Normal
		},
		{
			PdfFontStretch.SemiExpanded,
			SKFontStyleWidth.SemiExpanded
		},
		{
			PdfFontStretch.Expanded,
			SKFontStyleWidth.Expanded
		},
		{
			PdfFontStretch.ExtraExpanded,
			SKFontStyleWidth.ExtraExpanded
		},
		{
			PdfFontStretch.UltraExpanded,
			SKFontStyleWidth.UltraExpanded
		}
	};
}
