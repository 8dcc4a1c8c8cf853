/*
 * Draws PDF page content onto a SkiaSharp canvas as the visitor that content elements call back
 * into, one Visit per text, image, path, shading or form element. Group visits push canvas state
 * and the parameterless Visit pops it, so clips set inside a group end with it. Each drawing visit
 * loads its own transform into the canvas matrix before drawing. Clipping text does not clip at
 * once: its glyph outlines gather in pendingClip until the next non-clipping visit applies them.
 * Typefaces, shaders and paint colors all come from the shared PatternShaderCache.
 */
using System.Linq;
using SkiaSharp;
using System.Collections.Generic;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;

internal sealed partial class ContentCanvasRenderer : IContentRenderer
{
    private readonly PatternShaderCache shaderCache;
    private readonly SKCanvas canvas;
    /// <summary>
    /// Outlines of clipping text glyphs, already transformed to device space; null when nothing is
    /// waiting to be applied.
    /// </summary>
    private SKPath pendingClip;

    public ContentCanvasRenderer(SKCanvas canvas, PatternShaderCache shaderCache)
    {
        this.canvas = canvas;
        this.shaderCache = shaderCache;
        // Sets up the base canvas state before any visit runs.
        this.Reset();
    }

    /// <summary>
    /// The identity matrix is needed because each glyph outline was transformed when it was added.
    /// Clearing the field makes each gathered clip apply only once. The canvas matrix is left at
    /// identity, so callers set their own afterwards.
    /// </summary>
    private void ApplyPendingClip()
    {
        if (pendingClip != null)
        {
            canvas.SetMatrix(SKMatrix.Identity);
            canvas.ClipPath(pendingClip);
            pendingClip = null;
        }
    }

    void IContentRenderer.Visit(PdfContentGroup group)
    {
        // Applied before Save, a waiting text clip lands in the enclosing state and outlives this
        // group.
        ApplyPendingClip();
        canvas.Save();
    }

    void IContentRenderer.Visit()
    {
        // Applied before Restore, a waiting clip is dropped together with the group's state.
        ApplyPendingClip();
        canvas.Restore();
    }

