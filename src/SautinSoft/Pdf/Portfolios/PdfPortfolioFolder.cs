/*
 * Wraps a PDF portfolio folder dictionary and reads and writes its entries (ID, Name, Desc,
 * creation and modification dates, Thumb, Parent) directly on that dictionary. FromDictionary
 * caches one wrapper per dictionary, so repeated lookups of the same folder give the same
 * instance. The folders dictionary held by the document's portfolio acts as a hidden root: Parent
 * reports null for its direct children, while IsPortfolioRoot and GetOwnerPortfolio recognise it
 * by reference identity. Optional properties delete their key when set to null (or an empty
 * string), whereas Name rejects empty values. GetDescendants walks the subfolder tree recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Portfolios
{
    public sealed partial class PdfPortfolioFolder : PdfObject
    {
        /// <summary>
        /// Backing dictionary for every property below; all reads and writes go straight to it, so
        /// no state is cached in this wrapper.
        /// </summary>
        private readonly PdfDictionary folderDictionary;
        private readonly PdfPortfolioFolderCollection folderCollection;
        private readonly PdfPortfolioFileCollection fileCollection;
        /// <summary>
        /// Shares folderDictionary, so field values live in the same PDF dictionary as the folder's
        /// other entries.
        /// </summary>
        private readonly PdfPortfolioFieldValueDictionary portfolioFieldValues;

        private PdfPortfolioFolder(PdfDictionary dictionary)
        {
            folderDictionary = dictionary;
            // Ties the dictionary to this wrapper, so FromDictionary returns this same instance.
            folderDictionary.SetOwner(this);
            // Both collections get a delegate that returns this folder whatever argument it is
            // given.
            folderCollection = new PdfPortfolioFolderCollection(x => this);
            fileCollection = new PdfPortfolioFileCollection(x => this);
            portfolioFieldValues = new PdfPortfolioFieldValueDictionary(folderDictionary);
        }

        internal override PdfBasicCollection GetCollection()
        {
            return folderDictionary;
        }

        internal int? GetId()
        {
            // A value that resolves to a non-integer number fails the cast and is reported as no
            // ID.
            var value = DictionaryChain.GetEntryResolved(folderDictionary, PdfName.ID, true, new[] { PdfBasicObjectType.Number }) as PdfInteger;

            if (value == null)
            {
                return null;
            }

            return value.Value;
        }

        internal void SetId(int? value)
        {
            // Null removes the entry instead of writing a null object, so GetId afterwards returns
            // null.
            if (!value.HasValue)
            {
                folderDictionary.Remove(PdfName.ID);
                return;
            }

            folderDictionary[PdfName.ID] = PdfInteger.Create(value.Value);
        }

        internal bool IsPortfolioRoot()
        {
            // Yields false for a folder not attached to a document or in a document without a
            // portfolio.
            var document = folderDictionary.GetDocument();

            if (document?.Portfolio != null)
            {
                // Compared by reference, so an equal but separate dictionary does not count as the
                // root.
                return ReferenceEquals(document.Portfolio.GetFoldersDictionary(), folderDictionary);
            }

            return false;
        }

        /// <summary>
        /// Gets or sets the creation date of the folder.
        /// </summary>
        public DateTimeOffset? CreationDate
        {
            get
            {
                var value = DictionaryChain.GetEntryResolved(folderDictionary, PdfName.CreationDate, true, new[] { PdfBasicObjectType.String }) as PdfString;

                if (value == null)
                {
                    return null;
                }

                return value.ToDateTimeOffset();
            }
            set
            {
                if (!value.HasValue)
                {
                    folderDictionary.Remove(PdfName.CreationDate);
                    return;
                }

                folderDictionary[PdfName.CreationDate] = PdfString.Create(value.Value);
            }
        }

        /// <summary>
        /// Gets or sets the description of the folder.
        /// </summary>
        public string Description
        {
            get
            {
                var value = DictionaryChain.GetEntryResolved(folderDictionary, PdfName.Desc, true, new[] { PdfBasicObjectType.String }) as PdfString;

                if (value == null)
                {
                    return null;
                }

                return value.ToString();
            }
            set
            {
                // Null and empty both delete the entry, so setting "" and reading back gives null,
                // not "".
                if (string.IsNullOrEmpty(value))
                {
                    folderDictionary.Remove(PdfName.Desc);
                    return;
                }

                folderDictionary[PdfName.Desc] = PdfString.Create(value);
            }
        }

        /// <summary>
        /// Gets the files within the folder.
        /// </summary>
        public PdfPortfolioFileCollection Files => fileCollection;

        /// <summary>
        /// Gets the subfolders within the folder.
        /// </summary>
        public PdfPortfolioFolderCollection Folders => folderCollection;

        /// <summary>
        /// Yields this folder first, then each subfolder's results in order (pre-order, depth
        /// first); files are not yielded. For root A with subfolders B (holding C) and D, the
        /// sequence is A, B, C, D. Being an iterator, nothing is read until enumeration starts.
        /// </summary>
        internal IEnumerable<PdfPortfolioFolder> GetDescendants(bool topDown)
        {
            if (Files.Count == 0 && Folders.Count == 0)
            {
                yield return this;
            }
            else
            {
                yield return this;

                // Each child is expanded recursively, so the whole subtree is visited, not just
                // direct children.
                var children = Folders.SelectMany(x => x.GetDescendants(true));

                foreach (var child in children)
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Gets or sets the modification date of the folder.
        /// </summary>
        public DateTimeOffset? ModificationDate
        {
            get
            {
                var value = DictionaryChain.GetEntryResolved(folderDictionary, PdfName.ModDate, true, new[] { PdfBasicObjectType.String }) as PdfString;

                if (value == null)
                {
                    return null;
                }

                return value.ToDateTimeOffset();
            }
            set
            {
                if (!value.HasValue)
                {
                    folderDictionary.Remove(PdfName.ModDate);
                    return;
                }

                folderDictionary[PdfName.ModDate] = PdfString.Create(value.Value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the folder.
        /// </summary>
        public string Name
        {
            get
            {
                // Uses the overload without the optional flag and calls ToString on the result
                // directly, with no null check as the other getters have.
                return DictionaryChain.GetEntryResolved(folderDictionary, PdfName.Name, new[] { PdfBasicObjectType.String }).ToString();
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Empty strings are rejected along with null, so a folder cannot be given a
                    // blank name.
                    throw new ArgumentNullException(nameof(value));
                }

                folderDictionary[PdfName.Name] = PdfString.Create(value);
            }
        }

        /// <summary>
        /// Gets the folder that contains this folder.
        /// </summary>
        public PdfPortfolioFolder Parent
        {
            get
            {
                var parent = DictionaryChain.GetEntryResolved(folderDictionary, PdfName.Parent, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;

                // No Parent entry at all also means no parent.
                if (parent == null)
                {
                    return null;
                }

                var document = folderDictionary.GetDocument();

                if (document?.Portfolio != null)
                {
                    // A folder directly under the portfolio's root folders dictionary reports
                    // null, so callers see top-level folders as having no parent.
                    if (ReferenceEquals(document.Portfolio.GetFoldersDictionary(), parent))
                    {
                        return null;
                    }
                }

                // Goes through FromDictionary, so the parent wrapper is the cached instance when
                // one exists.
                return FromDictionary(parent);
            }
        }

        /// <summary>
        /// Gets a collection of field values for the folder.
        /// </summary>
        public PdfPortfolioFieldValueDictionary PortfolioFieldValues => portfolioFieldValues;

        /// <summary>
        /// Gets or sets the thumbnail of the folder.
        /// </summary>
        public PdfImage Thumbnail
        {
            get
            {
                var value = DictionaryChain.GetEntryResolved(folderDictionary, PdfName.Thumb, true, new[] { PdfBasicObjectType.Stream }) as PdfStream;

                if (value == null)
                {
                    return null;
                }

                return PdfImage.FromStream(value);
            }
            set
            {
                if (value == null)
                {
                    // Null removes the thumbnail entry.
                    folderDictionary.Remove(PdfName.Thumb);
                    return;
                }

                // The image's underlying stream dictionary is stored as an indirect object; PDF
                // streams must be indirect objects.
                folderDictionary[PdfName.Thumb] = PdfObjectExtensions.GetDictionary(value).MakeIndirect(true);
            }
        }

        /// <summary>
        /// Returns a string that represents the current folder.
        /// </summary>
        /// <returns>A string that represents the current folder.</returns>
        public override string ToString()
        {
            var number = GetId();

            // For name "Docs" and ID 3 this gives "Docs (Number = 3)"; without an ID it gives
            // "Docs ()".
            return Name + " (" + (number.HasValue ? $"Number = {number.Value}" : string.Empty) + ")";
        }

        internal PdfPortfolio GetOwnerPortfolio()
        {
            var root = PdfObjectExtensions.GetDictionary(this);

            // Follows Parent links upward until an entry is missing, leaving root at the topmost
            // dictionary.
            while (true)
            {
                var value = DictionaryChain.GetEntryResolved(root, PdfName.Parent, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;

                if (value == null)
                {
                    break;
                }

                root = value;
            }

            var document = root.GetDocument();

            if (document?.Portfolio != null)
            {
                // The top of the chain counts only if it is the very dictionary the document's
                // portfolio holds; otherwise the folder belongs to no portfolio and null is
                // returned.
                if (ReferenceEquals(document.Portfolio.GetFoldersDictionary(), root))
                {
                    return document.Portfolio;
                }
            }

            return null;
        }

        internal static PdfPortfolioFolder FromDictionary(PdfDictionary dictionary)
        {
            // Returns the wrapper already tied to this dictionary when there is one, else builds
            // one, whose constructor registers itself as owner.
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfPortfolioFolder(dictionary));
        }

        internal static PdfPortfolioFolder CreateEmpty()
        {
            var dictionary = PdfDictionary.Create();

            // Made indirect before wrapping so the new folder gets its own object that other
            // dictionaries can reference.
            dictionary.MakeIndirect(true);

            return FromDictionary(dictionary);
        }
    }
}
