/*
 * One subpath of a path: a start point, a closed flag and its line segments. A subpath can belong
 * to at most one PdfSubpathCollection, tracked by the owner back-reference that the collection
 * sets and clears. Changing the start point or closed flag first tells the owning collection's
 * path content that it changed. An unowned subpath changes silently.
 */
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content;

public sealed class PdfSubpath
{
    private PdfSubpathCollection owner;

    private readonly PdfLineSegmentCollection segments;

    private PdfPoint startPoint;

    private bool isClosed;

    public PdfLineSegmentCollection Segments => segments;

    public PdfPoint StartPoint
    {
        get
        {
            return startPoint;
        }
        set
        {
            // Notification runs before the field is written, and does nothing while the subpath
            // has no owner.
            NotifyChanging();
            startPoint = value;
        }
    }

    public bool IsClosed
    {
        get
        {
            return isClosed;
        }
        set
        {
            NotifyChanging();
            isClosed = value;
        }
    }

    internal PdfSubpath()
    {
        // The segment collection gets this subpath as its parent, so segment edits can reach the
        // same owner chain.
        segments = new PdfLineSegmentCollection(this);
    }

    internal PdfSubpathCollection GetOwner()
    {
        return owner;
    }

    internal void SetOwner(PdfSubpathCollection owner)
    {
        this.owner = owner;
    }

    public PdfSubpath Clone()
    {
        // The clone starts with no owner, so the initializer's setters do not notify anything. The
        // clone can also be added to a collection, because collections reject subpaths that
        // already have an owner.
        PdfSubpath pdfSubpath = new PdfSubpath
        {
            StartPoint = StartPoint,
            IsClosed = IsClosed
        };
        foreach (PdfLineSegment segment in Segments)
        {
            // Segments are added one by one into the clone's own segment collection, so the two
            // subpaths do not share a collection.
            pdfSubpath.Segments.Add(segment);
        }
        return pdfSubpath;
    }

    internal void NotifyChanging()
    {
        GetOwner()?.GetPathContent().NotifyChanged();
    }
}