    void IContentRenderer.Visit(PdfTextContent text, PdfMatrix transform)
    {
        // Text that is neither stroked, filled nor clipped is invisible, so nothing is drawn and
        // no glyph advance is computed.
        if (!(text.Format.Text.IsStroked || text.Format.Text.IsFilled || text.Format.Text.IsClipped))
        {
            return;
        }

        // Clipping text keeps the waiting clip, so outlines from successive text elements join
        // into one clip path.
        if (!text.Format.Text.IsClipped)
        {
            this.ApplyPendingClip();
        }

        PdfBasicFont font = text.Format.Text.GetFont(out double fontSize);

        if (font == null)
        {
            return;
        }

        SKTypeface typeface = null;

        // Type3 glyphs are drawn from their own content and need no typeface, but clip-only Type3
        // text is skipped. Any other font without a cached typeface is skipped as well.
        if (font is Type3Font)
        {
            if (!(text.Format.Text.IsStroked || text.Format.Text.IsFilled))
            {
                return;
            }
        }
        else if ((typeface = shaderCache.GetTypeface(font.__n200c755a10f4c1bed12e17bd().Z())) == null)
        {
            return;
        }

        PdfBasicObject encoded = text.EncodedText.GetStringOrArray();
        PdfString encodedString = encoded as PdfString;
        // A lone string is wrapped in a one-element array, so strings and the numeric adjustments
        // of an array go through the same loop.
        IEnumerable<PdfBasicObject> items = (encodedString != null) ? (IEnumerable<PdfBasicObject>)new PdfBasicObject[] { encodedString } : (PdfArray)encoded;

        // Glyphs go through MapGlyphs only for non-Type3 fonts whose __n200c755a10f4c1bed12e17bd()
        // result is a different object from font.Z().
        ItemSource glyphSource = (!(font is Type3Font) && !ReferenceEquals(font.__n200c755a10f4c1bed12e17bd(), font.Z()))
            ? font.__n200c755a10f4c1bed12e17bd().Z().Z()
            : null;

        foreach (PdfBasicObject item in items)
        {
            if (item is PdfString str)
            {
                GlyphInfo[] glyphs = (glyphSource != null) ? ContentCanvasRenderer.MapGlyphs(font.__n109981cf169c718777c91422(str), glyphSource, font.__n200c755a10f4c1bed12e17bd().Z()).ToArray() : font.__n109981cf169c718777c91422(str);

                for (int i = 0; i < glyphs.Length; i++)
                {
                    GlyphInfo glyph = glyphs[i];
                    // Word spacing is added only for glyphs whose jon() is true.
                    double wordSpacing = glyph.jon() ? text.Format.Text.WordSpacing : 0.0;
                    // Per-glyph scaling goes into this copy, so only the advance at the end of the
                    // loop moves the running transform.
                    PdfMatrix glyphMatrix = transform;

                    if (font is Type3Font type3Font)
                    {
                        // The glyph content is built with the resources of the last content
                        // element enumerated from the text's element, or with empty resources when
                        // there is none.
                        PdfContent lastContent = text.Format.GetElement().EnumerateElements(true).LastOrDefault() as PdfContent;
                        var content = type3Font.Z(glyphs[i].Z(), text.Format.GetElement().GetDocument(), lastContent != null ? lastContent.GetContext() : PdfResources.Empty);

                        if (content != null)
                        {
                            this.canvas.Save();
                            // Glyph space is scaled by font size and horizontal scaling, then the
                            // font's jls() matrix is put in front. Save and Restore keep any
                            // matrix or clip set by the glyph content from leaking out.
                            glyphMatrix.Scale(fontSize * text.Format.Text.HorizontalScaling, fontSize, 0.0, 0.0);
                            glyphMatrix = type3Font.jls() * glyphMatrix;
                            content.Render(this, glyphMatrix);
                            this.canvas.Restore();
                        }
                    }
                    else
                    {
                        // The -1 y scale flips for Skia's downward y axis; font size goes to
                        // SKFont rather than into the matrix.
                        glyphMatrix.Scale(text.Format.Text.HorizontalScaling * glyph.joo(), -1.0, 0.0, 0.0);
                        SKMatrix matrix = PathHelpers.ToSkiaMatrix(glyphMatrix);

                        using (var skFont = new SKFont(typeface, (float)fontSize))
                        {
                            if (text.Format.Text.IsClipped)
                            {
                                SKPath glyphPath = skFont.GetGlyphPath((ushort)glyph.Z());
                                if (glyphPath != null)
                                {
                                    if (pendingClip == null) pendingClip = new SKPath();
                                    // Transforming the outline now puts it in device space, which
                                    // is why ApplyPendingClip uses the identity matrix.
                                    glyphPath.Transform(matrix);
                                    pendingClip.AddPath(glyphPath, SKPathAddMode.Append);
                                }
                            }

                            if (text.Format.Text.IsStroked || text.Format.Text.IsFilled)
                            {
                                using (var skPaint = new SKPaint(skFont))
                                {
                                    using (var textBlobBuilder = new SKTextBlobBuilder())
                                    {
                                        canvas.SetMatrix(matrix);
                                        skPaint.IsAntialias = true;
                                        // One glyph at the origin; the canvas matrix places it.
                                        textBlobBuilder.AddRun(new ushort[] { (ushort)glyph.Z() }, skFont, default(SKPoint));
                                        SKTextBlob blob = textBlobBuilder.Build();

                                        // Fill is drawn before stroke, reusing the same blob and
                                        // paint with the style and color switched.
                                        if (text.Format.Text.IsFilled) {
                                            skPaint.Style = SKPaintStyle.Fill;
                                            shaderCache.ApplyColor(skPaint, text.Format.Fill.Color, text.Format.Fill.Opacity);
                                            this.canvas.DrawText(blob, 0, 0, skPaint);
                                        }

                                        if (text.Format.Text.IsStroked) {
                                            skPaint.Style = SKPaintStyle.Stroke;
                                            shaderCache.ApplyColor(skPaint, text.Format.Stroke.Color, text.Format.Stroke.Opacity);
                                            this.canvas.DrawText(blob, 0, 0, skPaint);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The pen moves by the glyph advance plus character and word spacing, all
                    // times horizontal scaling. For jom() 0.5, size 12, joo() 1, no spacing and
                    // scaling 1 it moves 6 units. It moves even when the glyph drew nothing.
                    transform.Translate(((double)(glyph.jom() * fontSize * glyph.joo() + text.Format.Text.CharacterSpacing + wordSpacing)) * text.Format.Text.HorizontalScaling, 0.0);
                }
            }
            else if (item is PdfNumber number)
            {
                // Array numbers are thousandths of text space, and a positive value moves left:
                // 250 at size 12 and scaling 1 gives -3.
                double offset = -number.Value / 1000 * fontSize * text.Format.Text.HorizontalScaling;
                transform.Translate(offset, 0);
            }
        }
    }

    void IContentRenderer.Visit(PdfImageContent image, PdfMatrix transform)
    {
        ApplyPendingClip();
        BitmapSource bitmap;

        // Decode failures and images with a zero dimension are skipped without drawing.
        try
        {
            bitmap = ImageDecoder.Z(image);

            if (0 == bitmap.idy() || 0 == bitmap.ieb())
            {
                return;
            }
        }
        catch
        {
            return;
        }

        using (SKBitmap skBitmap = PathHelpers.ToBitmap(bitmap))
        {
            if (null == skBitmap)
            {
                return;
            }

            using (var skPaint = new SKPaint {IsAntialias = true})
            {
                // Flipping y and drawing into the rectangle from y -1 to 0 fills the unit square
                // of image space, with the bitmap's top row at y 1.
                transform.Scale(1, -1, 0, 0);
                this.canvas.SetMatrix(PathHelpers.ToSkiaMatrix(transform));
                this.canvas.DrawBitmap(skBitmap, SKRect.Create(0, -1, 1, 1), skPaint);
            }
        }
    }

    void IContentRenderer.Visit(PdfPathContent path, PdfMatrix transform)
    {
        ApplyPendingClip();
        using (SKPath skPath = PathHelpers.ToSkiaPath(path))
        {
            this.canvas.SetMatrix(PathHelpers.ToSkiaMatrix(transform));
            PdfContentFormat format = path.Format;
            
            // The clip is set before fill and stroke and stays in the current canvas state until
            // the enclosing group is restored.
            if (format.Clip.IsApplied)
            {
                skPath.FillType = PathHelpers.ToSkiaFillType(format.Clip.Rule);
                this.canvas.ClipPath(skPath);
            }

            if (format.Fill.IsApplied)
            {
                using (var skPaint = new SKPaint())
                {
                    skPaint.Style = SKPaintStyle.Fill;
                    // Fill type is set again because the clip and the fill can each use their own
                    // rule.
                    skPath.FillType = PathHelpers.ToSkiaFillType(format.Fill.Rule);
                    shaderCache.ApplyColor(skPaint, format.Fill.Color, format.Fill.Opacity);
                    this.canvas.DrawPath(skPath, skPaint);
                }
            }

            if (format.Stroke.IsApplied)
            {
                using (var skPaint = new SKPaint())
                {
                    skPaint.IsAntialias = true;
                    skPaint.Style = SKPaintStyle.Stroke;
                    shaderCache.ApplyColor(skPaint, format.Stroke.Color, format.Stroke.Opacity);
                    PathHelpers.ApplyStroke(skPaint, format.Stroke.Width, format.Stroke.LineCap, format.Stroke.LineJoin, format.Stroke.MiterLimit, format.Stroke.DashPattern, format.Stroke.IsAdjusted);
                    this.canvas.DrawPath(skPath, skPaint);
                }
            }
        }
    }

    void IContentRenderer.Visit(PdfShadingContent shadingContent, PdfMatrix transform)
    {
        ApplyPendingClip();

        using (var skPaint = new SKPaint())
        {
            this.canvas.SetMatrix(PathHelpers.ToSkiaMatrix(transform));
            PdfShading shading = shadingContent.Shading;

            SKShader skShader = shaderCache.GetShadingShader(shading);
            if (shading.GetBackground().HasValue)
            {
                // The background color is composed beneath the shading shader.
                skShader = SKShader.CreateCompose(SKShader.CreateColor(PathHelpers.ToSkiaColor(shading.GetBackground().Value, 1)), skShader);
            }

            double opacity = shadingContent.Format.Fill.Opacity;
            if (opacity != 1)
            {
                // Modulating by white at the fill opacity scales the shader output by that
                // opacity; at 1 the shader is left as it is.
                skShader = skShader.WithColorFilter(SKColorFilter.CreateBlendMode(PathHelpers.ToSkiaColor(PdfColors.White, opacity), SKBlendMode.Modulate));
            }

            skPaint.IsAntialias = shading.GetAntiAlias();
            skPaint.Shader = skShader;

            // With a bounding box, the clip is bracketed by Save and Restore so it does not
            // outlast this paint. Without one, DrawPaint covers the whole current clip.
            if (shading.GetBoundingBox() != null)
            {
                this.canvas.Save();
                using (SKPath boundsPath = PathHelpers.QuadToSkiaPath(PdfQuad.FromRectangle(shading.GetBoundingBox())))
                {
                    this.canvas.ClipPath(boundsPath);
                }

                this.canvas.DrawPaint(skPaint);
                this.canvas.Restore();
                return;
            }

            this.canvas.DrawPaint(skPaint);
        }
    }

    void IContentRenderer.Visit(PdfFormContent form, PdfMatrix transform)
    {
        ApplyPendingClip();
        PdfContent content = form.Content;

        if (content == null)
        {
            return;
        }

        this.canvas.Save();
        // The form's own matrix goes in front of the current transform. Its bounding box is
        // clipped in that combined space before the content renders through this renderer.
        transform = form.Form.Transform * transform;
        this.ClipToQuad(PdfQuad.FromRectangle(form.Form.BoundingBox), transform);
        content.Render(this, transform);
        this.canvas.Restore();
    }

    /// <summary>
    /// Leaves the canvas matrix set to the given transform.
    /// </summary>
    public void ClipToQuad(PdfQuad quad, PdfMatrix transform)
    {
        this.canvas.SetMatrix(PathHelpers.ToSkiaMatrix(transform));
        this.canvas.ClipPath(PathHelpers.QuadToSkiaPath(quad));
    }

    public void Reset()
    {
        // Pops every saved state, then saves a fresh base so later Restore calls from groups have
        // a state to return to.
        canvas.RestoreToCount(-1);
        canvas.Save();
        canvas.SetMatrix(SKMatrix.Identity);
        pendingClip = null;
    }
}
