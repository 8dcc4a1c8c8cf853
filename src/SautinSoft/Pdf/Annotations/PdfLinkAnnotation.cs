/*
 * Wraps a PDF link annotation dictionary and exposes its destination, action chain, highlight mode
 * and quadrilaterals as typed properties. Each property reads and writes entries of that
 * dictionary directly. Destination and DestinationName share the Dest entry, so setting one
 * replaces the other. Create builds a new Annot/Link dictionary and sets defaults through the
 * properties. CloneFor makes the copy, assigns the target document, then runs CopyFrom, which
 * shares the action chain within one document but rebuilds the supported actions across documents.
 * The nested collection maps the flat QuadPoints array to quads of eight numbers each.
 */
namespace SautinSoft.Pdf.Annotations;

using System;
using System.Collections.Generic;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Represents a link annotation.
/// </summary>
public sealed partial class PdfLinkAnnotation : PdfAnnotation
{
    /// <summary>
    /// Backed by the A entry through the three delegates passed in the constructor, so the
    /// collection holds no actions of its own.
    /// </summary>
    private readonly PdfActionCollection actions;

    /// <summary>
    /// View over the QuadPoints array; it is created lazily when the first quad is inserted.
    /// </summary>
    private readonly QuadPointsCollection quads;

    /// <summary>
    /// The actions chain starts at the A entry; the quads are the QuadPoints array.
    /// </summary>
    private PdfLinkAnnotation(PdfDictionary dictionary) : base(dictionary)
    {
        // The Appearance property casts this base field to PdfLinkAppearance, so it must be given
        // that type here, before any property is used.
        this.appearance2 = new PdfLinkAppearance(this);
        // Getter resolves A only as a dictionary (null otherwise), the setter stores an action
        // under A after making it indirect, and the remover deletes A.
        this.actions = new PdfActionCollection(
            () => DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.A, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary,
            action => this.GetDictionary()[PdfName.A] = action.MakeIndirect(true),
            () => this.GetDictionary().Remove(PdfName.A));
        this.quads = new QuadPointsCollection(this);
    }

    #region Type-specific properties

    /// <summary>
    /// Gets the annotation type.
    /// </summary>
    public override PdfAnnotationType AnnotationType => PdfAnnotationType.Link;

    /// <summary>
    /// Gets the link appearance.
    /// </summary>
    public PdfLinkAppearance Appearance => (PdfLinkAppearance)this.appearance2;

