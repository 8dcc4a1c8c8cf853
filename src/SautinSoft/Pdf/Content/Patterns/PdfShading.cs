namespace SautinSoft.Pdf.Content.Patterns;

using SautinSoft.Pdf.Objects;

using System;
using System.Linq;

using PdfColorSpace = Colors.PdfColorSpace;

/// <summary>
/// Represents the shading patterns, or simply shadings.
/// </summary>
/// <remarks>
/// A shading defines a gradient fill that varies colour and opacity across an area, 
/// independent of the resolution of the target output device. A shading may 
/// be used either to fill an area directly or to establish a pattern 
/// for painting.
/// </remarks>
public class PdfShading : PdfContentResource
{
    private protected PdfShading(PdfDictionary dictionary) : base(dictionary) { }

    /// <summary>
    /// Gets a colour space.
    /// </summary>
    internal PdfColorSpace GetColorSpace()
    {
        // The colour space can be given either as a name or as an array.
        var colorSpace = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.ColorSpace, new[] { PdfBasicObjectType.Array, PdfBasicObjectType.Name })!;
        if (colorSpace is PdfName name)
            return PdfColorSpace.FromName(name);
        return PdfColorSpace.FromArray((PdfArray)colorSpace);
    }

    /// <summary>
    /// Gets an array of colour component values to be used 
    /// when a colour component falls outside the shading's colour space.
    /// </summary>
    internal PdfColor? GetBackground()
    {
        // The background components are interpreted in the shading's own colour space.
        var background = (PdfArray?)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Background, true, new[] { PdfBasicObjectType.Array });
        if (background is null)
            return null;
        return new PdfColor(this.GetColorSpace(), background.Select(e => ((PdfNumber)e).Value).ToArray());
    }

    /// <summary>
    /// Gets the shading's bounding box.
    /// </summary>
    /// <value>The shading's bounding box; otherwise, <b>null</b>.</value>
    internal PdfRectangle? GetBoundingBox()
    {
        // BBox is optional. Without it this returns null.
        var bbox = (PdfArray?)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.BBox, true, new[] { PdfBasicObjectType.Array });
        if (bbox is null)
            return null;
        return PdfRectangle.FromArray(bbox);
    }

    /// <summary>
    /// Gets a flag indicating whether to filter the shading function 
    /// to improve smoothness of the shaded areas.
    /// </summary>
    internal bool GetAntiAlias()
    {
        // AntiAlias defaults to false when the entry is missing.
        return DictionaryChain.GetEntryOrDefault<PdfBoolean>(this.GetDictionary(), PdfName.AntiAlias, PdfBoolean.False).Value;
    }

    /// <summary>
    /// Determines the type of shading from a dictionary and entails a corresponding instance of a <see cref="PdfShading"/> class.
    /// </summary>
    /// <param name="dictionary">
    /// Contains all attributes of the shading.
    /// The <see cref="PdfName.ShadingType"/> key must exist in the dictionary.</param>
    public static PdfShading FromDictionary(PdfDictionary dictionary)
    {
        // ShadingType 1 wraps the dictionary in the base class. Types 2 and 3 go to their own
        // factories.
        if (dictionary is null)
            throw new ArgumentNullException(nameof(dictionary));
        var shadingType = (PdfInteger)DictionaryChain.GetEntryResolved(dictionary, PdfName.ShadingType, new[] { PdfBasicObjectType.Number })!;
        switch (shadingType.Value)
        {
            case 1:
                return PdfObjectExtensions.GetOrCreate<PdfShading>(dictionary, () => new PdfShading(dictionary));
            case 2:
                return PdfShadingInfo.Create(dictionary);
            case 3:
                return ShadingInfo.FromDictionary2(dictionary);
            case 4:
            case 5:
            case 6:
            case 7:
                // Types 4–7 need a stream. Without one, the switch falls through to the
                // invalid-value exception.
                if (dictionary.Stream is not null)
                    return PdfObjectExtensions.GetOrCreate<PdfShading>(dictionary, 
                        () => new PdfShading(dictionary));
                break;
        }
        throw InvalidPdfDictionaryEntryException.CreateInvalidValue(dictionary, PdfName.ShadingType, shadingType, new[] { PdfBasicObjectType.Number });
    }
}
