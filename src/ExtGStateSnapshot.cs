/*
 * Holds one value for each PDF extended graphics state parameter as a public PDF object field, and
 * keeps a shared Default snapshot built in the static constructor with values such as line width
 * 1, miter limit 10 and both alphas 1. The static Accessors table maps each ExtGState dictionary
 * key to a getter and setter over those fields, so callers can read or apply a parameter by its
 * key. Equality first compares eight fields directly, using DashArraysEqual and FontArraysEqual
 * for the two arrays, and then requires EnumerateDifferingKeys to yield nothing. Clone gives a
 * shallow copy that can be changed without touching the source snapshot.
 */
using SautinSoft.Pdf.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Not serialized.
/// Isn't one of the main object of PDF.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed partial class ExtGStateSnapshot : IEquatable<ExtGStateSnapshot>
{
    /// <summary>
    /// One shared instance whose fields are public and mutable, so a change made through it would
    /// be seen by every user; Clone it before changing anything.
    /// </summary>
    public static readonly ExtGStateSnapshot Default;

    /// <summary>
    /// Holds 18 names, and each one also has an entry in Accessors; it leaves out LW, LC, LJ, ML,
    /// D, RI, Font and FL, which are the eight parameters that Equals compares field by field.
    /// </summary>
    public static readonly PdfName[] ExtGStateKeys;

    /// <summary>
    /// Maps 26 ExtGState keys to a getter and setter over one field each, so Get on one snapshot
    /// followed by Set on another copies that parameter; setters for typed fields cast the value
    /// and throw InvalidCastException on a wrong type, which leaves the field unchanged.
    /// </summary>
    public static readonly Dictionary<PdfName, (Func<ExtGStateSnapshot, PdfBasicObject> Get, Action<ExtGStateSnapshot, PdfBasicObject> Set)> Accessors;

    public PdfNumber LineWidth;

    public PdfInteger LineCap;

    public PdfInteger LineJoin;

    public PdfNumber MiterLimit;

    public PdfName RenderingIntent;

    public PdfNumber Flatness;

    public PdfBoolean OverprintStroke;

    public PdfBoolean OverprintFill;

    public PdfInteger OverprintMode;

    /// <summary>
    /// This field and the transfer, undercolor and halftone fields below are typed as
    /// PdfBasicObject, so their setters store any value without a cast; each defaults to
    /// PdfBasicObject.Null.
    /// </summary>
    public PdfBasicObject BlackGeneration;

    public PdfBasicObject SecondBlackGeneration;

    public PdfBasicObject UndercolorRemoval;

    public PdfBasicObject SecondUndercolorRemoval;

    public PdfBasicObject TransferFunction;

    public PdfBasicObject SecondTransferFunction;

    public PdfBasicObject Halftone;

    public PdfNumber SmoothnessTolerance;

    public PdfBoolean StrokeAdjustment;

    public PdfBasicObject BlendMode;

    public PdfBasicObject SoftMask;

    public PdfNumber StrokeAlpha;

    public PdfNumber FillAlpha;

    public PdfBoolean AlphaIsShape;

    public PdfBoolean TextKnockout;

    /// <summary>
    /// Dash pattern as [array phase].
    /// </summary>
    public PdfArray cla;

    /// <summary>
    /// Font as [font-dictionary size].
    /// </summary>
    public PdfArray cld;

    /// <summary>
    /// Each of these properties reads and writes the named field directly, so the two names share
    /// one storage; for example, setting ckw changes LineWidth.
    /// </summary>
    public PdfArray DashArray { get => cla; set => cla = value; }

    public PdfNumber ckw { get => LineWidth; set => LineWidth = value; }

    public PdfInteger ckx { get => LineCap; set => LineCap = value; }

    public PdfInteger cky { get => LineJoin; set => LineJoin = value; }

    public PdfNumber ckz { get => MiterLimit; set => MiterLimit = value; }

    public PdfBoolean clp { get => StrokeAdjustment; set => StrokeAdjustment = value; }

    public PdfNumber G { get => StrokeAlpha; set => StrokeAlpha = value; }

    public PdfNumber K { get => FillAlpha; set => FillAlpha = value; }

    public PdfArray J { get => cld; set => cld = value; }

    public ExtGStateSnapshot()
    {
    }

    static ExtGStateSnapshot()
    {
        // The dash pattern [[] 0] is the solid line of the PDF model, and cld is null because no
        // font is set; Flatness gets a PdfInteger stored in a PdfNumber field.
        ExtGStateSnapshot defaults = new()
        {
            LineWidth = PdfNumber.Create(1.0),
            LineCap = PdfInteger.Zero2,
            LineJoin = PdfInteger.Zero2,
            MiterLimit = PdfNumber.Create(10.0),
            cla = PdfArray.Create<PdfBasicObject>(PdfArray.Create(), PdfNumber.Zero),
            RenderingIntent = PdfName.RelativeColorimetric,
            Flatness = PdfInteger.Create(1),
            cld = null,
            OverprintStroke = PdfBoolean.False,
            OverprintFill = PdfBoolean.False,
            OverprintMode = PdfInteger.Zero2,
            BlackGeneration = PdfBasicObject.Null,
            SecondBlackGeneration = PdfBasicObject.Null,
            UndercolorRemoval = PdfBasicObject.Null,
            SecondUndercolorRemoval = PdfBasicObject.Null,
            TransferFunction = PdfBasicObject.Null,
            SecondTransferFunction = PdfBasicObject.Null,
            Halftone = PdfBasicObject.Null,
            SmoothnessTolerance = PdfNumber.Zero,
            StrokeAdjustment = PdfBoolean.False,
            BlendMode = PdfName.Normal,
            SoftMask = PdfName.None,
            StrokeAlpha = PdfNumber.Create(1.0),
            FillAlpha = PdfNumber.Create(1.0),
            AlphaIsShape = PdfBoolean.False,
            TextKnockout = PdfBoolean.True
        };
        Default = defaults;
        ExtGStateKeys = new PdfName[] {
            PdfName.OP,
            PdfName.op,
            PdfName.OPM,
            PdfName.BG,
            PdfName.BG2,
            PdfName.UCR,
            PdfName.UCR2,
            PdfName.TR,
            PdfName.TR2,
            PdfName.HT,
            PdfName.SM,
            PdfName.SA,
            PdfName.BM,
            PdfName.SMask,
            PdfName.CA,
            PdfName.ca,
            PdfName.AIS,
            PdfName.TK
        };
        Accessors = new Dictionary<PdfName, (Func<ExtGStateSnapshot, PdfBasicObject>, Action<ExtGStateSnapshot, PdfBasicObject>)>();
        // Every entry follows this pattern: the getter returns the field and the setter assigns
        // it, so passing a PdfName for LW throws during the cast.
        Accessors[PdfName.LW] = ((ExtGStateSnapshot state) => state.LineWidth, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.LineWidth = (PdfNumber)value;
        });
        Accessors[PdfName.LC] = ((ExtGStateSnapshot state) => state.LineCap, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.LineCap = (PdfInteger)value;
        });
        Accessors[PdfName.LJ] = ((ExtGStateSnapshot state) => state.LineJoin, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.LineJoin = (PdfInteger)value;
        });
        Accessors[PdfName.ML] = ((ExtGStateSnapshot state) => state.MiterLimit, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.MiterLimit = (PdfNumber)value;
        });
        Accessors[PdfName.D] = ((ExtGStateSnapshot state) => state.cla, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            PdfArray pdfArray = (PdfArray)value;
            // These results are thrown away; the casts only check that item 0 resolves to an array
            // and item 1 to a number, and a mismatch throws before state.cla is assigned, so the
            // old pattern is kept.
            _ = (PdfArray)ObjectEnumerations.GetResolvedItem(pdfArray, 0, new[] { PdfBasicObjectType.Array });
            _ = (PdfNumber)ObjectEnumerations.GetResolvedItem(pdfArray, 1, new[] { PdfBasicObjectType.Number });
            state.cla = pdfArray;
        });
        Accessors[PdfName.RI] = ((ExtGStateSnapshot state) => state.RenderingIntent, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.RenderingIntent = (PdfName)value;
        });
        Accessors[PdfName.OP] = ((ExtGStateSnapshot state) => state.OverprintStroke, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.OverprintStroke = (PdfBoolean)value;
        });
        Accessors[PdfName.op] = ((ExtGStateSnapshot state) => state.OverprintFill, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.OverprintFill = (PdfBoolean)value;
        });
        Accessors[PdfName.OPM] = ((ExtGStateSnapshot state) => state.OverprintMode, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.OverprintMode = (PdfInteger)value;
        });
        Accessors[PdfName.Font] = ((ExtGStateSnapshot state) => state.cld, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            PdfArray pdfArray = (PdfArray)value;
            // Item 0 is fetched as an indirect item that must be a dictionary and item 1 is
            // resolved as a number; the results are unused, and both calls run before state.cld is
            // assigned.
            ObjectEnumerations.GetIndirectItem(pdfArray, 0, new[] { PdfBasicObjectType.Dictionary });
            ObjectEnumerations.GetResolvedItem(pdfArray, 1, new[] { PdfBasicObjectType.Number });
            state.cld = pdfArray;
        });
        Accessors[PdfName.BG] = ((ExtGStateSnapshot state) => state.BlackGeneration, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            // No cast here, so a name, a dictionary or a stream is stored as given.
            state.BlackGeneration = value;
        });
        Accessors[PdfName.BG2] = ((ExtGStateSnapshot state) => state.SecondBlackGeneration, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.SecondBlackGeneration = value;
        });
        Accessors[PdfName.UCR] = ((ExtGStateSnapshot state) => state.UndercolorRemoval, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.UndercolorRemoval = value;
        });
        Accessors[PdfName.UCR2] = ((ExtGStateSnapshot state) => state.SecondUndercolorRemoval, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.SecondUndercolorRemoval = value;
        });
        Accessors[PdfName.TR] = ((ExtGStateSnapshot state) => state.TransferFunction, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.TransferFunction = value;
        });
        Accessors[PdfName.TR2] = ((ExtGStateSnapshot state) => state.SecondTransferFunction, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.SecondTransferFunction = value;
        });
        Accessors[PdfName.HT] = ((ExtGStateSnapshot state) => state.Halftone, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.Halftone = value;
        });
        // The cast is to PdfNumber, the same type that holds the PdfInteger default.
        Accessors[PdfName.FL] = ((ExtGStateSnapshot state) => state.Flatness, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.Flatness = (PdfNumber)value;
        });
        Accessors[PdfName.SM] = ((ExtGStateSnapshot state) => state.SmoothnessTolerance, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.SmoothnessTolerance = (PdfNumber)value;
        });
        Accessors[PdfName.SA] = ((ExtGStateSnapshot state) => state.StrokeAdjustment, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.StrokeAdjustment = (PdfBoolean)value;
        });
        Accessors[PdfName.BM] = ((ExtGStateSnapshot state) => state.BlendMode, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.BlendMode = value;
        });
        Accessors[PdfName.SMask] = ((ExtGStateSnapshot state) => state.SoftMask, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.SoftMask = value;
        });
        Accessors[PdfName.CA] = ((ExtGStateSnapshot state) => state.StrokeAlpha, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.StrokeAlpha = (PdfNumber)value;
        });
        Accessors[PdfName.ca] = ((ExtGStateSnapshot state) => state.FillAlpha, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.FillAlpha = (PdfNumber)value;
        });
        Accessors[PdfName.AIS] = ((ExtGStateSnapshot state) => state.AlphaIsShape, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.AlphaIsShape = (PdfBoolean)value;
        });
        Accessors[PdfName.TK] = ((ExtGStateSnapshot state) => state.TextKnockout, delegate (ExtGStateSnapshot state, PdfBasicObject value)
        {
            state.TextKnockout = (PdfBoolean)value;
        });
    }

    /// <summary>
    /// Two arrays are equal when they are the same object, including both null, or when their dash
    /// elements match value by value and their phases are equal under object.Equals; for example,
    /// two separate [[3 2] 0] arrays are equal, while [[3 2] 0] and [[3] 0] are not.
    /// </summary>
    public static bool DashArraysEqual(PdfArray first, PdfArray second)
    {
        if ((object)first == (object)second)
        {
            return true;
        }
        if (first != null && second != null)
        {
            // Items of the inner dash array are cast to PdfNumber without resolving, so a
            // non-number element throws InvalidCastException instead of giving false.
            return ((PdfArray)ObjectEnumerations.GetResolvedItem(first, 0, new[] { PdfBasicObjectType.Array })).Select((PdfBasicObject item) => ((PdfNumber)item).Value).SequenceEqual(((PdfArray)ObjectEnumerations.GetResolvedItem(second, 0, new[] { PdfBasicObjectType.Array })).Select((PdfBasicObject item) => ((PdfNumber)item).Value)) && object.Equals((PdfNumber)ObjectEnumerations.GetResolvedItem(first, 1, new[] { PdfBasicObjectType.Number }), (PdfNumber)ObjectEnumerations.GetResolvedItem(second, 1, new[] { PdfBasicObjectType.Number }));
        }
        return false;
    }

    /// <summary>
    /// Both arrays must have the same count; with two items, the resolved font dictionaries must be
    /// the very same object and the sizes must be equal under object.Equals, so two separate but
    /// identical dictionaries at size 12 compare unequal; two empty arrays compare equal.
    /// </summary>
    public static bool FontArraysEqual(PdfArray first, PdfArray second)
    {
        if ((object)first == (object)second)
        {
            return true;
        }
        return first != null && second != null && first.Count == second.Count && (first.Count == 0 || ((object)ObjectEnumerations.GetResolvedItem(first, 0, new[] { PdfBasicObjectType.Dictionary }) == (object)ObjectEnumerations.GetResolvedItem(second, 0, new[] { PdfBasicObjectType.Dictionary }) && object.Equals(ObjectEnumerations.GetResolvedItem(first, 1, new[] { PdfBasicObjectType.Number }), ObjectEnumerations.GetResolvedItem(second, 1, new[] { PdfBasicObjectType.Number }))));
    }

    /// <summary>
    /// Returns a new object that holds this snapshot as y and other as b.
    /// </summary>
    public IEnumerable<PdfName> EnumerateDifferingKeys(ExtGStateSnapshot other)
    {
        return new DifferingKeyEnumerator(-2) { y = this, b = other };
    }

    public bool HasNoDifferingKeys(ExtGStateSnapshot other)
    {
        // Any stops at the first key yielded, so the result is true only when the enumeration
        // yields nothing.
        return !EnumerateDifferingKeys(other).Any();
    }

    /// <summary>
    /// other must not be null, because its fields are read at once; the object overload filters
    /// null out. The eight direct comparisons come first, and the key enumeration runs only if all
    /// of them match.
    /// </summary>
    public bool Equals(ExtGStateSnapshot other)
    {
        if (object.Equals(LineWidth, other.LineWidth) && object.Equals(LineCap, other.LineCap) && object.Equals(LineJoin, other.LineJoin) && object.Equals(MiterLimit, other.MiterLimit) && DashArraysEqual(cla, other.cla) && object.Equals(RenderingIntent, other.RenderingIntent) && object.Equals(Flatness, other.Flatness) && FontArraysEqual(cld, other.cld))
        {
            return HasNoDifferingKeys(other);
        }
        return false;
    }

    public override bool Equals(object Obj)
    {
        // Null and objects of any other type give false.
        if (!(Obj is ExtGStateSnapshot snapshot))
        {
            return false;
        }
        return Equals(snapshot);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// MemberwiseClone copies only the field references, so the clone shares its PDF objects with
    /// the source: assigning a field on the clone leaves the source alone, but changing a shared
    /// PdfArray in place affects both.
    /// </summary>
    public ExtGStateSnapshot Clone()
    {
        return (ExtGStateSnapshot)MemberwiseClone();
    }
}
