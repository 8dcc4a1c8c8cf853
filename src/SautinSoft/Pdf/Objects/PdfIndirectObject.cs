using System;
using System.Collections.Generic;

namespace SautinSoft.Pdf.Objects
{
    /// <summary>
    /// Represents the indirect object container for <see cref="PdfBasicObject"/>.
    /// </summary>
    public sealed class PdfIndirectObject : PdfBasicContainer
    {
        // Document associated with this indirect object.
        private PdfDocument Document;

        // Indirect objects associated with documents.
        private Dictionary<PdfDocument, PdfIndirectObject> _originalIndirectObjects;
        // Indicates whether this indirect object has been cleared.
        private bool _isCleared;
        // Indirect object identifier.
        private PdfIndirectObjectIdentifier _id;
        // Value provider.
        private Func<PdfIndirectObject, PdfBasicObject> _clone;
        // Value.
        private PdfBasicObject _value;

        /// <summary>
        /// Only the identifier is set here. Create builds instances through this constructor with
        /// the Undefined identifier and then assigns Value.
        /// </summary>
        private PdfIndirectObject(PdfIndirectObjectIdentifier id)
        {
            // Set identifier.
            SetId(id);
        }

        /// <summary>
        /// The value loads lazily: _clone is called on the first read of Value. ClearCachedValue
        /// can drop the value again only while _clone is kept.
        /// </summary>
        internal PdfIndirectObject(PdfDocument document,
            PdfIndirectObjectIdentifier id, Func<PdfIndirectObject, PdfBasicObject> clone)
            : this(id)
        {
            // Set document.
            SetDocument(document);
            // Set value provider ref.
            _clone = clone;
            // A null value makes the first read of Value call the provider.
            _value = null;
        }

        internal override PdfDocument GetDocument()
        {
            return Document;
        }

        internal override void SetDocument(PdfDocument document)
        {
            // A null document is ignored, so a missing document never clears an assigned one.
            if (document == null)
                return;
            // Check for already assigned document.
            if (Document != null)
            {
                // Check for document reference.
                if (!ReferenceEquals(Document, document))
                    throw new ArgumentException("Document instances does not matched");
                // A document is assigned once. Assigning the same instance again does nothing, and
                // a different one throws.
                return;
            }
            // Assign document.
            Document = document;
            // Process container if exist
            var container = _value as PdfBasicContainer;
            // Only a value that is already loaded gets the document here. A value loaded later
            // gets it through SetParent(this) in the Value getter.
            container?.SetDocument(document);
        }

        internal override PdfBasicContainer GetParent()
        {
            // Indirect objects are never stored with a parent. They are reached by reference.
            return null;
        }

        internal override void SetParent(PdfBasicContainer container)
        {
            // A null container is ignored. Only the container's document is taken, and the
            // container itself is not kept.
            if (container == null)
                return;
            // Indirect objects can not be included to other indirect object as is.
            if (container is PdfIndirectObject)
                throw new ArgumentException("Indirect objects does not supported as container");
            // Set document.
            SetDocument(container.GetDocument());
        }

        internal Dictionary<PdfDocument, PdfIndirectObject> GetObjectsByDocument()
        {
            return _originalIndirectObjects;
        }
        internal void SetObjectsByDocument(Dictionary<PdfDocument, PdfIndirectObject> originalIndirectObjects)
        {
            _originalIndirectObjects = originalIndirectObjects;
        }

        internal bool IsCleared()
        {
            return _isCleared;
        }
        internal void SetCleared(bool isCleared)
        {
            _isCleared = isCleared;
        }

        /// <summary>
        /// Called by the Value setter before a new value is attached. It drops the per-document map
        /// and marks the object as cleared.
        /// </summary>
        private protected override void Invalidate()
        {
            base.Invalidate();
            // Clear reference to original items.
            SetObjectsByDocument(null);
            // Mark as cleared.
            SetCleared(true);
        }

        internal bool HasValue()
        {
            return _value != null;
        }

        internal override PdfBasicObject GetUnwrappedValue()
        {
            return Value;
        }

        internal override bool IsIndirectTarget()
        {
            return false;
        }

        internal override bool IsRaw()
        {
            return false;
        }

