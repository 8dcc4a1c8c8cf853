/*
 * Wraps a PDF signature reference dictionary and reads from it which document permissions or form
 * fields a signature locks. The name under TransformMethod decides the meaning: for DocMDP,
 * AuthorPermission reads the P number from TransformParams, and for FieldMDP, LockedFields builds
 * a collection from that same TransformParams dictionary; any other method makes the matching
 * property return null. Instances come from FromDictionary and read the wrapped dictionary on each
 * access, so they reflect later changes to it.
 */
using System;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents a dictionary of signature reference, which identifies fields and document permissions that have been locked by a digital signature.
    /// </summary>
    public sealed partial class PdfSignatureLock : PdfObject
    {
        private readonly PdfDictionary _pdfDictionary;

        private PdfSignatureLock(PdfDictionary dictionary)
        {
            _pdfDictionary = dictionary;
            // Records this wrapper as the owner of the dictionary, which GetCollection then
            // exposes as its backing collection.
            _pdfDictionary.SetOwner(this);
        }

        internal override PdfBasicCollection GetCollection()
        {
            return _pdfDictionary;
        }

        /// <summary>
        /// Gets author permissions.
        /// </summary>
        /// <returns>Author permissions.</returns>
        public PdfUserAccessPermissions? AuthorPermission
        {
            get
            {
                // A missing TransformMethod defaults to the empty name, so only an explicit DocMDP
                // method yields permissions.
                if (!PdfName.DocMDP.Equals(DictionaryChain.GetEntryOrDefault<PdfName>(_pdfDictionary, PdfName.TransformMethod, PdfName.Empty)))
                {
                    return null;
                }
                // TransformParams and its P entry are resolved through references and accepted
                // only as a dictionary and an integer; otherwise the default below applies.
                if (DictionaryChain.GetEntryResolved(_pdfDictionary, PdfName.TransformParams, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) is PdfDictionary pdfDictionary && DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.P, true, new PdfBasicObjectType[] { PdfBasicObjectType.Number }) is PdfInteger pdfInteger)
                {
                    // Example: P = 1 gives None and P = 3 gives CommentAndFillForm; any other
                    // value falls through to FillForm.
                    switch (pdfInteger.Value)
                    {
                        case 1:
                            {
                                return PdfUserAccessPermissions.None;
                            }
                        case 3:
                            {
                                return PdfUserAccessPermissions.CommentAndFillForm;
                            }
                    }
                }
                // Also reached when TransformParams or P is absent or has another type.
                return PdfUserAccessPermissions.FillForm;
            }
        }

        /// <summary>
        /// Gets locked fields.
        /// </summary>
        /// <returns>Locked fields.</returns>
        public PdfSignatureLockedFieldCollection LockedFields
        {
            get
            {
                // Both a FieldMDP method and a TransformParams dictionary are required; otherwise
                // the result is null.
                if (PdfName.FieldMDP.Equals(DictionaryChain.GetEntryOrDefault<PdfName>(_pdfDictionary, PdfName.TransformMethod, PdfName.Empty)) && DictionaryChain.GetEntryResolved(_pdfDictionary, PdfName.TransformParams, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) is PdfDictionary dictionary)
                {
                    return PdfSignatureLockedFieldCollection.FromDictionary(dictionary);
                }
                return null;
            }
        }

        internal static PdfSignatureLock FromDictionary(PdfDictionary dictionary)
        {
            // The private constructor is reached only through this factory lambda, which is handed
            // to GetOrCreate for this dictionary.
            return PdfObjectExtensions.GetOrCreate<PdfSignatureLock>(dictionary, () => new PdfSignatureLock(dictionary));
        }
    }
}
