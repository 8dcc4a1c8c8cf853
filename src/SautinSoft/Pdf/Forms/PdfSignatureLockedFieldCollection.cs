using System;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents the name of fields, which will be locked after a successful signing (sigFieldLock dictionary in the Signature Reference).
    /// </summary>
    /// <remarks>
    /// The <see cref="PdfSignatureLockedFieldCollection"/> represents the entries of the sigFieldLock dictionary in 
    /// the Signature Reference attached to the signature field widget [PDF 32000-1:2008, 12.8.1].
    /// <para>When the signature field is signed, the fields operate according to the access permissions defined by this dictionary.</para>
    /// <para>
    /// When this collection has <see cref="All"/> set to <c>true</c>, all fields must be locked. The collection <see cref="Count"/> must be zero [PDF 32000-1:2008, Table 234].
    /// </para>
    /// </remarks>
    public sealed class PdfSignatureLockedFieldCollection : PdfCollection<string>
    {
        private readonly PdfDictionary _dictionary;

        private PdfSignatureLockedFieldCollection(PdfDictionary dictionary)
        {
            _dictionary = dictionary;
            _dictionary.SetOwner(this);
        }

        internal override PdfBasicCollection GetCollection() => _dictionary;

        private protected override IEnumerable<string> EnumerateItems()
        {
            PdfArray fieldsArray = DictionaryChain.GetEntryResolved(_dictionary, PdfName.Fields, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
            if (fieldsArray == null)
            {
                yield break;
            }

            // The version and the array length are captured once. Each step compares both, because
            // the Fields array can also be edited through the dictionary without changing Version.
            int version = this.version;
            int arrayVersion = fieldsArray.Count;
            for (int i = 0; i < arrayVersion; i++)
            {
                // Any insert or removal during enumeration throws rather than yielding entries
                // from a shifted array.
                if (version != this.version || arrayVersion != fieldsArray.Count)
                {
                    throw ExceptionFactory.CollectionModified();
                }
                // Entries that do not resolve to a string are skipped. The enumeration can
                // therefore yield fewer names than the array holds.
                PdfString pdfString = ObjectEnumerations.GetResolvedItem(fieldsArray, i, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) as PdfString;
                if (pdfString == null)
                {
                    continue;
                }
                yield return pdfString.ToString();
            }
        }

        private protected override int GetCount()
        {
            PdfArray fields = DictionaryChain.GetEntryResolved(_dictionary, PdfName.Fields, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
            return fields?.Count ?? 0;
        }

        private protected override void InsertItem(int index, string item)
        {
            if (string.IsNullOrEmpty(item))
            {
                throw new ArgumentNullException(StringLookup.GetString(-1718224607));
            }
            // Names may only be added while Action is Include or Exclude. With All, or with no
            // Action, the list must stay empty. Set All to false or set Excluded first.
            PdfName pdfName = DictionaryChain.GetEntryOrDefault(_dictionary, PdfName.Action, PdfName.Empty);
            if (!PdfName.Include.Equals(pdfName) && !PdfName.Exclude.Equals(pdfName))
            {
                throw new InvalidOperationException(StringLookup.GetString(-1718224594));
            }
            PdfArray pdfArray = DictionaryChain.GetEntryResolved(_dictionary, PdfName.Fields, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
            if (pdfArray == null)
            {
                // Without a Fields array only an append at index 0 is valid. The array is created
                // here on first insert.
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718224499));
                }
                pdfArray = PdfArray.Create();
                _dictionary[PdfName.Fields] = pdfArray;
            }
            pdfArray.Insert(index, PdfString.Create(item));
        }

        private protected override void RemoveItemAt(int index)
        {
            PdfArray pdfArray = DictionaryChain.GetEntryResolved(_dictionary, PdfName.Fields, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
            // A missing Fields array is treated as an empty list, so every index is out of range.
            if (pdfArray == null)
            {
                throw new ArgumentOutOfRangeException(StringLookup.GetString(-1718224486));
            }
            pdfArray.RemoveAt(index);
        }

        /// <summary>
        /// Appends a field to the collection.
        /// </summary>
        /// <param name="field">The field whose name is appended.</param>
        public void Add(PdfField field)
        {
            if (field == null)
            {
                throw new ArgumentNullException(StringLookup.GetString(-1718224473));
            }
            // Appends at the end and stores only the field's Name, not a reference to the field.
            Insert(Count, field.Name);
        }

        /// <summary>
        /// Indicates whether all fields referenced or named in the Signature Reference should be locked (the Action key is <see cref="PdfName.All"/>).
        /// </summary>
        /// <remarks>
        /// See [PDF 32000-1:2008, Table 234]
        /// </remarks>
        public bool All
        {
            get
            {
                return PdfName.All.Equals(DictionaryChain.GetEntryOrDefault(_dictionary, PdfName.Action, PdfName.Empty));
            }
            set
            {
                if (value)
                {
                    // Fields is removed before Action becomes All, because an All lock must carry
                    // no field list.
                    _ = _dictionary.Remove(PdfName.Fields);
                    _dictionary[PdfName.Action] = PdfName.All;
                }
                else
                {
                    // Clearing All leaves a Fields array in place and an Include or Exclude
                    // action. An Exclude that already exists is kept, and anything else becomes
                    // Include.
                    if (!_dictionary.ContainsKey(PdfName.Fields))
                    {
                        _dictionary[PdfName.Fields] = PdfArray.Create();
                    }
                    PdfName pdfName = DictionaryChain.GetEntryOrDefault(_dictionary, PdfName.Action, PdfName.Empty);
                    if (!PdfName.Include.Equals(pdfName) && !PdfName.Exclude.Equals(pdfName))
                    {
                        _dictionary[PdfName.Action] = PdfName.Include;
                    }
                }
            }
        }

        /// <summary>
        /// Indicates the specified fields are excluded from locking (the Action key is <see cref="PdfName.Exclude"/>).
        /// </summary>
        /// <remarks>
        /// See [PDF 32000-1:2008, Table 234]
        /// </remarks>
        public bool Excluded
        {
            get
            {
                return PdfName.Exclude.Equals(DictionaryChain.GetEntryOrDefault(_dictionary, PdfName.Action, PdfName.Empty));
            }
            set
            {
                // This setter always writes Action, so it also replaces an All action. Fields is
                // created because Include and Exclude need a list.
                if (!_dictionary.ContainsKey(PdfName.Fields))
                {
                    _dictionary[PdfName.Fields] = PdfArray.Create();
                }
                _dictionary[PdfName.Action] = (value ? PdfName.Exclude : PdfName.Include);
            }
        }

        /// <summary>
        /// Denotes the permissions granted for the document in the event that the named fields are locked.
        /// </summary>
        /// <remarks>
        /// The value corresponding to the <see cref="PdfUserAccessPermissions.None"/> is 1; the value corresponding to the <see cref="PdfUserAccessPermissions.FillForm"/> is 2;
        /// the value corresponding to the <see cref="PdfUserAccessPermissions.CommentAndFillForm"/> is 3 [PDF 32000-1:2008, Table 234].
        /// <para>The value <c>null</c> means that all permissions (as over privileges [PDF 32000-1:2008, 12.8.2.3]) are granted.</para>
        /// </remarks>
        public PdfUserAccessPermissions? Permission
        {
            get
            {
                // Only the integers 1, 2 and 3 map to a permission. A missing P, a non-integer or
                // any other number reads as null.
                if (DictionaryChain.GetEntryResolved(_dictionary, PdfName.P, true, new PdfBasicObjectType[] { PdfBasicObjectType.Number }) is PdfInteger pdfInteger)
                {
                    switch (pdfInteger.Value)
                    {
                        case 1:
                            return PdfUserAccessPermissions.None;
                        case 2:
                            return PdfUserAccessPermissions.FillForm;
                        case 3:
                            return PdfUserAccessPermissions.CommentAndFillForm;
                    }
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    // Null removes P instead of storing a value.
                    _ = _dictionary.Remove(PdfName.P);
                    return;
                }
                // Values other than the three listed, including combinations of flags, throw
                // before anything is written, so P stays as it was.
                if (value.Value != 0 && value.Value != PdfUserAccessPermissions.FillForm && value.Value != PdfUserAccessPermissions.CommentAndFillForm)
                {
                    throw new NotSupportedException(StringLookup.GetString(-1718224563));
                }
                switch (value.Value)
                {
                    case PdfUserAccessPermissions.None:
                        _dictionary[PdfName.P] = PdfInteger.Create(1);
                        break;
                    case PdfUserAccessPermissions.FillForm:
                        _dictionary[PdfName.P] = PdfInteger.Create(2);
                        break;
                    case PdfUserAccessPermissions.CommentAndFillForm:
                        _dictionary[PdfName.P] = PdfInteger.Create(3);
                        break;
                }
            }
        }

        internal static PdfSignatureLockedFieldCollection FromDictionary(PdfDictionary dictionary)
        {
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfSignatureLockedFieldCollection(dictionary));
        }
    }
}
