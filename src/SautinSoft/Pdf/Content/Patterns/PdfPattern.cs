namespace SautinSoft.Pdf.Content.Patterns;

using SautinSoft.Pdf.Objects;

/// <summary>
/// Represents a pattern.
/// </summary>
/// <remarks>A pattern is determined by an indirect object 
/// of the type Pattern.</remarks>
public abstract class PdfPattern : PdfContentResource
{
    /// <summary>
    /// Gets a value that specifies the type of pattern.
    /// </summary>
    /// <value>One of the <see cref="PdfPatternType"/> values.</value>
    public abstract PdfPatternType PatternType { get; }

    private protected PdfPattern(PdfDictionary dictionary) : base(dictionary) { }

    /// <summary>
    /// Gets or sets a matrix that maps the pattern's coordinate space to the default coordinate space 
    /// of the content in which the pattern is used.
    /// </summary>
    public PdfMatrix Transform
    {
        get
        {
            // A missing Matrix entry means the identity matrix.
            if (DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Matrix, true, new[] { PdfBasicObjectType.Array }) is PdfArray matrix)
                return PdfMatrix.FromArray(matrix);
            return PdfMatrix.Identity;
        }
        set
        {
            // Identity is stored by removing the entry, which the getter also reads as identity.
            if (value == PdfMatrix.Identity)
            {
                this.GetDictionary().Remove(PdfName.Matrix);
                return;
            }
            // The array order is [M11 M12 M21 M22 OffsetX OffsetY].
            this.GetDictionary()[PdfName.Matrix] = PdfArray.Create<PdfNumber>(
                PdfNumber.Create(value.M11), 
                PdfNumber.Create(value.M12), 
                PdfNumber.Create(value.M21), 
                PdfNumber.Create(value.M22), 
                PdfNumber.Create(value.OffsetX), 
                PdfNumber.Create(value.OffsetY));
        }
    }

    /// <summary>
    /// PatternType 1 gives a tiling pattern and 2 gives a shading pattern. Any other value throws.
    /// </summary>
    internal static PdfPattern FromDictionary(PdfDictionary dictionary)
    {
        var patternType = (PdfInteger)DictionaryChain.GetEntryResolved(dictionary, PdfName.PatternType, new[] { PdfBasicObjectType.Number })!;
        switch (patternType.Value)
        {
            case 1:
                return PdfTilingPattern.FromDictionary(dictionary);
            case 2:
                return PdfShadingPattern.FromDictionary(dictionary);
            default:
                throw InvalidPdfDictionaryEntryException.CreateInvalidValue(dictionary, PdfName.PatternType, patternType, new[] { PdfBasicObjectType.Number });
        }
    }
}
