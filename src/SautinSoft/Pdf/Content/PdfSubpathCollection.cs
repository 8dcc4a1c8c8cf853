/*
 * The ordered list of subpaths in one path content. It enforces single ownership: a subpath is
 * accepted only when it has no owner, and it is stamped with this collection on entry and released
 * on removal. Each mutation calls NotifyChanged on the path content before the list itself
 * changes. Transform rewrites every start point and segment in place through the same setters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SautinSoft.Pdf.Content;

[DebuggerDisplay("Count = {Count}")]
public sealed class PdfSubpathCollection : IList<PdfSubpath>, ICollection<PdfSubpath>, IEnumerable<PdfSubpath>, IEnumerable
{
    private readonly PdfPathContent pathContent;

    private readonly List<PdfSubpath> items;

    public int Count => items.Count;

    bool ICollection<PdfSubpath>.IsReadOnly
    {
        get
        {
            // The collection reports read-only when the last element enumerated from the path
            // content is a PdfContent that says it is invalid. Otherwise, edits are allowed.
            if (GetPathContent().EnumerateElements(false).LastOrDefault() is PdfContent pdfContent)
            {
                return pdfContent.IsInvalid();
            }
            return false;
        }
    }

    public PdfSubpath this[int index]
    {
        get
        {
            return items[index];
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(StringLookup.Get(-1718233458));
            }
            // Any owned subpath is rejected, including one already in this collection. Assigning
            // items[i] back into its own slot therefore throws.
            if (value.GetOwner() != null)
            {
                throw ExceptionFactory.InvalidOperation(new object[] { StringLookup.Get(-1718233445), StringLookup.Get(-1718233430) });
            }
            GetPathContent().NotifyChanged();
            // The replaced subpath is released so it can be added elsewhere, and only then is the
            // new one stamped and stored.
            items[index].SetOwner(null);
            value.SetOwner(this);
            items[index] = value;
        }
    }

    internal PdfSubpathCollection(PdfPathContent pathContent)
    {
        this.pathContent = pathContent;
        items = new List<PdfSubpath>();
    }

    internal PdfPathContent GetPathContent()
    {
        return pathContent;
    }

    public void Add(PdfSubpath subpath)
    {
        // Add is Insert at the end, so it goes through the same null and ownership checks.
        Insert(Count, subpath);
    }

    public void Insert(int index, PdfSubpath subpath)
    {
        if (subpath == null)
        {
            throw new ArgumentNullException(StringLookup.Get(-1718233785));
        }
        if (subpath.GetOwner() != null)
        {
            throw ExceptionFactory.InvalidOperation(new object[] { StringLookup.Get(-1718233445), StringLookup.Get(-1718233430) });
        }
        GetPathContent().NotifyChanged();
        subpath.SetOwner(this);
        items.Insert(index, subpath);
    }

    public void RemoveAt(int index)
    {
        GetPathContent().NotifyChanged();
        this[index].SetOwner(null);
        items.RemoveAt(index);
    }

    public bool Remove(PdfSubpath subpath)
    {
        // Notification happens before the lookup, so it fires even when the subpath is not in the
        // list. Ownership is cleared only if the subpath was actually removed.
        GetPathContent().NotifyChanged();
        if (items.Remove(subpath))
        {
            subpath.SetOwner(null);
            return true;
        }
        return false;
    }

    public void Clear()
    {
        // Clearing an empty collection does nothing and raises no change notification.
        if (Count != 0)
        {
            GetPathContent().NotifyChanged();
            foreach (PdfSubpath item in items)
            {
                item.SetOwner(null);
            }
            items.Clear();
        }
    }

    public bool Contains(PdfSubpath subpath)
    {
        return items.Contains(subpath);
    }

    public int IndexOf(PdfSubpath subpath)
    {
        return items.IndexOf(subpath);
    }

    public void CopyTo(PdfSubpath[] array, int arrayIndex)
    {
        items.CopyTo(array, arrayIndex);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public IEnumerator<PdfSubpath> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public void Transform(PdfMatrix transform)
    {
        foreach (PdfSubpath item in items)
        {
            // Each point is replaced through the StartPoint setter, so the owning path content is
            // notified. A matrix that translates by 5 along X moves a start point (1,1) to (6,1).
            item.StartPoint = transform.Transform(item.StartPoint);
            for (int i = 0; i < item.Segments.Count; i++)
            {
                PdfLineSegment pdfLineSegment = item.Segments[i];
                // Curves carry two control points and an end point, all three transformed.
                // Straight segments carry only an end point, since their start is the previous
                // segment's end.
                item.Segments[i] = (pdfLineSegment.IsCurve ? new PdfLineSegment(transform.Transform(pdfLineSegment.ControlPoint1), transform.Transform(pdfLineSegment.ControlPoint2), transform.Transform(pdfLineSegment.EndPoint)) : new PdfLineSegment(transform.Transform(pdfLineSegment.EndPoint)));
            }
        }
    }
}
