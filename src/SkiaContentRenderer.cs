/*
 * Walks a PDF content group as a visitor and turns the visible text glyphs, images, filled and
 * stroked paths and shadings into positioned objects. Render builds the renderer, pushes a root
 * clip region and hands it to the group's Accept, which calls the Visit methods in content order.
 * A stack of clip polygons is shared by all Visit methods: groups and forms push a copy and pop it
 * again, while clipping paths and text narrow the top entry in place. Glyph outlines from clipping
 * text modes are held back and applied before the next non-clipping operation. Every emitted
 * object takes the next value of one counter as its id, so ids follow visiting order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;
using SkiaSharp;

internal sealed class SkiaContentRenderer : IContentRenderer
{
    /// <summary>
    /// One clipper is reused by every method, so each use starts with Clear and no clipper state
    /// carries over between calls.
    /// </summary>
    private readonly PathClipper _clipper;
    /// <summary>
    /// The top entry is the current visible region as device-space polylines. Render pushes the
    /// root entry before any Visit runs, so Peek and Pop always have an entry to work on.
    /// </summary>
    private readonly Stack<List<PdfPoint[]>> _clipStack;
    private readonly Func<PdfBasicFont, FontDescriptor3> _fontDescriptorProvider;
    private readonly PatternShaderCache _shaderCache;
    /// <summary>
    /// These four flags only decide what gets emitted. Clipping from paths and clipping text is
    /// still tracked when they are false, so later content is clipped correctly.
    /// </summary>
    private readonly bool _isText;
    private readonly bool _isImage;
    private readonly bool _isPath;
    private readonly bool _isInvisibleText;
    /// <summary>
    /// Outlines of glyphs drawn in a clipping text mode. Null means no text clip is pending;
    /// otherwise ApplyPendingTextClip intersects them with the clip and resets this to null.
    /// </summary>
    private List<PdfPoint[]> _textClipPath;
    /// <summary>
    /// Next id for an emitted object. It starts at 1 and is post-incremented by each emitter, so a
    /// later id means the object was visited later.
    /// </summary>
    private uint _root;
    /// <summary>
    /// Text objects whose rounded baseline angle is exactly 0, 90 or 270 degrees go to these three
    /// collections. Glyphs at any other angle are grouped into text blocks in the text layer.
    /// </summary>
    private readonly ShapeCollection _horizontalLines;
    private readonly ShapeCollection _rotated90Lines;
    private readonly ShapeCollection _rotated270Lines;
    private readonly ObjectLayer _pathLayer;
    private readonly ObjectLayer _imageLayer;
    private readonly ObjectLayer _textLayer;

    private SkiaContentRenderer(bool isText, bool isImage, bool isPath, bool isInvisibleText, PatternShaderCache shaderCache, Func<PdfBasicFont, FontDescriptor3> fontDescriptorProvider)
    {
        _isText = isText;
        _isImage = isImage;
        _isPath = isPath;
        _isInvisibleText = isInvisibleText;
        _shaderCache = shaderCache;
        _fontDescriptorProvider = fontDescriptorProvider ?? new Func<PdfBasicFont, FontDescriptor3>(GetDefaultFontDescriptor);
        _clipper = new PathClipper();
        _clipStack = new Stack<List<PdfPoint[]>>();
        _root = 1;
        _horizontalLines = new ShapeCollection();
        _rotated90Lines = new ShapeCollection();
        _rotated270Lines = new ShapeCollection();
        _textLayer = new ObjectLayer();
        _pathLayer = new ObjectLayer();
        _imageLayer = new ObjectLayer();
    }

    public ShapeCollection GetHorizontalLines() { return _horizontalLines; }
    public ShapeCollection GetRotated90Lines() { return _rotated90Lines; }
    public ShapeCollection GetRotated270Lines() { return _rotated270Lines; }
    public ObjectLayer GetPathLayer() { return _pathLayer; }
    public ObjectLayer GetImageLayer() { return _imageLayer; }
    public ObjectLayer GetTextLayer() { return _textLayer; }

    /// <summary>
    /// Copies the list and every contour array. IntersectClip clears and refills the top list in
    /// place, so the saved entry below must not share that list with the new top.
    /// </summary>
    private void PushClip()
    {
        _clipStack.Push(_clipStack.Peek().Select(contour => (PdfPoint[])contour.Clone()).ToList());
    }

    private void PopClip()
    {
        _clipStack.Pop();
    }

    private List<PdfPoint[]> CurrentClip()
    {
        return _clipStack.Peek();
    }

    /// <summary>
    /// Replaces the current clip, in place, with its intersection with the given contours.
    /// Coordinates are multiplied by 10000 and truncated to long, so detail finer than 0.0001 units
    /// is lost. Contours with fewer than two points are skipped. The list is cleared before
    /// Execute, so if Execute returns false the current clip stays empty and nothing drawn
    /// afterwards passes the clip. The new contours use the given fill rule; the existing clip uses
    /// Positive.
    /// </summary>
    private void IntersectClip(PdfFillRule rule, IEnumerable<PdfPoint[]> contours)
    {
        _clipper.Clear();
        var current = CurrentClip();
        foreach (var contour in current)
            _clipper.AddPath(contour.Select(v => new ScaledPoint((long)(v.X * 10000), (long)(v.Y * 10000))).ToList(), ClipPolygonType.Clip);
        foreach (var contour in contours.Where(c => c.Length > 1))
            _clipper.AddPath(contour.Select(v => new ScaledPoint((long)(v.X * 10000), (long)(v.Y * 10000))).ToList(), ClipPolygonType.Subject);
        current.Clear();

        var result = new List<ClipPolygon>();
        if (!_clipper.Execute(ClipOperation.Intersection, result, rule == PdfFillRule.EvenOdd ? PolyFillType.EvenOdd : PolyFillType.NonZero, PolyFillType.Positive))
            return;
        foreach (var polygon in result)
            current.Add(PathFlattener.ToPoints(polygon));
    }

    /// <summary>
    /// Pushes the given contour as a new list without copying. Render uses this for the first stack
    /// entry.
    /// </summary>
    private void PushRootClip(PdfPoint[] contour)
    {
        _clipStack.Push(new List<PdfPoint[]> { contour });
    }

    /// <summary>
    /// Every Visit except text in a clipping mode calls this first. Consecutive clipping text runs
    /// therefore pile their glyph outlines into one set, and that set clips only the content that
    /// comes after them. Even-odd is used for the combined outlines.
    /// </summary>
    private void ApplyPendingTextClip()
    {
        if (_textClipPath != null)
        {
            IntersectClip(PdfFillRule.EvenOdd, _textClipPath);
            _textClipPath = null;
        }
    }

    /// <summary>
    /// Draws the shader into a bitmap that covers the bounding box of the contours, clipped to
    /// those contours, and adds the bitmap to the image layer at that box with the next id. If
    /// either pixel size is zero, nothing is emitted.
    /// </summary>
    private void FillWithShader(SKShader shader, IEnumerable<PdfPoint[]> contours, PdfMatrix matrix, bool antiAlias)
    {
        using (var paint = new SKPaint())
        {
            paint.IsAntialias = antiAlias;
            paint.Shader = shader;

            var bounds = PathFlattener.GetBounds(contours).GetValueOrDefault();
            int width = (int)PathFlattener.ToPixelSize(bounds.Width, 200);
            int height = (int)PathFlattener.ToPixelSize(bounds.Height, 200);
            if (width == 0 || height == 0)
                return;

            using (var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul))
            {
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.Transparent);
                    // toBitmap moves the box's bottom-left corner to the origin, scales the box to
                    // the pixel size and flips y so that up in PDF becomes down in the bitmap.
                    // Example: with bounds left 100, bottom 50, width 20, height 10 and a 40 by 20
                    // bitmap, point (100,50) maps to pixel (0,20) and point (120,60) maps to
                    // (40,0).
                    var toBitmap = new PdfMatrix(width / bounds.Width, 0, 0, -height / bounds.Height, 0, height);
                    toBitmap = PdfMatrix.CreateTranslation(-bounds.Left, -bounds.Bottom) * toBitmap;
                    canvas.ClipPath(PathHelpers.PolylinesToSkiaPath(PathFlattener.Transform(contours, toBitmap), true), SKClipOperation.Intersect, false);
                    // The shader is drawn through matrix first and then toBitmap, so shader space
                    // lines up with the device space of the contours.
                    canvas.SetMatrix(PathHelpers.ToSkiaMatrix(matrix * toBitmap));
                    canvas.DrawPaint(paint);
                }

                var layer = GetImageLayer();
                var holder = new ContextHolder(new BitmapSource(bitmap.Bytes, bitmap.Width, bitmap.Height, true, false, null));
                holder.SetLeft(bounds.Left);
                holder.SetRight(bounds.Right);
                holder.SetBottom(bounds.Bottom);
                holder.SetTop(bounds.Top);
                holder.SetId(_root++);
                layer.Add(holder);
            }
        }
    }

    /// <summary>
    /// Start of a group: the group works on its own copy of the clip. A pending text clip is
    /// applied first, so it lands in the outer clip and not in the group's copy.
    /// </summary>
    void IContentRenderer.Visit(PdfContentGroup group)
    {
        ApplyPendingTextClip();
        PushClip();
    }

    /// <summary>
    /// End of a group: the pending text clip is applied to the group's copy and then dropped
    /// together with it when the copy is popped.
    /// </summary>
    void IContentRenderer.Visit()
    {
        ApplyPendingTextClip();
        PopClip();
    }

    /// <summary>
    /// Handles one text run, glyph by glyph, while tm moves along the baseline. Each glyph with a
    /// positive advance may add its outline to the pending text clip and, if text output is on, may
    /// be emitted as a text object. Every glyph then moves tm by its advance. A numeric item in an
    /// array moves tm without drawing anything.
    /// </summary>
    void IContentRenderer.Visit(PdfTextContent ctx, PdfMatrix tm)
    {
        // In a clipping mode the pending outlines are kept, so the outlines of this run join those
        // from earlier clipping runs.
        if (!ctx.Format.Text.IsClipped)
            ApplyPendingTextClip();

        var font = ctx.Format.Text.GetFont(out double fontSize);
        if (font == null)
            return;

        var encoded = ctx.EncodedText.GetStringOrArray();
        // The encoded text is either one string or an array that mixes strings with numeric
        // position adjustments.
        IEnumerable<PdfBasicObject> items = encoded is PdfString single
            ? new PdfBasicObject[] { single }
            : (IEnumerable<PdfBasicObject>)(PdfArray)encoded;

        double totalAdvance = 0.0;
        foreach (var item in items)
        {
            if (item is PdfString s)
            {
                foreach (var glyph in font.DecodeGlyphs(s))
                {
                    double wordSpacing = glyph.IsWordSpace() ? ctx.Format.Text.WordSpacing : 0;
                    if (glyph.GetAdvance() > 0)
                    {
                        var m = tm;
                        // After this scale, the unit square from (0,0) to (1,1) covers the glyph's
                        // advance box at font size. Example: advance 0.5, font size 12 and
                        // horizontal scaling 1 give an x scale of 6 and a y scale of 12.
                        m.Scale(glyph.GetAdvance() * fontSize * ctx.Format.Text.HorizontalScaling, fontSize, 0, 0);

                        // Type3 glyphs are skipped here, because their outlines are taken from a
                        // Skia typeface found through the font's descriptor. A null typeface or an
                        // empty glyph path adds nothing.
                        if (!(font is Type3Font) && ctx.Format.Text.IsClipped)
                        {
                            var typeface = _shaderCache.GetTypeface(font.GetFontData().GetDescriptor());
                            if (typeface != null)
                            {
                                using (var skFont = new SKFont(typeface, 1f, 1f, 0f))
                                {
                                    var glyphPath = skFont.GetGlyphPath((ushort)glyph.GetCode());
                                    if (glyphPath != null && !glyphPath.IsEmpty)
                                    {
                                        var mm = m;
                                        // The y factor of -1 turns Skia's downward y axis into the
                                        // upward PDF axis. The x factor is the advance divided by
                                        // the descriptor's glyph width. When the width is missing
                                        // it defaults to the advance, which makes the factor 1.
                                        mm.Scale(glyph.GetAdvance() / font.GetFontData().GetDescriptor().GetGlyphWidth(glyph.GetCode()).GetValueOrDefault(glyph.GetAdvance()), -1.0, 0, 0);
                                        if (_textClipPath == null)
                                            _textClipPath = new List<PdfPoint[]>();
                                        _textClipPath.AddRange(PathHelpers.ToPdfPolylines(glyphPath, mm));
                                    }
                                }
                            }
                        }

                        if (_isText)
                        {
                            if (ctx.Format.Text.IsStroked || ctx.Format.Text.IsFilled || _isInvisibleText)
                            {
                                // Only glyphs that carry some character at or above space, or a
                                // character id, are emitted. Others still move the text position
                                // further down in the loop.
                                if (glyph.GetText().Any(ch => ch >= ' ') || glyph.GetCharacterId().HasValue)
                                {
                                    var descriptor = _fontDescriptorProvider(font);
                                    double lineHeight = descriptor.GetAscent() + descriptor.GetDescent();
                                    var origin = m.Transform(new PdfPoint(0, 0));
                                    var end = m.Transform(new PdfPoint(1, 0));

                                    // Visibility test: the quad from the baseline up to the
                                    // ascent, across the glyph's advance, is intersected with the
                                    // current clip. The glyph is emitted only when some part of
                                    // that quad is left.
                                    _clipper.Clear();
                                    foreach (var contour in CurrentClip())
                                        _clipper.AddPath(contour.Select(v => new ScaledPoint((long)(v.X * 10000), (long)(v.Y * 10000))).ToList(), ClipPolygonType.Clip);

                                    var topLeft = m.Transform(new PdfPoint(0, descriptor.GetAscent()));
                                    var topRight = m.Transform(new PdfPoint(1, descriptor.GetAscent()));
                                    var glyphBox = new List<ScaledPoint>
                                    {
                                        new ScaledPoint((long)(origin.X * 10000), (long)(origin.Y * 10000)),
                                        new ScaledPoint((long)(end.X * 10000), (long)(end.Y * 10000)),
                                        new ScaledPoint((long)(topRight.X * 10000), (long)(topRight.Y * 10000)),
                                        new ScaledPoint((long)(topLeft.X * 10000), (long)(topLeft.Y * 10000))
                                    };
                                    _clipper.AddPath(glyphBox, ClipPolygonType.Subject);

                                    var visible = new List<ClipPolygon>();
                                    if (_clipper.Execute(ClipOperation.Intersection, visible) && visible.Count != 0)
                                    {
                                        var direction = PathFlattener.Normalize(PathFlattener.Subtract(end, origin));
                                        // The baseline direction is rounded to whole degrees. Only
                                        // exact 0, 90 and 270 pick the fixed-axis cases below, so
                                        // a baseline at 89.6 degrees counts as 90.
                                        int rotation = (int)Math.Round(PathFlattener.AngleDegrees(direction));

                                        var textObject = new TextObject(ctx, glyph);
                                        textObject.SetFont(descriptor);
                                        textObject.SetOrigin(origin);
                                        textObject.SetAdvanceOffset(totalAdvance);
                                        textObject.SetRotation(rotation);
                                        // Font size is measured as the device length of the glyph
                                        // space's unit y vector, which includes any scaling in tm.
                                        textObject.SetFontSize(PathFlattener.Length(PathFlattener.Subtract(m.Transform(new PdfPoint(0, 1)), origin)));
                                        // Stroked text takes the stroke colour and opacity, even
                                        // when it is also filled. All other text takes the fill
                                        // colour and opacity.
                                        textObject.SetColor(ctx.Format.Text.IsStroked ? ctx.Format.Stroke.Color : ctx.Format.Fill.Color);
                                        textObject.SetOpacity(ctx.Format.Text.IsStroked ? ctx.Format.Stroke.Opacity : ctx.Format.Fill.Opacity);
                                        textObject.SetStrokedAndFilled(ctx.Format.Text.IsStroked && ctx.Format.Text.IsFilled);
                                        textObject.SetId(_root++);
                                        textObject.SetScale(StyleMapper.ToScale(textObject.GetFontSize()));
                                        textObject.SetBaselineShift(textObject.GetScale() * descriptor.GetBaselineShift());

                                        // Each fixed-angle case rotates coordinates so that Left
                                        // and Right run along the baseline. For 90, positions
                                        // along the line come from Y and the baseline from -X; for
                                        // 270, from -Y and X. Top, bottom, ascent line and
                                        // x-height are offsets from the baseline in scaled font
                                        // units. The x-height is taken as 0.45 of the line height.
                                        switch (rotation)
                                        {
                                            case 0:
                                                textObject.SetLeft(origin.X);
                                                textObject.SetRight(end.X);
                                                textObject.SetBaseline(origin.Y);
                                                textObject.SetTop(textObject.GetBaselineShift() + textObject.GetScale() * lineHeight);
                                                textObject.SetBottom(textObject.GetBaselineShift() + textObject.GetScale() * descriptor.GetDescentLine());
                                                textObject.SetAscentLine(textObject.GetBaselineShift() + textObject.GetScale() * descriptor.GetAscent());
                                                textObject.SetXHeight(textObject.GetBaselineShift() + textObject.GetScale() * lineHeight * 0.45);
                                                GetHorizontalLines().Add(textObject);
                                                break;

                                            case 90:
                                                textObject.SetLeft(origin.Y);
                                                textObject.SetRight(end.Y);
                                                textObject.SetBaseline(-origin.X);
                                                textObject.SetTop(textObject.GetBaselineShift() + textObject.GetScale() * lineHeight);
                                                textObject.SetBottom(textObject.GetBaselineShift() + textObject.GetScale() * descriptor.GetDescentLine());
                                                textObject.SetAscentLine(textObject.GetBaselineShift() + textObject.GetScale() * descriptor.GetAscent());
                                                textObject.SetXHeight(textObject.GetBaselineShift() + textObject.GetScale() * lineHeight * 0.45);
                                                GetRotated90Lines().Add(textObject);
                                                break;

                                            case 270:
                                                textObject.SetLeft(-origin.Y);
                                                textObject.SetRight(-end.Y);
                                                textObject.SetBaseline(origin.X);
                                                textObject.SetTop(textObject.GetBaselineShift() + textObject.GetScale() * lineHeight);
                                                textObject.SetBottom(textObject.GetBaselineShift() + textObject.GetScale() * descriptor.GetDescentLine());
                                                textObject.SetAscentLine(textObject.GetBaselineShift() + textObject.GetScale() * descriptor.GetAscent());
                                                textObject.SetXHeight(textObject.GetBaselineShift() + textObject.GetScale() * lineHeight * 0.45);
                                                GetRotated270Lines().Add(textObject);
                                                break;

                                            default:
                                                // Glyphs at other angles are grouped into TextBlocks
                                                // by rotation and by their distance from the origin
                                                // across the baseline, truncated to int. Glyphs
                                                // whose distances truncate to the same integer share
                                                // a block. The Cast assumes the text layer holds
                                                // only TextBlocks, which is true here because
                                                // nothing else is ever added to it.
                                                int baseline = (int)PathFlattener.PerpendicularOffset(origin, direction);
                                                var block = GetTextLayer().GetItems().Cast<TextBlock>().FirstOrDefault(b => b.GetBaseline() == baseline && b.GetRotation() == rotation);
                                                if (block == null)
                                                {
                                                    block = new TextBlock();
                                                    block.SetRotation(rotation);
                                                    block.SetBaseline(baseline);
                                                    // A new block starts with inverted extents, so the
                                                    // first Min and Max calls below take the glyph's own
                                                    // values.
                                                    block.SetLeft(double.MaxValue);
                                                    block.SetBottom(double.MaxValue);
                                                    block.SetRight(double.MinValue);
                                                    block.SetTop(double.MinValue);
                                                    GetTextLayer().Add(block);
                                                }

                                                // Inside a block, positions are measured along the
                                                // direction vector and relative to the block's
                                                // baseline, so the baseline of each glyph is 0.
                                                textObject.SetBaseline(0);
                                                textObject.SetLeft(PathFlattener.Dot(direction, origin));
                                                textObject.SetRight(PathFlattener.Dot(direction, end));
                                                textObject.SetTop(textObject.GetScale() * lineHeight);
                                                textObject.SetBottom(textObject.GetScale() * descriptor.GetDescentLine());
                                                textObject.SetAscentLine(textObject.GetScale() * descriptor.GetAscent());
                                                textObject.SetXHeight(textObject.GetScale() * lineHeight * 0.45);

                                                // The block's device-space extent grows to include
                                                // the glyph's corners at the line-height row and the
                                                // descent row. The block keeps the highest glyph id
                                                // it has received.
                                                var bottomLeft = m.Transform(new PdfPoint(0, lineHeight));
                                                var bottomRight = m.Transform(new PdfPoint(1, lineHeight));
                                                var descentLeft = m.Transform(new PdfPoint(0, descriptor.GetDescentLine()));
                                                var descentRight = m.Transform(new PdfPoint(1, descriptor.GetDescentLine()));

                                                var minx = Math.Min(Math.Min(bottomLeft.X, bottomRight.X), Math.Min(descentLeft.X, descentRight.X));
                                                var maxx = Math.Max(Math.Max(bottomLeft.X, bottomRight.X), Math.Max(descentLeft.X, descentRight.X));
                                                var maxy = Math.Max(Math.Max(bottomLeft.Y, bottomRight.Y), Math.Max(descentLeft.Y, descentRight.Y));
                                                var miny = Math.Min(Math.Min(bottomLeft.Y, bottomRight.Y), Math.Min(descentLeft.Y, descentRight.Y));

                                                block.SetLeft(Math.Min(block.GetLeft(), minx));
                                                block.SetRight(Math.Max(block.GetRight(), maxx));
                                                block.SetTop(Math.Max(block.GetTop(), maxy));
                                                block.SetBottom(Math.Min(block.GetBottom(), miny));
                                                block.SetId(Math.Max(block.GetId(), textObject.GetId()));
                                                block.Add(textObject);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The step is (advance × font size + character spacing + word spacing) ×
                    // horizontal scaling. It applies even to glyphs with zero advance. Example:
                    // advance 0.5, size 10, character spacing 1, no word spacing and scaling 1
                    // give 6. totalAdvance is the offset from the start of the run, and it is
                    // recorded on each text object.
                    double advance = (glyph.GetAdvance() * fontSize + ctx.Format.Text.CharacterSpacing + wordSpacing) * ctx.Format.Text.HorizontalScaling;
                    totalAdvance += advance;
                    tm.Translate(advance, 0);
                }
            }
            else if (item is PdfNumber num)
            {
                // Numbers are in thousandths of text space and move against the writing direction.
                // Example: -250 at size 12 and scaling 1 moves +3; 120 moves -1.44.
                double advance = -num.Value / 1000 * fontSize * ctx.Format.Text.HorizontalScaling;
                totalAdvance += advance;
                tm.Translate(advance, 0);
            }
        }
    }

    /// <summary>
    /// Draws source into a new bitmap of the same pixel size through matrix, given in unit-square
    /// coordinates. The extra scale lets the unit destination rectangle cover the full pixel area.
    /// With flip (-1,0,0,1,1,0), x becomes 1-x, which mirrors the picture horizontally. The caller
    /// disposes the result.
    /// </summary>
    private static SKBitmap TransformBitmap(SKBitmap source, PdfMatrix matrix)
    {
        var result = new SKBitmap(source.Width, source.Height, SKColorType.Rgba8888, SKAlphaType.Premul);
        using (var paint = new SKPaint())
        {
            using (var canvas = new SKCanvas(result))
            {
                paint.IsAntialias = true;
                paint.IsStroke = false;
                matrix *= new PdfMatrix(source.Width, 0, 0, source.Height, 0, 0);
                canvas.SetMatrix(PathHelpers.ToSkiaMatrix(matrix));
                canvas.DrawBitmap(source, new SKRect(0, 0, 1, 1), paint);
                return result;
            }
        }
    }

    void IContentRenderer.Visit(PdfImageContent ctx, PdfMatrix ctm)
    {
        BitmapSource image;
        // The pending text clip is applied before the image flag is checked, so clipping stays
        // right even when images are not emitted.
        ApplyPendingTextClip();
        if (!_isImage)
            return;

        try
        {
            image = ImageDecoder.Decode(ctx);
            if (image.GetPixelWidth() == 0 || image.GetPixelHeight() == 0)
                return;
        }
        catch
        {
            return;
        }

        // Only the linear part of ctm is used here. The transformed unit axes give the displayed
        // size: ctm (100,0,0,50,…) gives 100 by 50.
        var deviceMatrix = new PdfMatrix(ctm.M11, ctm.M12, ctm.M21, ctm.M22, 0, 0);
        var flip = PdfMatrix.Identity;
        var xAxis = deviceMatrix.Transform(new PdfPoint(1, 0));
        var yAxis = deviceMatrix.Transform(new PdfPoint(0, 1));
        var size = new PdfSize(PathFlattener.Length(xAxis), PathFlattener.Length(yAxis));
        xAxis = PathFlattener.Normalize(xAxis);
        yAxis = PathFlattener.Normalize(yAxis);

        // Both axis angles are turned into clockwise rotations, and y is shifted by 90 so it can
        // be compared with x. For an upright image, with axes at 0 and 90 degrees, both values are
        // 0. For a horizontally mirrored image, whose x axis points at 180, angleX is 180 and
        // angleY is 0. The gap is over 90, so the horizontal flip is picked and the rotation is
        // taken from y.
        int angleX = (360 - (int)Math.Round(PathFlattener.AngleDegrees(xAxis))) % 360;
        int angleY = 360 - (int)Math.Round(PathFlattener.AngleDegrees(yAxis));
        angleY = angleY < 270 ? 90 + angleY : angleY - 270;

        int rotation;
        if (angleX - angleY > 90)
        {
            flip = new PdfMatrix(-1, 0, 0, 1, 1, 0);
            rotation = angleY;
        }
        else if (angleY - angleX > 90)
        {
            flip = new PdfMatrix(1, 0, 0, -1, 0, 1);
            rotation = angleX;
        }
        else
        {
            rotation = angleY;
        }

        _clipper.Clear();
        // Maps the current clip into the image's own frame: remove the ctm offset, project onto
        // the unit axes with y inverted, then shift by the height. The visible image then becomes
        // the rectangle from (0,0) to (width,height) in clipper units.
        deviceMatrix = new PdfMatrix(xAxis.X, -yAxis.X, xAxis.Y, -yAxis.Y, 0, size.Height);
        var offsetMatrix = PdfMatrix.CreateTranslation(-ctm.OffsetX, -ctm.OffsetY);
        foreach (var contour in CurrentClip())
        {
            var local = contour.Select(p => deviceMatrix.Transform(offsetMatrix.Transform(p))).ToArray();
            _clipper.AddPath(local.Select(v => new ScaledPoint((long)(v.X * 10000), (long)(v.Y * 10000))).ToList(), ClipPolygonType.Clip);
        }

        var frame = new List<ScaledPoint>
        {
            new ScaledPoint(0, 0),
            new ScaledPoint((long)(size.Width * 10000), 0),
            new ScaledPoint((long)(size.Width * 10000), (long)(size.Height * 10000)),
            new ScaledPoint(0, (long)(size.Height * 10000))
        };
        _clipper.AddPath(frame, ClipPolygonType.Subject);

        var visible = new List<ClipPolygon>();
        if (!_clipper.Execute(ClipOperation.Intersection, visible) || visible.Count == 0)
            return;

        // The clip counts as cutting into the image unless the intersection is one contour with no
        // holes and at least four points. Read from the point near the origin, its first four
        // points must also match the frame corners in order, within 500 clipper units (0.05
        // units). Any other result, including a different vertex order, counts as clipped.
        var anchor = frame[0];
        Func<ScaledPoint, bool> isNearAnchor = p => Math.Abs(p.X - anchor.X) < 500 && Math.Abs(p.Y - anchor.Y) < 500;
        bool isClipped = visible[0].Children.Count > 0
            || visible[0].Contour.Count < 4
            || !frame.SequenceEqual(
                visible[0].Contour.SkipWhile(p => !isNearAnchor(p)).Concat(visible[0].Contour.TakeWhile(p => !isNearAnchor(p))).Take(4),
                new ApproxPointComparer());

        // The image is redrawn only when it is mirrored or clipped; otherwise the decoded image is
        // placed as it is.
        if (!flip.IsIdentity | isClipped)
        {
            // The larger of the two pixels-per-unit ratios is used, so neither axis loses
            // resolution. Example: 200 by 100 pixels shown at 100 by 100 gives scale 2 and a 200
            // by 200 bitmap.
            double scale = Math.Max(image.GetPixelWidth() / size.Width, image.GetPixelHeight() / size.Height);
            int width = Math.Max(1, (int)(size.Width * scale));
            int height = Math.Max(1, (int)(size.Height * scale));
            // A clipped image needs alpha so that the cut-away parts stay transparent. An opaque,
            // unclipped image is drawn over white.
            bool hasAlpha = isClipped || image.HasAlpha();

            using (var bitmap = new SKBitmap(width, height, hasAlpha ? SKColorType.Rgba8888 : SKColorType.Rgb888x, SKAlphaType.Unpremul))
            {
                using (var paint = new SKPaint())
                {
                    using (var canvas = new SKCanvas(bitmap))
                    {
                        paint.IsAntialias = true;
                        paint.IsStroke = false;
                        canvas.Clear(hasAlpha ? SKColors.Transparent : SKColors.White);
                        canvas.Scale((float)scale);
                        // The clip path is set while the canvas has the uniform scale, so it lines
                        // up with the bitmap's pixels. SetMatrix then replaces that scale, so the
                        // source fills the whole bitmap through the unit rectangle.
                        var clipPath = PathHelpers.PolylinesToSkiaPath(visible.Select(p => PathFlattener.ToPoints(p)), true);
                        canvas.ClipPath(clipPath, SKClipOperation.Intersect, true);
                        canvas.SetMatrix(PathHelpers.ToSkiaMatrix(new PdfMatrix(width, 0, 0, height, 0, 0)));
                        using (var source = PathHelpers.ToBitmap(image))
                            canvas.DrawBitmap(source, new SKRect(0, 0, 1, 1), paint);
                    }
                }

                // The flip is applied after clipping, because the clip was computed in the
                // unflipped image frame.
                if (!flip.IsIdentity)
                {
                    using (var flipped = TransformBitmap(bitmap, flip))
                        image = new BitmapSource(flipped.Bytes, width, height, hasAlpha, false, null);
                }
                else
                {
                    image = new BitmapSource(bitmap.Bytes, width, height, hasAlpha, false, null);
                }
            }
        }

        // The image is placed as an axis-aligned box of the displayed size, centred on where ctm
        // puts the centre of the unit square. The rotation is stored separately, turned back to
        // counterclockwise.
        var center = ctm.Transform(new PdfPoint(0.5, 0.5));
        var area = PdfQuad.FromEdges(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height);
        var layer = GetImageLayer();
        var holder = new ContextHolder(image);
        holder.SetRotation((360 - rotation) % 360);
        holder.SetBounds(area);
        holder.SetId(_root++);
        layer.Add(holder);
    }

    /// <summary>
    /// Flattens the path into device-space polylines. If the path is a clipping path, it narrows
    /// the current clip first, so the path's own fill and stroke are clipped by itself as well.
    /// Emitted fills and strokes go to the path layer, except pattern fills, which are rasterized
    /// into the image layer.
    /// </summary>
    void IContentRenderer.Visit(PdfPathContent ctx, PdfMatrix ctm)
    {
        ApplyPendingTextClip();
        var format = ctx.Format;
        var content = PathFlattener.Flatten(ctx.Subpaths, ctm).ToArray();
        if (format.Clip.IsApplied)
            IntersectClip(format.Clip.Rule, content);

        if (!_isPath)
            return;

        var clip = CurrentClip();
        double lineWidth = PathFlattener.GetScale(ctm);
        PdfColor color;

        // Fills with an empty colour or zero opacity are skipped. Otherwise the fill area is
        // intersected with the clip using the path's fill rule, and each resulting polygon becomes
        // one shape with its own id, taken in enumeration order.
        if (format.Fill.IsApplied)
        {
            color = format.Fill.Color;
            if (!color.IsEmpty() && format.Fill.Opacity != 0)
            {
                _clipper.Clear();
                foreach (var contour in clip)
                    _clipper.AddPath(contour.Select(v => new ScaledPoint((long)(v.X * 10000), (long)(v.Y * 10000))).ToList(), ClipPolygonType.Clip);
                foreach (var contour in content)
                    _clipper.AddPath(contour.Select(v => new ScaledPoint((long)(v.X * 10000), (long)(v.Y * 10000))).ToList(), ClipPolygonType.Subject);

                var filled = new List<ClipPolygon>();
                if (_clipper.Execute(ClipOperation.Intersection, filled, format.Fill.Rule == PdfFillRule.EvenOdd ? PolyFillType.EvenOdd : PolyFillType.NonZero, PolyFillType.Positive))
                {
                    color = format.Fill.Color;
                    if (color.Pattern != null)
                    {
                        var shader = _shaderCache.GetColorShader(format.Fill.Color, format.Fill.Opacity);
                        if (shader != null)
                            FillWithShader(shader, filled.Select(p => PathFlattener.ToPoints(p)), PdfMatrix.Identity, true);
                    }
                    else
                    {
                        GetPathLayer().GetItems().AddRange(filled.Select(p => PathShape.BuildStrokedPath(PathFlattener.ToPoints(p), false, format, _root++, lineWidth)));
                    }
                }
            }
        }

        if (format.Stroke.IsApplied)
        {
            color = format.Stroke.Color;
            if (!color.IsEmpty() && format.Stroke.Opacity != 0)
            {
                // Strokes are not intersected as areas. Each contour is split against each clip
                // contour in turn, and every returned part becomes an open stroked shape.
                foreach (var clipContour in clip)
                    foreach (var contour in content)
                        if (PolygonSplitter.SplitPolygon(contour, clipContour, out var parts))
                            GetPathLayer().GetItems().AddRange(parts.Select(part => PathShape.BuildStrokedPath(part, true, format, _root++, lineWidth)));
            }
        }
    }

    /// <summary>
    /// Paints a shading over the whole current clip, or over the clip narrowed to the shading's
    /// bounding box when it has one. The narrowed clip is pushed and always popped in finally, so
    /// it never affects later content.
    /// </summary>
    void IContentRenderer.Visit(PdfShadingContent ctx, PdfMatrix ctm)
    {
        ApplyPendingTextClip();
        if (!_isPath)
            return;

        PushClip();
        try
        {
            var shading = ctx.Shading;
            var shader = _shaderCache.GetShadingShader(shading);

            // When the shading has a background colour, the shading is composed over a solid
            // shader of that colour, so areas the shading leaves empty show the background.
            if (shading.GetBackground().HasValue)
                shader = SKShader.CreateCompose(SKShader.CreateColor(PathHelpers.ToSkiaColor(shading.GetBackground().Value, 1)), shader);

            double opacity = ctx.Format.Fill.Opacity;
            // A fill opacity below 1 is applied by modulating the shader's output with white at
            // that opacity.
            if (opacity != 1)
                shader = shader.WithColorFilter(SKColorFilter.CreateBlendMode(PathHelpers.ToSkiaColor(PdfColors.White, opacity), SKBlendMode.Modulate));

            if (shading.GetBoundingBox() != null)
            {
                var q = ctm.Transform(PdfQuad.FromRectangle(shading.GetBoundingBox()));
                PdfPoint[][] contours = { new[] { q.Point0, q.Point1, q.Point2, q.Point3 } };
                IntersectClip(PdfFillRule.EvenOdd, contours);
            }

            FillWithShader(shader, CurrentClip(), ctm, shading.GetAntiAlias());
        }
        finally
        {
            PopClip();
        }
    }

    /// <summary>
    /// Draws a form's content through the form matrix followed by ctm, clipped to the form's
    /// bounding box in device space. The content is visited by this same renderer, so it shares the
    /// clip stack, the id counter and the output collections.
    /// </summary>
    void IContentRenderer.Visit(PdfFormContent ctx, PdfMatrix ctm)
    {
        ApplyPendingTextClip();
        var content = ctx.Content;
        if (content == null)
            return;

        ctm = ctx.Form.Transform * ctm;
        var box = ctm.Transform(PdfQuad.FromRectangle(ctx.Form.BoundingBox));
        PushClip();

        PdfPoint[][] contours = { new[] { box.Point0, box.Point1, box.Point2, box.Point3 } };
        IntersectClip(PdfFillRule.EvenOdd, contours);
        content.Accept(this, ctm);
        PopClip();
    }

    /// <summary>
    /// Used when no font descriptor provider is supplied: it returns the font's own descriptor.
    /// </summary>
    private static FontDescriptor3 GetDefaultFontDescriptor(PdfBasicFont font)
    {
        return font.GetFontData().GetDescriptor();
    }

    /// <summary>
    /// Builds a renderer, pushes the root clip and visits the whole group, then returns the
    /// renderer so the caller can read its line collections and layers. Without an area, the size
    /// of the page or form holding the first PdfContent ancestor is used. Failing that, a square
    /// from -10000 to 20000 on both axes is used.
    /// </summary>
    public static SkiaContentRenderer Render(PdfContentGroup group, PdfQuad? area, PdfMatrix transform, bool text, bool images, bool paths, bool invisibleText, PatternShaderCache shaderCache, Func<PdfBasicFont, FontDescriptor3> fontDescriptorProvider)
    {
        var renderer = new SkiaContentRenderer(text, images, paths, invisibleText, shaderCache, fontDescriptorProvider);
        if (!area.HasValue)
        {
            var holder = group.GetAncestors(true).OfType<PdfContent>().FirstOrDefault()?.GetHolder();
            if (holder is PdfPage page)
            {
                var size = page.Size;
                area = new PdfQuad(0, 0, size.Width, size.Height);
            }
            else if (holder is PdfForm form)
            {
                var size = form.Size;
                area = new PdfQuad(0, 0, size.Width, size.Height);
            }
            else
            {
                area = PdfQuad.FromEdges(-10000, -10000, 30000, 30000);
            }
        }

        // The root contour is closed by repeating its first corner.
        renderer.PushRootClip(new[] { area.Value.Point0, area.Value.Point1, area.Value.Point2, area.Value.Point3, area.Value.Point0 });
        group.Accept(renderer, transform);
        return renderer;
    }

    /// <summary>
    /// Treats scaled points as equal when both coordinates differ by less than 500 clipper units
    /// (0.05 units), and two nulls as equal. SequenceEqual compares items only with Equals, so
    /// GetHashCode does not take part in that comparison.
    /// </summary>
    private sealed class ApproxPointComparer : IEqualityComparer<ScaledPoint>
    {
        public bool Equals(ScaledPoint first, ScaledPoint second)
        {
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;
            if (Math.Abs(first.X - second.X) < 500 && Math.Abs(first.Y - second.Y) < 500)
                return true;
            return false;
        }

        public int GetHashCode(ScaledPoint point)
        {
            return point.GetHashCode();
        }
    }
}
