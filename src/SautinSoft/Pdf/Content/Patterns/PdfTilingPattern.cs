namespace SautinSoft.Pdf.Content.Patterns;

using SautinSoft.Pdf.Objects;

using System;

/// <summary>
/// Represents the tiling pattern.
/// A tiling pattern consists of a small graphical figure called a pattern cell.
/// </summary>
/// <remarks>
/// Painting with the pattern replicates the cell at fixed horizontal and vertical intervals 
/// to fill the area. The content stream of the pattern's pattern cell specifies the graphics to be painted.
/// </remarks>
public sealed class PdfTilingPattern : PdfPattern
{
    /// <summary>
    /// The cached content, rebuilt by Content when the Resources dictionary changes.
    /// </summary>
    PdfContent? resources;

    private PdfTilingPattern(PdfDictionary dictionary) : base(dictionary) { }

    /// <summary>
    /// Initializes the new instance of the <see cref="PdfTilingPattern"/> type from the location in the specified document.
    /// </summary>
    /// <param name="document">Document in which the object should be located.</param>
    /// <param name="size">Pattern cell size.</param>
    public PdfTilingPattern(PdfDocument document, PdfSize size) : this(((PdfStream)PdfIndirectObject.Create(PdfStream.Create()).GetParent()).Dictionary)
    {
        if (document is null)
            throw new ArgumentNullException(nameof(document));
        // Only zero is rejected here. Negative sizes are passed through.
        if (size.Width == 0 || size.Height == 0)
            throw new ArgumentException("It is unacceptable that the width and height are equal to zero.");
        var dict = this.GetDictionary();
        dict.Stream!.Indirect.SetDocument(document);
        dict.Stream.Filters.AddFilter(Filters.PdfFilterType.FlateDecode);
        dict[PdfName.PatternType] = PdfInteger.Create(1);
        // TilingType 1 means constant spacing.
        dict[PdfName.TilingType] = PdfInteger.Create(1); //Constant spacing
        dict[PdfName.Resources] = PdfDictionary.Create();
        this.IsColored = true;
        // The cell spans 0,0 to the size, and the steps equal the size, so cells abut without
        // gaps. For example, 20×10 gives BBox [0 0 20 10], XStep 20 and YStep 10.
        this.SetBoundingBox(0, 0, size.Width, size.Height);
        this.XStep = size.Width;
        this.YStep = size.Height;
    }

    /// <summary>
    /// Gets a value that specifies the type of pattern. Always returns <see cref="PdfPatternType.Tiling"/>.
    /// </summary>
    public override PdfPatternType PatternType => PdfPatternType.Tiling;

    /// <summary>
    /// Gets a content of the tiling pattern(or pattern cell).
    /// </summary>
    public PdfContent Content
    {
        get
        {
            // A missing Resources entry falls back to empty resources.
            var dictionary = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Resources, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
            var currentResources = dictionary is not null ? PdfResources.FromDictionary(dictionary) : PdfResources.Empty;
            // The content is rebuilt only when the resources differ from those the cache was built
            // with.
            if (this.resources is null || this.resources.GetContext() != currentResources)
                this.resources = PdfContent.CreateFromPattern(this, currentResources);
            return this.resources;
        }
    }

    /// <summary>
    /// Gets a value determining how the colour of the pattern cell is specified.
    /// </summary>
    /// <value>
    /// <see langword="true"/> — for a coloured tiling pattern, 
    /// the colour is specified within the pattern cell; otherwise, <see langword="false"/> — 
    /// for an uncoloured tiling pattern, all paint operations 
    /// within the pattern cell must specify a coloured tiling pattern.
    /// Only operations that specify shapes are “paint” operations 
    /// and are thus subject to colour restrictions.
    /// </value>
    public bool IsColored
    {
        // PaintType is required. Only 1 reads as coloured, so 2 or any other value gives false.
        get => ((PdfInteger)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.PaintType, new[] { PdfBasicObjectType.Number })!).Value == 1;
        set => this.GetDictionary()[PdfName.PaintType] = value ? PdfInteger.Create(1) : PdfInteger.Create(2);
    }

    /// <summary>
    /// Gets a boundaries that define pattern cell clipping region.
    /// </summary>
    /// <returns>A set of boundaries that define the boundaries of the pattern cell. 
    /// </returns>
    public PdfRectangle BoundingBox
    {
        get => PdfRectangle.FromArray((PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.BBox, new[] { PdfBasicObjectType.Array })!);
        set
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));
            // The rectangle's collection is adopted into the pattern's document and stored as a
            // direct object.
            this.GetDictionary()[PdfName.BBox] = PdfObjectExtensions2.AdoptContainer(value.GetCollection(), this.GetDictionary().GetDocument()).MakeIndirect(false);
        }
    }

    /// <summary>
    /// Sets the boundaries that define the boundaries of the pattern cell. 
    /// These boundaries are used to clip the pattern cell.
    /// </summary>
    public void SetBoundingBox(double left, double bottom, double right, double top)
    {
        // The array order is [left bottom right top].
        this.GetDictionary()[PdfName.BBox] = PdfArray.Create<PdfNumber>(
            PdfNumber.Create(left),
            PdfNumber.Create(bottom),
            PdfNumber.Create(right),
            PdfNumber.Create(top));
    }

    /// <summary>
    /// Gets or sets a horizontal spacing of the pattern cell. You can get this value only for a constant spacing tiling pattern.
    /// </summary>
    public double XStep
    {
        get => ((PdfNumber)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.XStep, new[] { PdfBasicObjectType.Number })!).Value;
        set
        {
            // Zero is rejected, but negative steps are accepted.
            if (value == 0)
                throw new ArgumentException("It is unacceptable that value is equal to zero.");
            this.GetDictionary()[PdfName.XStep] = PdfNumber.Create(value);
        }
    }

    /// <summary>
    /// Gets or sets a vertical spacing of the pattern cell. You can get this value only for a constant spacing tiling pattern.
    /// </summary>
    public double YStep
    {
        get => ((PdfNumber)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.YStep, new[] { PdfBasicObjectType.Number })!).Value;
        set
        {
            if (value == 0)
                throw new ArgumentException("It is unacceptable that value is equal to zero.");
            this.GetDictionary()[PdfName.YStep] = PdfNumber.Create(value);
        }
    }

    internal static PdfTilingPattern FromDictionary(PdfDictionary dictionary)
        => PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfTilingPattern(dictionary));
}
