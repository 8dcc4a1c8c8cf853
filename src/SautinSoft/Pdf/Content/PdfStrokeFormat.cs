/*
 * A live view over one element's stroking state. Every getter reads the element's current
 * ContentScope and falls back to ContentScope.Default or ExtGStateSnapshot.Default when the scope
 * leaves a value unset. Every setter first checks its input and builds the PDF object once. It
 * then passes ApplyFormat a delegate that writes that object into each target's scope. The wrapper
 * holds no values of its own, so reads always show the element's current scope.
 */
using System;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

public sealed class PdfStrokeFormat
{
    private readonly PdfVisualContentElement element;

    public bool IsApplied
    {
        get
        {
            // A content group is not itself marked as stroking, so it counts as stroked when its
            // text format is stroked.
            if (!GetElement().GetScope().IsStroking.Value)
            {
                if (GetElement() is PdfContentGroup)
                {
                    return GetElement().Format.Text.IsStroked;
                }
                return false;
            }
            return true;
        }
        set
        {
            // Text elements keep a separate stroked flag in their text format, so both that flag
            // and the scope flag are set to keep them in step.
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.IsStroking = PdfBoolean.FromValue(value);
                if (target is PdfTextContent)
                {
                    target.Format.Text.IsStroked = value;
                }
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    public PdfColor Color
    {
        get
        {
            return GetElement().GetScope().StrokeColor ?? ContentScope.Default.StrokeColor.Value;
        }
        set
        {
            // The color is adopted into the element's document once, outside the delegate, so
            // every target's scope gets the same adopted color object.
            PdfColor pdfColor = PdfObjectExtensions2.AdoptColor(value, ((PdfContentElement)GetElement()).GetDocument());
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.StrokeColor = pdfColor;
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    public double Opacity
    {
        get
        {
            return (GetElement().GetScope().ExtGState.StrokeAlpha ?? ExtGStateSnapshot.Default.StrokeAlpha).Value;
        }
        set
        {
            // Accepts the closed range 0 to 1, so 0 and 1 pass and 1.5 or -0.1 throws before any
            // scope is touched.
            if (value < 0.0 || value > 1.0)
            {
                throw ExceptionFactory.ArgumentOutOfRange(new object[] { StringLookup.Get(-1718217828), value, 0, 1 });
            }
            // The number is created once and the same instance is given to each target's scope.
            PdfNumber stroke_CA = PdfNumber.Create(value);
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.ExtGState.StrokeAlpha = stroke_CA;
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    public double Width
    {
        get
        {
            return (GetElement().GetScope().ExtGState.LineWidth ?? ExtGStateSnapshot.Default.LineWidth).Value;
        }
        set
        {
            // A width of zero is accepted and only negative widths throw.
            if (value < 0.0)
            {
                throw ExceptionFactory.ArgumentTooSmall(new object[] { StringLookup.Get(-1718217828), value, 0 });
            }
            PdfNumber stroke_W = PdfNumber.Create(value);
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.ExtGState.LineWidth = stroke_W;
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    public PdfLineCap LineCap
    {
        get
        {
            return (PdfLineCap)(GetElement().GetScope().ExtGState.LineCap ?? ExtGStateSnapshot.Default.LineCap).Value;
        }
        set
        {
            // Checks the underlying integer, so an out-of-range cast such as (PdfLineCap)3 throws
            // rather than being stored.
            if ((int)value < 0 || (int)value > 2)
            {
                throw ExceptionFactory.ArgumentOutOfRange(new object[] { StringLookup.Get(-1718217828), value, StringLookup.Get(-1718233378), StringLookup.Get(-1718233365) });
            }
            PdfInteger stroke_LC = PdfInteger.Create((int)value);
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.ExtGState.LineCap = stroke_LC;
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    public PdfLineJoin LineJoin
    {
        get
        {
            return (PdfLineJoin)(GetElement().GetScope().ExtGState.LineJoin ?? ExtGStateSnapshot.Default.LineJoin).Value;
        }
        set
        {
            // Same integer range check as LineCap: only the values 0 to 2 pass.
            if ((int)value < 0 || (int)value > 2)
            {
                throw ExceptionFactory.ArgumentOutOfRange(new object[] { StringLookup.Get(-1718217828), value, StringLookup.Get(-1718233354), StringLookup.Get(-1718233470) });
            }
            PdfInteger stroke_LJ = PdfInteger.Create((int)value);
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.ExtGState.LineJoin = stroke_LJ;
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    public double MiterLimit
    {
        get
        {
            return (GetElement().GetScope().ExtGState.MiterLimit ?? ExtGStateSnapshot.Default.MiterLimit).Value;
        }
        set
        {
            // A miter limit below 1 throws, while exactly 1 is accepted.
            if (value < 1.0)
            {
                throw ExceptionFactory.ArgumentTooSmall(new object[] { StringLookup.Get(-1718217828), value, 1 });
            }
            PdfNumber stroke_M = PdfNumber.Create(value);
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.ExtGState.MiterLimit = stroke_M;
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    public PdfLineDashPattern DashPattern
    {
        get
        {
            // The stored dash array is parsed back into a PdfLineDashPattern on each read, so each
            // read returns a new pattern.
            return PdfLineDashPattern.FromPdfArray(GetElement().GetScope().ExtGState.DashArray ?? ExtGStateSnapshot.Default.DashArray);
        }
        set
        {
            // Builds the nested form of dash lengths followed by phase. For example, Array {3, 2}
            // with Phase 0 becomes [[3 2] 0]. The outer array is attached to the element's
            // document before use.
            PdfArray stroke_D = PdfArray.Create();
            stroke_D.SetDocument(((PdfContentElement)GetElement()).GetDocument());
            stroke_D.Add(PdfArray.Create(value.Array.Select((double item) => PdfNumber.Create(item))));
            stroke_D.Add(PdfNumber.Create(value.Phase));
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.ExtGState.DashArray = stroke_D;
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    public bool IsAdjusted
    {
        get
        {
            return (GetElement().GetScope().ExtGState.StrokeAdjustment ?? ExtGStateSnapshot.Default.StrokeAdjustment).Value;
        }
        set
        {
            Action<PdfVisualContentElement, ContentScope> action = delegate(PdfVisualContentElement target, ContentScope scope)
            {
                scope.ExtGState.StrokeAdjustment = PdfBoolean.FromValue(value);
            };
            GetElement().ApplyFormat(action, true);
        }
    }

    /// <summary>
    /// The wrapper keeps only the element reference, so every read and write goes through that
    /// element's current scope.
    /// </summary>
    internal PdfStrokeFormat(PdfVisualContentElement element)
    {
        this.element = element;
    }

    internal PdfVisualContentElement GetElement()
    {
        return element;
    }
}
