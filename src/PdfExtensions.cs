/*
 * Drawing helpers that add fill, border and clipped-text paths to a PDF content group, for
 * form-field style widgets. Each helper returns without adding anything when its color is missing
 * or its size is not positive. Beveled and inset borders draw two shaded bands just inside the
 * bounds, lighter and darker, swapped when pressed. An optional solid stroke is drawn in the
 * outermost border-width strip. Text is drawn inside a rectangular clip bracketed by a
 * marked-content tag.
 */
using SautinSoft.Pdf;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Marked;
using System;

internal static class PdfExtensions
{
    public static void FillRectangle(this PdfContentGroup group, PdfQuad bounds, PdfColor? color)
    {
        // A null color means no background: no path is added at all.
        if (!color.HasValue)
            return;
        PdfPathContent path = group.Elements.AddPath();
        // PDF coordinates grow upward, so the rectangle is anchored at its bottom-left corner.
        path.AddRectangle(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
        path.Format.Fill.Color = color.Value;
        path.Format.Fill.IsApplied = true;
    }

    public static void FillCircle(this PdfContentGroup group, double centerX, double centerY, double radius, PdfColor? color)
    {
        if (!color.HasValue || radius <= 0.0)
            return;
        PdfPathContent path = group.Elements.AddPath();
        // The radius is used on both axes, so this is a true circle centered on the given point.
        path.AddEllipse(centerX, centerY, radius, radius);
        path.Format.Fill.Color = color.Value;
        path.Format.Fill.IsApplied = true;
    }

    public static void DrawRectangleBorder(this PdfContentGroup group, PdfQuad bounds, PdfBorderStyle style, PdfLineDashPattern dashPattern, PdfColor? borderColor, double borderWidth, bool isPressed, PdfColor? backgroundColor)
    {
        // A zero width or the Unknown style draws nothing. Negative widths are not filtered here.
        if (borderWidth == 0.0 || style == PdfBorderStyle.Unknown)
            return;
        // These two styles draw shaded bands, plus an outer stroke when borderColor is set; the
        // bands are drawn even with no borderColor.
        if (style == PdfBorderStyle.Beveled || style == PdfBorderStyle.Inset)
        {
            PdfColor topLeftColor;
            PdfColor bottomRightColor;
            if (style == PdfBorderStyle.Beveled)
            {
                PdfColor lightColor = PdfColors.White;
                // When the Z call on the background (black if none) returns false, that color is
                // used unchanged. Otherwise PdfColor.Z is built from its three outputs with the
                // third scaled by 0.75, so a third value of 0.8 becomes 0.6.
                PdfColor darkColor = (!(backgroundColor ?? PdfColors.Black).Z(out var first, out var second, out var third)) ? (backgroundColor ?? PdfColors.Black) : PdfColor.Z(first, second, third * 0.75);
                // Pressing swaps the light and dark sides, flipping the raised look.
                if (isPressed)
                {
                    topLeftColor = darkColor;
                    bottomRightColor = lightColor;
                }
                else
                {
                    topLeftColor = lightColor;
                    bottomRightColor = darkColor;
                }
            }
            else
            {
                // In DeviceGray 0 is black and 1 is white: unpressed uses 0.5 on top-left and 0.75
                // on bottom-right, pressed uses black and white.
                topLeftColor = new PdfColor(PdfColorSpace.DeviceGray, isPressed ? 0.0 : 0.5);
                bottomRightColor = new PdfColor(PdfColorSpace.DeviceGray, isPressed ? 1.0 : 0.75);
            }
            // The bands span from one to two border widths inside the edge. With width 2 on bounds
            // 0..100, the band lies between 2 and 4 from each side, leaving 0..2 for the outer
            // stroke.
            double innerOffset = borderWidth * 2.0;
            // This polygon covers the left and top strips between the two insets, joined by
            // diagonals at the bottom-left and top-right corners. The bottom-right path fills the
            // remaining strips along those same diagonals.
            PdfPathContent topLeftPath = group.Elements.AddPath();
            //Top, left path
            topLeftPath.BeginSubpath(bounds.Left + borderWidth, bounds.Bottom + borderWidth).LineTo(bounds.Left + innerOffset, bounds.Bottom + innerOffset).LineTo(bounds.Left + innerOffset, bounds.Top - innerOffset).LineTo(bounds.Right - innerOffset, bounds.Top - innerOffset)
                .LineTo(bounds.Right - borderWidth, bounds.Top - borderWidth)
                .LineTo(bounds.Left + borderWidth, bounds.Top - borderWidth)
                .CloseSubpath();
            topLeftPath.Format.Fill.IsApplied = true;
            topLeftPath.Format.Fill.Color = topLeftColor;
            PdfPathContent bottomRightPath = group.Elements.AddPath();
            //Bottom, right path
            bottomRightPath.BeginSubpath(bounds.Left + borderWidth, bounds.Bottom + borderWidth).LineTo(bounds.Right - borderWidth, bounds.Bottom + borderWidth).LineTo(bounds.Right - borderWidth, bounds.Top - borderWidth).LineTo(bounds.Right - innerOffset, bounds.Top - innerOffset).LineTo(bounds.Right - innerOffset, bounds.Bottom + innerOffset)
                .LineTo(bounds.Left + innerOffset, bounds.Bottom + innerOffset)
                .CloseSubpath();
            bottomRightPath.Format.Fill.IsApplied = true;
            bottomRightPath.Format.Fill.Color = bottomRightColor;
            if (borderColor.HasValue)
            {
                //Central path
                PdfPathContent borderPath = group.Elements.AddPath();
                // Inset by half the width so the centered stroke covers exactly the outer strip;
                // with width 2 the edge sits at 1 and the ink spans 0..2.
                borderPath.AddRectangle(bounds.Left + borderWidth / 2.0, bounds.Bottom + borderWidth / 2.0, bounds.Width - borderWidth, bounds.Height - borderWidth);
                borderPath.Format.Stroke.Width = borderWidth;
                borderPath.Format.Stroke.Color = borderColor.Value;
                borderPath.Format.Stroke.IsApplied = true;
            }
        }
        else if (style == PdfBorderStyle.Underlined)
        {
            // Only the bottom edge is drawn, and only with a border color; without one this style
            // adds nothing.
            if (borderColor.HasValue)
            {
                PdfPathContent underlinePath = group.Elements.AddPath();
                // Raised by half the width so the whole stroke stays inside the bounds.
                double lineY = bounds.Bottom + borderWidth / 2.0;
                underlinePath.BeginSubpath(bounds.Left, lineY);
                underlinePath.LineTo(bounds.Right, lineY);
                underlinePath.Format.Stroke.Width = borderWidth;
                underlinePath.Format.Stroke.Color = borderColor.Value;
                underlinePath.Format.Stroke.IsApplied = true;
            }
        }
        else if (borderColor.HasValue)
        {
            //Border
            PdfPathContent borderPath = group.Elements.AddPath();
            borderPath.AddRectangle(bounds.Left + borderWidth / 2.0, bounds.Bottom + borderWidth / 2.0, bounds.Width - borderWidth, bounds.Height - borderWidth);
            // The caller's dash pattern applies only to the Dashed style; any other style is
            // forced to solid.
            borderPath.Format.Stroke.DashPattern = ((style == PdfBorderStyle.Dashed) ? dashPattern : PdfLineDashPatterns.Solid);
            borderPath.Format.Stroke.Width = borderWidth;
            borderPath.Format.Stroke.Color = borderColor.Value;
            borderPath.Format.Stroke.IsApplied = true;
        }
    }

    public static void DrawCircleBorder(this PdfContentGroup group, double centerX, double centerY, double radius, PdfBorderStyle style, PdfLineDashPattern dashPattern, PdfColor? borderColor, double borderWidth, bool isPressed, PdfColor? backgroundColor)
    {
        // Unlike the rectangle version, a non-positive radius also draws nothing.
        if (borderWidth == 0.0 || radius <= 0.0 || style == PdfBorderStyle.Unknown)
            return;
        if (style == PdfBorderStyle.Beveled || style == PdfBorderStyle.Inset)
        {
            PdfColor upperColor;
            PdfColor lowerColor;
            if (style == PdfBorderStyle.Beveled)
            {
                PdfColor lightColor = PdfColors.White;
                PdfColor darkColor = (!(backgroundColor ?? PdfColors.Black).Z(out var first, out var second, out var third)) ? (backgroundColor ?? PdfColors.Black) : PdfColor.Z(first, second, third * 0.75);
                if (isPressed)
                {
                    upperColor = darkColor;
                    lowerColor = lightColor;
                }
                else
                {
                    upperColor = lightColor;
                    lowerColor = darkColor;
                }
            }
            else
            {
                upperColor = new PdfColor(PdfColorSpace.DeviceGray, isPressed ? 0.0 : 0.5);
                lowerColor = new PdfColor(PdfColorSpace.DeviceGray, isPressed ? 1.0 : 0.75);
            }
            // A stroke of width w centered at r − 1.5w covers r − 2w to r − w, the same band as
            // the rectangle bevel. For r = 10 and w = 2 the arc sits at 7 and covers 6..8.
            double arcRadius = radius - borderWidth * 1.5;
            // The start point at 225° and the end point at 45° are diametrically opposite,
            // splitting the circle along the diagonal from lower-left to upper-right.
            double startX = arcRadius * Math.Cos(Math.PI * 5.0 / 4.0) + centerX;
            double startY = arcRadius * Math.Sin(Math.PI * 5.0 / 4.0) + centerY;
            double endX = arcRadius * Math.Cos(Math.PI / 4.0) + centerX;
            double endY = arcRadius * Math.Sin(Math.PI / 4.0) + centerY;
            //shadows left top UPPER
            PdfPathContent upperArc = group.Elements.AddPath();
            upperArc.BeginSubpath(startX, startY);
            // With opposite endpoints each arc is a half circle; the opposite sweep directions of
            // the two arcs pick the two different halves.
            upperArc.ArcTo(arcRadius, arcRadius, endX, endY, isLargeArc: true, isSweepDirectionClockwise: true, rotationAngle: 0.0);
            upperArc.Format.Stroke.Color = upperColor;
            upperArc.Format.Stroke.Width = borderWidth;
            upperArc.Format.Stroke.IsApplied = true;
            //shadow right bottom LOWER
            PdfPathContent lowerArc = group.Elements.AddPath();
            lowerArc.BeginSubpath(startX, startY);
            lowerArc.ArcTo(arcRadius, arcRadius, endX, endY, isLargeArc: false, isSweepDirectionClockwise: false, rotationAngle: 0.0);
            lowerArc.Format.Stroke.Color = lowerColor;
            lowerArc.Format.Stroke.Width = borderWidth;
            lowerArc.Format.Stroke.IsApplied = true;
            if (borderColor.HasValue)
            {
                // Reuses the variable for the outer stroke: radius r − w/2 puts the ink between r
                // − w and r.
                arcRadius = radius - borderWidth / 2.0;
                PdfPathContent borderPath = group.Elements.AddPath();
                borderPath.AddEllipse(centerX, centerY, arcRadius, arcRadius);
                borderPath.Format.Stroke.Color = borderColor.Value;
                borderPath.Format.Stroke.Width = borderWidth;
                borderPath.Format.Stroke.IsApplied = true;
            }
        }
        else
        {
            // Non-bevel styles draw only an outline, so without a border color nothing is added.
            if (!borderColor.HasValue)
                return;
            // Half-width inset keeps the stroke inside the circle's radius.
            double outlineRadius = radius - borderWidth / 2.0;
            PdfPathContent outlinePath = group.Elements.AddPath();
            outlinePath.AddEllipse(centerX, centerY, outlineRadius, outlineRadius);
            outlinePath.Format.Stroke.Color = borderColor.Value;
            outlinePath.Format.Stroke.DashPattern = ((style == PdfBorderStyle.Dashed) ? dashPattern : PdfLineDashPatterns.Solid);
            outlinePath.Format.Stroke.Width = borderWidth;
            outlinePath.Format.Stroke.IsApplied = true;
        }
    }

    public static void DrawClippedText(this PdfContentGroup group, PdfQuad bounds, string text, PdfFont font, PdfColor color, PdfTextAlignment alignment, double lineHeight, bool wrap)
    {
        // Opens a marked-content section; AddMarkEnd at the end must stay paired with it.
        group.Elements.AddMarkStart(new PdfContentMarkTag(StringLookup.Z(-1718231310)));
        //Limit label text if border limit it
        PdfContentGroup clipGroup = group.Elements.AddGroup();
        PdfPathContent clipPath = clipGroup.Elements.AddPath();
        clipPath.AddRectangle(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
        clipPath.Format.Clip.IsApplied = true;
        //Label text
        using (PdfFormattedText formattedText = new PdfFormattedText())
        {
            formattedText.Font = font;
            formattedText.Color = color;
            formattedText.TextAlignment = alignment;
            formattedText.LineHeight = lineHeight;
            // With wrap, lines break at the box width; without it, 0 is passed and any text past
            // the box is cut off by the clip.
            formattedText.MaxTextWidth = (wrap ? bounds.Width : 0.0);
            formattedText.Append(text);
            // Vertically centered: for a box 30 high and text 12 high, the baseline block starts 9
            // above the bottom. Taller text gets a negative offset and is clipped at both edges;
            // horizontal alignment is left to the formatted text.
            clipGroup.DrawText(formattedText, new PdfPoint(bounds.Left, bounds.Bottom + (bounds.Height - formattedText.Height) / 2.0));
        }
        group.Elements.AddMarkEnd();
    }
}