        /// <inheritdoc/>
        public override PdfBasicObjectType ObjectType
        {
            get { return PdfBasicObjectType.IndirectObject; }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public PdfIndirectObjectIdentifier Id
        {
            get { return _id; }
        }

        internal void SetId(PdfIndirectObjectIdentifier id)
        {
            _id = id;
        }

        /// <summary>
        /// Gets or sets the wrapped value.
        /// </summary>
        /// <exception cref="ArgumentException">In case when try to wrap indirect object to other indirect object.</exception>
        /// <exception cref="ArgumentNullException">In case of setting null value.</exception>
        public PdfBasicObject Value
        {
            get
            {
                // Without a provider the value falls back to Null and is cached, so later reads
                // return the same object.
                if (_value == null)
                {
                    // Reconstruct value.
                    if (_clone != null)
                    {
                        _value = _clone(this);
                        // Parenting the loaded value to this hands it the owning document.
                        _value.SetParent(this);
                    }
                    else
                    {
                        _value = Null;
                    }
                }
                return _value;
            }
            // Order matters: Invalidate runs before the new value is parented. _clone is nulled so
            // ClearCachedValue can never drop a value that cannot be rebuilt.
            set
            {
                // Check for null value.
                if (value == null)
                    throw new ArgumentNullException(nameof(Value));
                // Check for double wrapping.
                if (value is PdfIndirectObject)
                    throw new ArgumentException("Double indirect wrapping does not supported");
                // Reset value.
                Invalidate();
                // Wrap value container to this.
                value.SetParent(this);
                // Nullify _value clone action.
                _clone = null;
                // Set value.
                _value = value;
            }
        }

        internal void ClearCachedValue()
        {
            // Drop the cached value only when it can be reconstructed.
            if (_clone != null)
                _value = null;
        }

        internal override PdfBasicContainer MakeIndirect(bool create)
        {
            return this;
        }

        internal override PdfIndirectObject GetIndirectObject()
        {
            return this;
        }

        /// <summary>
        /// The function receives this wrapper itself, not its loaded value.
        /// </summary>
        internal override PdfBasicObject CloneWithResolver(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone)
        {
            // Forward clone action to the clone function. A null result stands for Null.
            return indirectObjectClone(this) ?? Null;
        }

        /// <inheritdoc/>
        public PdfIndirectObject Clone(bool shallowIndirect)
        {
            return (PdfIndirectObject)base.Clone(shallowIndirect);
        }
        /// <inheritdoc/>
        public PdfIndirectObject Clone(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone)
        {
            return (PdfIndirectObject)base.Clone(indirectObjectClone);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"PdfIndirectObject({Id.ObjectNumber},{Id.GenerationNumber})";
        }

        /// <summary>
        /// Only a reference is written, never the value. Id (12,0) is written as "12 0 R".
        /// </summary>
        internal override void WriteTo(ByteSink stream)
        {
            // Write reference to stream:
            // "ObjectNumber GenerationNumber R"

            // ObjectNumber.
            stream.WriteToken(Id.ObjectNumber.ToString());
            // Delimiter.
            stream.WriteDelimiter();
            // GenerationNumber.
            stream.WriteToken(Id.GenerationNumber.ToString());
            // Delimiter.
            stream.WriteDelimiter();
            // 'R'.
            PdfName.RKey.WriteTo(stream);
        }

        /// <summary>
        /// Factory method to create an instance of the <see cref="PdfIndirectObject"/> class.
        /// </summary>
        /// <returns>Indirect object instance.</returns>
        public static PdfIndirectObject Create()
        {
            return Create(Null);
        }

        /// <summary>
        /// Factory method to create an instance of the <see cref="PdfIndirectObject"/> class.
        /// </summary>
        /// <param name="value">Initial value.</param>
        /// <returns>Indirect object instance.</returns>
        public static PdfIndirectObject Create(PdfBasicObject value)
        {
            // The identifier starts as Undefined (0,0). Because the Value setter runs here,
            // Create(null) throws ArgumentNullException and wrapping another indirect object
            // throws ArgumentException.
            return new PdfIndirectObject(PdfIndirectObjectIdentifier.Undefined)
            {
                Value = value
            };
        }
    }
}
