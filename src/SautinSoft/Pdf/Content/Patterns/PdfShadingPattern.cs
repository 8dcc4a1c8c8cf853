namespace SautinSoft.Pdf.Content.Patterns;

using SautinSoft.Pdf.Objects;

using System;
using System.Collections.Generic;

/// <remarks>
/// Shading patterns define colour gradient fills that may follow any
/// path. A shading defines a gradient fill that varies colour and 
/// opacity across an area, independent of the resolution of the 
/// target output device. A shading may be used either to fill an 
/// area directly or to establish a shading pattern for painting.
/// </remarks>
public sealed class PdfShadingPattern : PdfPattern
{
    /// <summary>
    /// Private so that instances come only from the public constructor or from FromDictionary.
    /// </summary>
    private PdfShadingPattern(PdfDictionary dictionary) : base(dictionary) { }

    /// <summary>
    /// This is a PattenType 2 indirect object. 
    /// It defines a shading pattern, which defines a gradient fill 
    /// that varies colour and opacity across an area, independent 
    /// of the resolution of the target output device. 
    /// A shading may be used either to fill an area 
    /// directly or to establish a pattern for painting.
    /// </summary>
    /// <param name="document">Document in which the pattern should be located.</param>
    /// <param name="shading">
    /// A shading object, which defines the shading to be used within the pattern.
    /// </param>
    public PdfShadingPattern(PdfDocument document, PdfShading shading) : this(PdfDictionary.Create())
    {
        if (document is null)
            throw new ArgumentNullException(nameof(document));
        if (shading is null)
            throw new ArgumentNullException(nameof(shading));
        // This must run before the Shading assignment, because that setter adopts the shading into
        // this.Document.
        PdfIndirectObject.Create(this.GetDictionary()).SetDocument(document);
        this.GetDictionary()[PdfName.PatternType] = PdfInteger.Create(2);
        this.Shading = shading;
    }

    /// <summary>
    /// Gets a value that specifies the type of pattern. Always returns <see cref="PdfPatternType.Shading"/>.
    /// </summary>
    public override PdfPatternType PatternType => PdfPatternType.Shading;

    /// <summary>
    /// Gets or sets a value that specifies the shading type.
    /// </summary>
    public PdfShading Shading
    {
        get
        {
            // A shading backed by a stream is read through that stream's dictionary.
            var obj = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Shading, new[] { PdfBasicObjectType.Dictionary, PdfBasicObjectType.Stream })!;
            if (obj is PdfStream stream)
                return PdfShading.FromDictionary(stream.Dictionary);
            return PdfShading.FromDictionary((PdfDictionary)obj);
        }
        set
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));
            // The stream is preferred so that its data goes along with the dictionary. The result
            // is stored as an indirect reference.
            var obj = (PdfBasicContainer?)value.GetDictionary().Stream ?? value.GetDictionary();
            this.GetDictionary()[PdfName.Shading] = PdfObjectExtensions2.AdoptContainer(obj, this.GetDictionary().GetDocument()).MakeIndirect(true);
        }
    }

    internal static PdfShadingPattern FromDictionary(PdfDictionary dictionary)
        => PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfShadingPattern(dictionary));
}
