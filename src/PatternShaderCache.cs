/*
 * Builds SkiaSharp shaders and typefaces for PDF colors, tiling patterns, shading patterns,
 * shadings and form masks, and caches each one under its source object so later lookups return the
 * same native object. GetColorShader picks a path by the color's pattern kind. Tiling and form
 * shaders record PDF content into an SKPicture through a ContentCanvasRenderer that is handed this
 * same cache. Shading patterns wrap the cached shading shader in the pattern's matrix. Everything
 * stored in the dictionaries is owned by the cache and is released together when it is disposed.
 */
using System;
using System.Collections.Generic;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;
using SkiaSharp;

internal sealed partial class PatternShaderCache : IDisposable
{
    /// <summary>
    /// One dictionary per kind of source object, each matched by its key type's own equality.
    /// </summary>
    public PatternShaderCache()
    {
        typefaces = new Dictionary<FontDescriptor3, SKTypeface>();
        tilingShaders = new Dictionary<PdfTilingPattern, SKShader>();
        shadingPatternShaders = new Dictionary<PdfShadingPattern, SKShader>();
        shadingShaders = new Dictionary<PdfShading, SKShader>();
        formShaders = new Dictionary<PdfDictionary, SKShader>();
    }

    /// <summary>
    /// Disposes every cached typeface and shader and empties the dictionaries. The disposed flag
    /// turns any later call into a no-op. With disposing false nothing is released; only the flag
    /// is set.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposed)
            return;
        if (disposing)
        {
            foreach (var typeface in typefaces.Values)
                typeface.Dispose();
            typefaces.Clear();
            foreach (var shader in tilingShaders.Values)
                shader.Dispose();
            tilingShaders.Clear();
            foreach (var shader in shadingPatternShaders.Values)
                shader.Dispose();
            shadingPatternShaders.Clear();
            foreach (var shader in shadingShaders.Values)
                shader.Dispose();
            shadingShaders.Clear();
            foreach (var shader in formShaders.Values)
                shader.Dispose();
            formShaders.Clear();
        }
        disposed = true;
    }

    /// <summary>
    /// Explicit implementation, so disposal is reached only through an IDisposable reference, for
    /// example a using statement.
    /// </summary>
    void IDisposable.Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns a shader for a pattern color, or null when the color has neither a tiling nor a
    /// shading pattern; ApplyColor takes null as the cue to paint a solid color.
    /// </summary>
    public SKShader GetColorShader(PdfColor color, double opacity)
    {
        if (color.Pattern is PdfTilingPattern tilingPattern)
        {
            var shader = GetTilingShader(tilingPattern);
            // An uncolored tiling pattern acts as a stencil. SrcIn keeps the cell's coverage but
            // replaces its color with the color's own components at the given opacity. The
            // filtered shader is a new object and is not cached.
            if (!tilingPattern.IsColored)
                shader = shader.WithColorFilter(SKColorFilter.CreateBlendMode(PathHelpers.ToSkiaColor(color.Space, color.GetComponents(), opacity), SKBlendMode.SrcIn));
            return shader;
        }
        if (color.Pattern is PdfShadingPattern shadingPattern)
        {
            var shader = GetShadingPatternShader(shadingPattern);
            // Modulating by white with alpha set to the opacity scales only transparency, so
            // opacity 0.5 halves every pixel's alpha. At opacity 1 the cached shader is returned
            // unchanged.
            if (opacity != 1.0)
                shader = shader.WithColorFilter(SKColorFilter.CreateBlendMode(PathHelpers.ToSkiaColor(PdfColors.White, opacity), SKBlendMode.Modulate));
            return shader;
        }
        return null;
    }

    /// <summary>
    /// Sets either the paint's shader or its solid color. When a shader is set, the paint's
    /// existing color is left as it is.
    /// </summary>
    public void ApplyColor(SKPaint paint, PdfColor color, double opacity)
    {
        if (GetColorShader(color, opacity) is { } shader)
            paint.Shader = shader;
        else
            paint.Color = PathHelpers.ToSkiaColor(color, opacity);
    }

    /// <summary>
    /// Turns the form in a mask dictionary's G entry into a repeating picture shader, cached under
    /// the mask dictionary.
    /// </summary>
    public SKShader GetFormShader(PdfDictionary mask)
    {
        if (formShaders.TryGetValue(mask, out var cached))
            return cached;
        _ = (PdfName)DictionaryChain.GetEntryResolved(mask, PdfName.S, new[] { PdfBasicObjectType.Name });
        var form = PdfForm.FromStream((PdfStream)DictionaryChain.GetEntryResolved(mask, PdfName.G, new[] { PdfBasicObjectType.Stream }));
        var content = form.GetContent(null);
        using var recorder = new SKPictureRecorder();

        // The box corners may come in either order, so min and max put them in order; for example
        // Left 100 and Right 0 give left 0 and right 100.
        var boundingBox = form.BoundingBox;
        var left = Math.Min(boundingBox.Left, boundingBox.Right);
        var right = Math.Max(boundingBox.Left, boundingBox.Right);
        var bottom = Math.Min(boundingBox.Bottom, boundingBox.Top);
        var top = Math.Max(boundingBox.Bottom, boundingBox.Top);
        // The recording bounds and the later tile rectangle are the same box in form space, and
        // the renderer gets this cache for the content it draws.
        IContentRenderer renderer = new ContentCanvasRenderer(recorder.BeginRecording(new SKRect((float)left, (float)bottom, (float)right, (float)top)), this);
        // Drawn with the identity matrix; the form's own Transform is applied afterwards as the
        // shader's local matrix.
        content.Render(renderer, PdfMatrix.Identity);
        var picture = recorder.EndRecording();
        SKShader shader;
        // A null picture falls back to an empty shader, which draws nothing.
        if (picture == null)
        {
            shader = SKShader.CreateEmpty();
        }
        else
        {
            var tileRect = new SKRect((float)left, (float)bottom, (float)right, (float)top);
            shader = SKShader.CreatePicture(picture, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, PathHelpers.ToSkiaMatrix(form.Transform), tileRect);
        }
        // Empty fallbacks are cached too, so a mask whose recording came back empty is not
        // recorded again.
        formShaders[mask] = shader;
        return shader;
    }

    /// <summary>
    /// Records one tile of a tiling pattern and returns it as a picture shader repeated in both
    /// directions, cached under the pattern.
    /// </summary>
    public SKShader GetTilingShader(PdfTilingPattern pattern)
    {
        if (tilingShaders.TryGetValue(pattern, out var shader))
            return shader;
        // The loops below advance by the steps, so a zero step would never move forward; such
        // patterns get an empty shader instead.
        if (pattern.XStep == 0.0 || pattern.YStep == 0.0)
        {
            shader = SKShader.CreateEmpty();
        }
        else
        {
            using var recorder = new SKPictureRecorder();
            var boundingBox = pattern.BoundingBox;
            var left = Math.Min(boundingBox.Left, boundingBox.Right);
            var right = Math.Max(boundingBox.Left, boundingBox.Right);
            var bottom = Math.Min(boundingBox.Bottom, boundingBox.Top);
            var top = Math.Max(boundingBox.Bottom, boundingBox.Top);
            var canvas = recorder.BeginRecording(new SKRect((float)left, (float)bottom, (float)right, (float)top));
            // Starts the tile transparent so uncovered areas let what lies beneath show through.
            canvas.Clear(SKColors.Transparent);
            IContentRenderer renderer = new ContentCanvasRenderer(canvas, this);
            // Negative steps are used by their magnitude.
            var stepX = Math.Abs(pattern.XStep);
            var stepY = Math.Abs(pattern.YStep);
            // Every cell of the lattice (multiples of the steps) whose box overlaps the tile is drawn
            // once, clipped to its box, so cells wider than the steps wrap into the tile.
            for (var y = (Math.Floor((bottom - top) / stepY) + 1) * stepY; y < top - bottom; y += stepY)
            {
                // With left 0, right 10 and stepX 4, the start is (floor(-10 / 4) + 1) * 4 = (-3 +
                // 1) * 4 = -8, so x takes -8, -4, 0, 4 and 8. The offset -12 would place the cell
                // at -12 to -2, wholly outside the tile. The y loop above works the same way.
                for (var x = (Math.Floor((left - right) / stepX) + 1) * stepX; x < right - left; x += stepX)
                {
                    // Restores the canvas to its initial state before each cell. This drops the
                    // previous cell's clip and any saves the content left open, so clips do not
                    // intersect across cells.
                    canvas.RestoreToCount(-1);
                    canvas.Save();
                    canvas.ClipRect(new SKRect((float)(left + x), (float)(bottom + y), (float)(right + x), (float)(top + y)));
                    // The cell is drawn shifted by the lattice offset; the pattern's Transform
                    // becomes the shader's local matrix below.
                    pattern.Content.Render(renderer, PdfMatrix.CreateTranslation(x, y));
                }
            }
            var picture = recorder.EndRecording();
            if (picture == null)
            {
                shader = SKShader.CreateEmpty();
            }
            else
            {
                var tileRect = new SKRect((float)left, (float)bottom, (float)right, (float)top);
                shader = SKShader.CreatePicture(picture, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, PathHelpers.ToSkiaMatrix(pattern.Transform), tileRect);
            }
        }
        // Empty shaders from zero steps or a null picture are stored as well, so the pattern is
        // not built again.
        tilingShaders[pattern] = shader;
        return shader;
    }

    /// <summary>
    /// The shading's shader stays cached in shadingShaders. Only the wrapper carrying the pattern's
    /// matrix is stored under the pattern, so each object is disposed by its own dictionary.
    /// </summary>
    public SKShader GetShadingPatternShader(PdfShadingPattern pattern)
    {
        if (shadingPatternShaders.TryGetValue(pattern, out var shader))
            return shader;
        shader = GetShadingShader(pattern.Shading);
        shader = SKShader.CreateLocalMatrix(shader, PathHelpers.ToSkiaMatrix(pattern.Transform));
        shadingPatternShaders[pattern] = shader;
        return shader;
    }

    /// <summary>
    /// Loads a typeface from the font's stream and caches it under the descriptor. If Skia cannot
    /// read the stream, null is returned and nothing is cached, so the next call for that font
    /// tries again.
    /// </summary>
    public SKTypeface GetTypeface(FontDescriptor3 font)
    {
        if (typefaces.TryGetValue(font, out var typeface))
            return typeface;
        typeface = SKTypeface.FromStream(font.OpenStream());
        if (typeface == null)
            return null;
        typefaces[font] = typeface;
        return typeface;
    }

    /// <summary>
    /// Samples the shading functions 1000 times across the domain into a color array, which a
    /// linear gradient spreads evenly between the two end points.
    /// </summary>
    private SKShader CreateAxialShader(PdfShadingInfo shading)
    {
        var functions = shading.GetFunctions();
        var index = 0;
        const int sampleCount = 1000;
        var colorCount = sampleCount;
        // An end that is not extended gets one extra slot, later set transparent, so Clamp paints
        // nothing past that end. With neither end extended, colorCount is 1002, samples fill slots
        // 1 to 1000, and slots 0 and 1001 become transparent.
        if (!shading.GetExtend()[0])
        {
            index++;
            colorCount++;
        }
        if (!shading.GetExtend()[1])
        {
            colorCount++;
        }
        var colors = new SKColor[colorCount];
        var colorSpace = ((PdfShading)shading).GetColorSpace();
        var t = shading.GetDomain()[0];
        // The step splits the domain into 1000 parts and t is read before each increase, so for
        // domain 0 to 1 the samples are 0, 0.001, up to 0.999.
        var step = (shading.GetDomain()[1] - t) / sampleCount;
        for (var end = index + sampleCount; index < end; index++)
        {
            var input = new[]
            {
                t
            };
            double[] components;
            // A single function returns every color component at once. Otherwise each function
            // supplies one component from its first output, in function order.
            if (functions.Length == 1)
            {
                components = functions[0].Evaluate(input);
            }
            else
            {
                components = new double[functions.Length];
                for (var i = 0; i < functions.Length; i++)
                {
                    var output = functions[i].Evaluate(input);
                    components[i] = output[0];
                }
            }
            // Samples are made fully opaque; any transparency comes only from the end slots.
            colors[index] = PathHelpers.ToSkiaColor(colorSpace, components, 1.0);
            t += step;
        }
        if (!shading.GetExtend()[0])
            colors[0] = SKColors.Transparent;
        if (!shading.GetExtend()[1])
            colors[colors.Length - 1] = SKColors.Transparent;
        // The first four numbers from shading.GetColorSpace() are the start point (elements 0, 1)
        // and end point (elements 2, 3). This array is separate from the PdfShading color space
        // that converts the samples.
        return SKShader.CreateLinearGradient(new SKPoint((float)shading.GetColorSpace()[0], (float)shading.GetColorSpace()[1]), new SKPoint((float)shading.GetColorSpace()[2], (float)shading.GetColorSpace()[3]), colors, SKShaderTileMode.Clamp);
    }

    /// <summary>
    /// Uses the same sampling and end handling as the axial case; only the kind of gradient
    /// differs.
    /// </summary>
    private SKShader CreateRadialShader(ShadingInfo shading)
    {
        var functions = shading.GetFunctions();
        var index = 0;
        const int sampleCount = 1000;
        var colorCount = sampleCount;
        if (!shading.GetExtend()[0])
        {
            index++;
            colorCount++;
        }
        if (!shading.GetExtend()[1])
        {
            colorCount++;
        }
        var colors = new SKColor[colorCount];
        var colorSpace = ((PdfShading)shading).GetColorSpace();
        var t = shading.GetDomain()[0];
        var step = (shading.GetDomain()[1] - t) / sampleCount;
        for (var end = index + sampleCount; index < end; index++)
        {
            var input = new[]
            {
                t
            };
            double[] components;
            if (functions.Length == 1)
            {
                components = functions[0].Evaluate(input);
            }
            else
            {
                components = new double[functions.Length];
                for (var i = 0; i < functions.Length; i++)
                {
                    var output = functions[i].Evaluate(input);
                    components[i] = output[0];
                }
            }
            colors[index] = PathHelpers.ToSkiaColor(colorSpace, components, 1.0);
            t += step;
        }
        if (!shading.GetExtend()[0])
            colors[0] = SKColors.Transparent;
        if (!shading.GetExtend()[1])
            colors[colors.Length - 1] = SKColors.Transparent;
        // Six numbers from shading.GetColorSpace() set the two circles: elements 0 and 1 are the
        // start center and 2 its radius, while 3 and 4 are the end center and 5 its radius.
        return SKShader.CreateTwoPointConicalGradient(new SKPoint((float)shading.GetColorSpace()[0], (float)shading.GetColorSpace()[1]), (float)shading.GetColorSpace()[2], new SKPoint((float)shading.GetColorSpace()[3], (float)shading.GetColorSpace()[4]), (float)shading.GetColorSpace()[5], colors, SKShaderTileMode.Clamp);
    }

    /// <summary>
    /// Chooses the builder by runtime type, checked in order: PdfShadingInfo becomes a linear
    /// gradient, then ShadingInfo a conical one, and anything else an empty shader. Each result is
    /// cached under the shading.
    /// </summary>
    public SKShader GetShadingShader(PdfShading shading)
    {
        if (shadingShaders.TryGetValue(shading, out var shader))
            return shader;
        if (shading is PdfShadingInfo axial)
            shader = CreateAxialShader(axial);
        else if (shading is ShadingInfo radial)
            shader = CreateRadialShader(radial);
        else
            shader = SKShader.CreateEmpty();
        shadingShaders[shading] = shader;
        return shader;
    }

    /// <summary>
    /// Keyed by source object; the values belong to the cache until Dispose.
    /// </summary>
    private readonly Dictionary<FontDescriptor3, SKTypeface> typefaces;
    private readonly Dictionary<PdfTilingPattern, SKShader> tilingShaders;
    private readonly Dictionary<PdfShadingPattern, SKShader> shadingPatternShaders;
    private readonly Dictionary<PdfShading, SKShader> shadingShaders;
    private readonly Dictionary<PdfDictionary, SKShader> formShaders;
    private bool disposed;
}