    /// <summary>
    /// Gets or sets the link destination.
    /// </summary>
    public PdfDestination? Destination
    {
        // Only an array Dest yields a destination; a named destination stored as a string or name
        // returns null here and is read through DestinationName instead.
        get => DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Dest, true) is PdfArray destArray ? PdfDestination.FromArray(destArray) : null;
        set
        {
            // Null deletes Dest; any other value overwrites whatever Dest held, including a name
            // written by DestinationName.
            if (value == null)
                this.GetDictionary().Remove(PdfName.Dest);
            else
                this.GetDictionary()[PdfName.Dest] = value.GetCollection().MakeIndirect(false);
        }
    }

    /// <summary>
    /// Gets or sets the name of the link destination.
    /// </summary>
    public string? DestinationName
    {
        get
        {
            PdfBasicObject? dest = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Dest, true);
            // A string Dest comes back through ToString and a name through ToText; an array Dest
            // gives null.
            return dest is PdfString destStr ? destStr.ToString() : dest is PdfName destName ? destName.ToText() : null;
        }
        set
        {
            // Null or empty deletes Dest. Any other value is always written as a PdfString, even
            // if the entry was read as a name.
            if (string.IsNullOrEmpty(value))
                this.GetDictionary().Remove(PdfName.Dest);
            else
                this.GetDictionary()[PdfName.Dest] = PdfString.Create(value!);
        }
    }

    /// <summary>
    /// Gets the link actions.
    /// </summary>
    public PdfActionCollection Actions => this.actions;

    /// <summary>
    /// Gets or sets the link highlight mode.
    /// </summary>
    public PdfHighlightMode HighlightMode
    {
        get
        {
            // A missing H, or one that is not a name, reads as Invert.
            if (DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.H, true, PdfBasicObjectType.Name) is PdfName highlightModeObj)
            {
                if (PdfName.I.Equals(highlightModeObj))
                    return PdfHighlightMode.Invert;

                if (PdfName.N.Equals(highlightModeObj))
                    return PdfHighlightMode.None;

                if (PdfName.O.Equals(highlightModeObj))
                    return PdfHighlightMode.Outline;

                if (PdfName.P.Equals(highlightModeObj))
                    return PdfHighlightMode.Push;

                // Any other name reads as Unknown, which the setter refuses to write back.
                return PdfHighlightMode.Unknown;
            }
            else
                return PdfHighlightMode.Invert;
        }
        set
        {
            // Unknown has no PDF name to store, so writing it throws.
            if (value == PdfHighlightMode.Unknown)
                throw ExceptionFactory.InvalidEnumArgument(new object[] { nameof(value), StringLookup.GetString(-1718231637) });

            // Invert is stored by removing H, because the getter treats a missing entry as Invert;
            // this round-trips without an explicit /I.
            if (value == PdfHighlightMode.Invert)
            {
                this.GetDictionary().Remove(PdfName.H);
                return;
            }

            // Push falls to the default arm and is written as P; an undefined enum value is also
            // written as P.
            PdfName name = value switch
            {
                PdfHighlightMode.None => PdfName.N,
                PdfHighlightMode.Outline => PdfName.O,
                _ => PdfName.P
            };

            this.GetDictionary()[PdfName.H] = name;
        }
    }

    /// <summary>
    /// Gets the collection of quadrilaterals.
    /// </summary>
    /// <remarks>This property represents a collection of quadralitarels encompassing each word or group of contiguous words in the text underlying the annotation. 
    /// The coordinates for each quadrilateral are given in the default user space in counterclockwise order starting from the lower left corner.</remarks>
    public PdfOptionalCollection<PdfQuad> Quads => this.quads;

    #endregion

    #region Factory methods

    /// <summary>
    /// Sets the destination of the link annotation to a specific page and view type.
    /// </summary>
    /// <param name="page">The page to link to.</param>
    /// <param name="viewType">The type of view to display the page.</param>
    /// <param name="parameters">Optional parameters for the view type, such as zoom level or coordinates.</param>
    /// <returns>The created destination object.</returns>
    public PdfDestination SetDestination(PdfPage page, PdfDestinationViewType viewType, params double?[] parameters)
    {
        // The destination is fully configured before the Destination setter stores it under Dest,
        // replacing any earlier array or name.
        PdfDestination dest = PdfDestination.CreateDefault();
        dest.Page = page;
        dest.SetView(viewType, parameters);
        this.Destination = dest;
        return dest;
    }

    internal static PdfLinkAnnotation FromDictionary(PdfDictionary dictionary)
    {
        // The constructor runs only if GetOrCreate calls this factory for the dictionary.
        return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfLinkAnnotation(dictionary));
    }

    internal static PdfLinkAnnotation Create()
    {
        PdfDictionary dictionary = PdfDictionary.Create();
        // The dictionary becomes indirect before it is wrapped, matching how annotations are
        // referenced from a page's annotation array.
        dictionary.MakeIndirect(true);
        dictionary[PdfName.Type] = PdfName.Annot;
        dictionary[PdfName.Subtype] = PdfName.Link;

        PdfLinkAnnotation annotation = FromDictionary(dictionary);
        // HighlightMode None writes H = N. Per PDF, the zero border width draws no border, even
        // though a blue colour and solid style are also set.
        annotation.HighlightMode = PdfHighlightMode.None;
        annotation.Appearance.BorderColor = PdfColors.Blue;
        annotation.Appearance.BorderStyle = PdfBorderStyle.Solid;
        annotation.Appearance.BorderDashPattern = PdfLineDashPatterns.Solid;
        annotation.Appearance.BorderWidth = 0;
        return annotation;
    }

    #endregion

    #region Overrides

    private protected override void CopyFrom(PdfAnnotation source)
    {
        base.CopyFrom(source);

        // The target's document decides whether the source's objects can be shared or must be
        // rebuilt. CloneFor sets it before calling this method.
        PdfDocument? document = this.GetDictionary().GetDocument();
        if (document == source.GetDictionary().GetDocument())
        {
            // Same document: the source's A dictionary is made indirect and stored by reference,
            // so both annotations share one action chain.
            if (DictionaryChain.GetEntryResolved(source.GetDictionary(), PdfName.A, true, PdfBasicObjectType.Dictionary) is PdfDictionary aValue)
                this.GetDictionary()[PdfName.A] = aValue.MakeIndirect(true);
        }
        else
        {
            // Different documents: only GoToPageView, OpenFile and OpenWebLink actions are
            // rebuilt; any other action type is skipped. The cast expects the source to be a link
            // annotation.
            foreach (PdfAction action in ((PdfLinkAnnotation)source).Actions)
            {
                switch (action.ActionType)
                {
                    case PdfActionType.GoToPageView:
                        var act1 = (PdfGoToPageViewAction)action;
                        // An empty destination name is replaced by a fixed looked-up string, so
                        // the rebuilt action always has a name.
                        if (string.IsNullOrEmpty(act1.DestinationName))
                            this.Actions.AddGoToPageView(StringLookup.GetString(-1718231620));
                        else
                            this.Actions.AddGoToPageView(act1.DestinationName!);
                        break;
                    case PdfActionType.OpenFile:
                        this.Actions.AddOpenFile(((PdfOpenFileAction)action).FilePath!);
                        break;
                    case PdfActionType.OpenWebLink:
                        this.Actions.AddOpenWebLink(((PdfOpenWebLinkAction)action).Url!);
                        break;
                }
            }
        }

        {
            // Only a string Dest is copied, and the same object is stored. An array or name Dest
            // is not copied.
            if (DictionaryChain.GetEntryResolved(source.GetDictionary(), PdfName.Dest, true) is PdfString dest)
                this.GetDictionary()[PdfName.Dest] = dest;

            {
                // The source's H name is copied as it is. If the source has none, the copy keeps
                // whatever the target already had.
                if (DictionaryChain.GetEntryResolved(source.GetDictionary(), PdfName.H, true, PdfBasicObjectType.Name) is PdfName highlightMode)
                    this.GetDictionary()[PdfName.H] = highlightMode;

                {
                    // PA and QuadPoints are adopted into the target's document before being
                    // stored, unlike Dest and H.
                    if (DictionaryChain.GetEntryResolved(source.GetDictionary(), PdfName.PA, true, PdfBasicObjectType.Dictionary) is PdfDictionary pa)
                        this.GetDictionary()[PdfName.PA] = PdfObjectExtensions2.AdoptContainer(pa, document).MakeIndirect(false);

                    {
                        if (DictionaryChain.GetEntryResolved(source.GetDictionary(), PdfName.QuadPoints, true, PdfBasicObjectType.Array) is PdfArray quadPoints)
                            this.GetDictionary()[PdfName.QuadPoints] = PdfObjectExtensions2.AdoptContainer(quadPoints, document).MakeIndirect(false);
                    }
                }
            }
        }
    }

    internal override PdfAnnotation CloneFor(PdfDocument document)
    {
        // Finishes initialization of this annotation's appearance before its entries are copied.
        this.appearance2.EndInit();
        // Create applies its defaults first; CopyFrom then overwrites only the entries the source
        // has, so missing ones keep Create's values.
        PdfLinkAnnotation copy = Create();
        // The document is set before CopyFrom because that method compares this annotation's
        // document with the source's.
        copy.GetDictionary().Indirect.SetDocument(document);
        copy.CopyFrom(this);
        return copy;
    }

    private sealed class QuadPointsCollection : PdfOptionalCollection<PdfQuad>
    {
        private readonly PdfLinkAnnotation owner;

        /// <summary>
        /// The first delegate resolves QuadPoints only as an array. The second installs a new empty
        /// array under QuadPoints and returns it when one is needed.
        /// </summary>
        internal QuadPointsCollection(PdfLinkAnnotation owner)
            : base(() => DictionaryChain.GetEntryResolved(owner.GetDictionary(), PdfName.QuadPoints, true, new[] { PdfBasicObjectType.Array }) as PdfArray,
                   () =>
                   {
                       var array = PdfArray.Create();
                       owner.GetDictionary()[PdfName.QuadPoints] = array;
                       return array;
                   })
        {
            this.owner = owner;
        }

        private protected override int GetCount()
        {
            if (this.GetCollection() is not PdfArray valueArray)
                return 0;

            // Integer division drops incomplete groups: 19 numbers count as 2 quads.
            return valueArray.Count / 8;
        }

        private protected override IEnumerable<PdfQuad> EnumerateItems()
        {
            if (this.GetCollection() is not PdfArray valueArray)
                yield break;

            // The version and array length are captured up front. Any change made through the
            // collection or to the array during enumeration throws on the next step.
            var expectedVersion = this.version;
            int count = valueArray.Count;
            // Rounds down to whole quads: for 19 numbers quadsCount is 16, so the loop runs at i =
            // 0 and i = 8 and the last 3 numbers are skipped.
            int quadsCount = (count / 8) * 8;
            for (int i = 0; i < quadsCount; i += 8)
            {
                if (expectedVersion != this.version || count != valueArray.Count)
                    throw ExceptionFactory.ObjectModified();

                // A slot that is not a number reads as zero rather than failing.
                var pt0X = ObjectEnumerations.GetItemOrDefault<PdfNumber>(valueArray, i, PdfNumber.Zero).Value;
                var pt0Y = ObjectEnumerations.GetItemOrDefault<PdfNumber>(valueArray, i + 1, PdfNumber.Zero).Value;
                var pt1X = ObjectEnumerations.GetItemOrDefault<PdfNumber>(valueArray, i + 2, PdfNumber.Zero).Value;
                var pt1Y = ObjectEnumerations.GetItemOrDefault<PdfNumber>(valueArray, i + 3, PdfNumber.Zero).Value;
                var pt2X = ObjectEnumerations.GetItemOrDefault<PdfNumber>(valueArray, i + 4, PdfNumber.Zero).Value;
                var pt2Y = ObjectEnumerations.GetItemOrDefault<PdfNumber>(valueArray, i + 5, PdfNumber.Zero).Value;
                var pt3X = ObjectEnumerations.GetItemOrDefault<PdfNumber>(valueArray, i + 6, PdfNumber.Zero).Value;
                var pt3Y = ObjectEnumerations.GetItemOrDefault<PdfNumber>(valueArray, i + 7, PdfNumber.Zero).Value;
                yield return new PdfQuad(new PdfPoint(pt0X, pt0Y), new PdfPoint(pt1X, pt1Y), new PdfPoint(pt2X, pt2Y), new PdfPoint(pt3X, pt3Y));
            }
        }

        private protected override void InsertItem(int index, PdfQuad item)
        {
            PdfArray? valueArray = this.GetCollection() as PdfArray;
            // With no array yet, only index 0 is valid; GetBasicCollection then creates the array
            // through the second base delegate.
            if (valueArray == null)
            {
                if (index != 0)
                    throw new ArgumentOutOfRangeException(nameof(index));

                valueArray = (PdfArray)this.GetBasicCollection()!;
            }

            // The quad index becomes an array offset: quad 2 starts at slot 16. Inserting eight
            // numbers in ascending order keeps the point order X0, Y0 … X3, Y3.
            index *= 8;
            valueArray.Insert(index, PdfNumber.Create(item.Point0.X));
            valueArray.Insert(index + 1, PdfNumber.Create(item.Point0.Y));
            valueArray.Insert(index + 2, PdfNumber.Create(item.Point1.X));
            valueArray.Insert(index + 3, PdfNumber.Create(item.Point1.Y));
            valueArray.Insert(index + 4, PdfNumber.Create(item.Point2.X));
            valueArray.Insert(index + 5, PdfNumber.Create(item.Point2.Y));
            valueArray.Insert(index + 6, PdfNumber.Create(item.Point3.X));
            valueArray.Insert(index + 7, PdfNumber.Create(item.Point3.Y));
        }

        private protected override void RemoveItemAt(int index)
        {
            // Count is in whole quads, so trailing numbers that do not form a quad cannot be
            // removed by index.
            if (index < 0 || index >= this.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            index *= 8;
            PdfArray valueArray = (PdfArray)this.GetCollection()!;
            // Removing at the same offset eight times works because each removal shifts the next
            // number of the quad into that slot.
            for (int i = 8; i > 0; --i)
                valueArray.RemoveAt(index);

            // An emptied array is dropped so QuadPoints does not remain as []. Leftover trailing
            // numbers keep the entry present.
            if (valueArray.Count == 0)
                this.owner.GetDictionary().Remove(PdfName.QuadPoints);
        }

        private protected override void ClearItems()
        {
            // Clear deletes the entry instead of emptying the array, so Count reads 0 and the next
            // insert recreates the array.
            this.owner.GetDictionary().Remove(PdfName.QuadPoints);
        }
    }

    #endregion
}
