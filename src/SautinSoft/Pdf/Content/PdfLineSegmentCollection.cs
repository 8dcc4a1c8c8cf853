/*
 * Keeps the ordered segments of one subpath in a private list and exposes them through IList.
 * Every member that changes the list, including the indexer setter, calls the owning subpath's
 * NotifyChanging first, while read members go straight to the list. Read-only status comes from
 * the collection that owns the subpath, not from this object.
 */
using SautinSoft.Pdf.Content.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents a collection of segments of a subpath.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    public sealed class PdfLineSegmentCollection : IList<PdfLineSegment>
    {
        /// <summary>
        /// Set once by the constructor; it is both the target of change notifications and the route
        /// to the owner's read-only flag.
        /// </summary>
        private readonly PdfSubpath subpath;
        private readonly List<PdfLineSegment> segments = new List<PdfLineSegment>();

        internal PdfLineSegmentCollection(PdfSubpath path)
        {
            this.subpath = path;
        }

        /// <inheritdoc/>
        public int Count
        {
            get
            {
                return segments.Count;
            }
        }

        bool ICollection<PdfLineSegment>.IsReadOnly
        {
            get
            {
                // When the subpath has no owner the collection reports writable; otherwise the
                // owner's IsReadOnly flag decides.
                ICollection<PdfSubpath> owner = subpath.GetOwner();
                return owner != null && owner.IsReadOnly;
            }
        }

        /// <inheritdoc/>
        public PdfLineSegment this[int index]
        {
            get
            {
                return segments[index];
            }
            set
            {
                // The notification comes before the assignment, so it fires even when the index is
                // out of range and the assignment throws.
                subpath.NotifyChanging();

                segments[index] = value;
            }
        }

        /// <inheritdoc/>
        public void Add(PdfLineSegment lineSegment)
        {
            subpath.NotifyChanging();

            segments.Add(lineSegment);
        }

        /// <inheritdoc/>
        public void Insert(int index, PdfLineSegment lineSegment)
        {
            subpath.NotifyChanging();

            segments.Insert(index, lineSegment);
        }

        /// <inheritdoc/>
        public void RemoveAt(int index)
        {
            subpath.NotifyChanging();

            segments.RemoveAt(index);
        }

        /// <inheritdoc/>
        public bool Remove(PdfLineSegment lineSegment)
        {
            // NotifyChanging runs even when the segment is absent and Remove returns false.
            subpath.NotifyChanging();

            return segments.Remove(lineSegment);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            subpath.NotifyChanging();

            segments.Clear();
        }

        /// <inheritdoc/>
        public bool Contains(PdfLineSegment lineSegment)
        {
            // Matching uses PdfLineSegment equality, which compares the end point, both control
            // points and the curve flag.
            return segments.Contains(lineSegment);
        }

        /// <inheritdoc/>
        public int IndexOf(PdfLineSegment lineSegment)
        {
            return segments.IndexOf(lineSegment);
        }

        /// <inheritdoc/>
        public void CopyTo(PdfLineSegment[] array, int arrayIndex)
        {
            segments.CopyTo(array, arrayIndex);
        }

        /// <inheritdoc/>
        public IEnumerator<PdfLineSegment> GetEnumerator()
        {
            return segments.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)segments).GetEnumerator();
        }
    }
}
