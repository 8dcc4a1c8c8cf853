/*
 * Reads and sets whether an element's content acts as a clip and which fill rule the clip uses, by
 * querying and updating the element's content scope.
 */
namespace SautinSoft.Pdf.Content;

using System;
using SautinSoft.Pdf.Objects;

public sealed class PdfClipFormat
{
    private readonly PdfVisualContentElement owner;

    internal PdfClipFormat(PdfVisualContentElement owner)
    {
        this.owner = owner;
    }

    internal PdfVisualContentElement GetElement() => this.owner;

    public bool IsApplied 
    { 
        // A content group also reads as clipped when its text format is clipped, even if the
        // scope's Clip flag is false.
        get => this.GetElement().GetContentScope().Clip.Value || this.owner is PdfContentGroup && this.GetElement().Format.Text.IsClipped;

        set
        {
            this.GetElement().UpdateContentScope(
                (owner, element) => 
                {
                    element.Clip = PdfBoolean.FromValue(value); 
                    // Text content keeps its own clipped flag, which is set to the same value as
                    // the scope's Clip entry.
                    if (owner is PdfTextContent)
                        owner.Format.Text.IsClipped = value;
                }, forceSetSource: true); 
        }
    }

    public PdfFillRule Rule
    {
        get => this.GetElement().GetContentScope().EvenOdd.Value ? PdfFillRule.EvenOdd : PdfFillRule.NonzeroWindingNumber;

        set
        {
            // The enum is checked as an int, so only 0 and 1 pass; a value cast from 2 throws.
            if ((int)value < 0 || (int)value > 1)
                throw new ArgumentOutOfRangeException(paramName: nameof(value), actualValue: value,
                    message: "Must be " + nameof(PdfFillRule) + "." + nameof(PdfFillRule.NonzeroWindingNumber) + " or " +
                    nameof(PdfFillRule) + "." + nameof(PdfFillRule.EvenOdd) + ".");

            this.GetElement().UpdateContentScope(
                (owner, element) => element.EvenOdd = PdfBoolean.FromValue(value == PdfFillRule.EvenOdd),
                forceSetSource: true);
        }
    }
}
