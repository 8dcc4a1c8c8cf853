/*
 * Wraps a PDF portfolio dictionary and turns its entries into typed properties: initial file,
 * split direction and position, view type, fields, sort levels, colors, folders and files. Each
 * getter resolves entries from the dictionary on every call. Each setter writes or removes
 * entries, creating sub-dictionaries such as Split and Navigator as indirect objects only when
 * needed, and dropping them again once they are left empty. The Folders root dictionary keeps a
 * Free array of inclusive number ranges. TakeFreeNumber hands numbers out of those ranges and
 * ReleaseFreeNumber returns them. CreateWithDefaultFields builds a new portfolio with a root
 * folder and eight preset fields.
 */
using SautinSoft.Pdf.Objects;
using System.Collections.Generic;
using System.Linq;

namespace SautinSoft.Pdf.Portfolios
{
    /// <summary>
    /// Represents a PDF portfolio (a collection of embedded documents).
    /// </summary>
    public sealed class PdfPortfolio : PdfObject
    {
        /// <summary>
        /// Backing dictionary that every property reads from and writes to; the helper objects
        /// below are views over it through this portfolio.
        /// </summary>
        private readonly PdfDictionary dictionary;
        private readonly PdfPortfolioColors colors;
        private readonly PdfPortfolioSortLevelCollection sortLevels;
        private readonly PdfPortfolioFieldDictionary fields;
        private readonly PdfPortfolioFolderCollection folders;
        private readonly PdfPortfolioFileCollection files;

        private PdfPortfolio(PdfDictionary self)
        {
            this.dictionary = self;
            this.dictionary.SetOwner(this);
            this.colors = new PdfPortfolioColors(this);
            this.sortLevels = new PdfPortfolioSortLevelCollection(this);
            this.fields = new PdfPortfolioFieldDictionary(this);
            // Folders and files get the GetOrCreateRootFolder delegate rather than a folder
            // instance, so the root folder is looked up when they need it and is created only when
            // they pass true.
            this.folders = new PdfPortfolioFolderCollection(this.GetOrCreateRootFolder);
            this.files = new PdfPortfolioFileCollection(this.GetOrCreateRootFolder);
        }

        /// <summary>
        /// Exposes the backing dictionary as the collection behind this object.
        /// </summary>
        internal override PdfBasicCollection GetCollection() => this.dictionary;

        /// <summary>
        /// Gets the portfolio color as RGB.
        /// </summary>
        public PdfPortfolioColors Colors => this.colors;

        /// <summary>
        /// Gets the portfolio fields.
        /// </summary>
        public PdfPortfolioFieldDictionary Fields => this.fields;

        /// <summary>
        /// Gets the portfolio files.
        /// </summary>
        public PdfPortfolioFileCollection Files => this.files;

        /// <summary>
        /// Gets the portfolio folders.
        /// </summary>
        public PdfPortfolioFolderCollection Folders => this.folders;

        /// <summary>
        /// Gets or sets the portfolio's initial file.
        /// </summary>
        public PdfFileSpecification InitialFile
        {
            get
            {
                // D is read only as a string, which is used as a key into the document's
                // EmbeddedFiles name map.
                PdfString nameFileSpecification = DictionaryChain.GetEntryResolved(this.dictionary, PdfName.D, true, new[] { PdfBasicObjectType.String }) as PdfString;
                // Resolution requires a document whose Portfolio is this very instance (reference
                // comparison); a detached portfolio, or one that is not the document's current
                // portfolio, reports no initial file.
                if (nameFileSpecification == null || this.dictionary.GetDocument() == null || (object)this.dictionary.GetDocument().Portfolio != this)
                    return null;

                // A D name with no matching embedded file also yields null, not an error.
                if (this.dictionary.GetDocument().EmbeddedFiles.TryGetValue(nameFileSpecification, out PdfFileSpecification item))
                    return item;

                return null;
            }
            set
            {
                // Assigning null clears D, so the viewer falls back to no initial file.
                if (value == null)
                {
                    this.dictionary.Remove(PdfName.D);
                    return;
                }

                // Finds the name under which this exact file specification object (reference
                // equality) is registered in EmbeddedFiles; with no document the default pair is
                // used.
                KeyValuePair<PdfString, PdfFileSpecification> str = this.dictionary.GetDocument() == null
                    ? default(KeyValuePair<PdfString, PdfFileSpecification>)
                    : this.dictionary.GetDocument().EmbeddedFiles.FirstOrDefault((KeyValuePair<PdfString, PdfFileSpecification> x) => (object)x.Value == value);
                // The default pair means the value is not registered, either because there is no
                // document or because it was never embedded; an ArgumentException is thrown and D
                // is left unchanged.
                if (str.Equals(default(KeyValuePair<PdfString, PdfFileSpecification>)))
                    throw new System.ArgumentException(StringLookup.Z(-1718460559));

                // Stores the name key, not the file specification, so D stays a lookup into the
                // embedded files tree.
                this.dictionary[PdfName.D] = str.Key;
            }
        }

        /// <summary>
        /// Gets sort levels information.
        /// </summary>
        public PdfPortfolioSortLevelCollection SortLevels => this.sortLevels;

        /// <summary>
        /// Gets or sets initial document (PDF) horizontal/vertical split direction.
        /// </summary>
        public PdfPortfolioSplitDirection? SplitDirection
        {
            get
            {
                // A missing Split dictionary, or a missing or non-name Direction, yields null; a
                // name that is not H, V or N yields Unknown rather than null.
                PdfDictionary dictionary = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Split, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                if (dictionary != null)
                {
                    PdfName pdfName = DictionaryChain.GetEntryResolved(dictionary, PdfName.Direction, true, new[] { PdfBasicObjectType.Name }) as PdfName;
                    if (pdfName != null)
                    {
                        if (PdfName.H.Equals(pdfName))
                            return PdfPortfolioSplitDirection.Horizontal;
                        if (PdfName.V.Equals(pdfName))
                            return PdfPortfolioSplitDirection.Vertical;
                        return PdfName.N.Equals(pdfName) ? PdfPortfolioSplitDirection.None : PdfPortfolioSplitDirection.Unknown;
                    }
                }
                return new PdfPortfolioSplitDirection?();
            }
            set
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Split, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                // Null and Unknown both mean clearing the direction, because Unknown has no name
                // to write.
                if (!value.HasValue || value.Value == PdfPortfolioSplitDirection.Unknown)
                {
                    if (pdfDictionary != null)
                    {
                        pdfDictionary.Remove(PdfName.Direction);
                        // Split is removed as a whole only when Position is also gone, so clearing
                        // the direction keeps an existing split position.
                        if (!pdfDictionary.ContainsKey(PdfName.Position))
                            this.GetDictionary().Remove(PdfName.Split);
                    }
                }
                else
                {
                    if (pdfDictionary == null)
                    {
                        pdfDictionary = PdfDictionary.Create();
                        // A newly created Split dictionary is stored as an indirect object; a
                        // later Position assignment will reuse it.
                        this.GetDictionary()[PdfName.Split] = pdfDictionary.MakeIndirect(true);
                    }
                    // Any value other than Horizontal or Vertical that reaches this branch, such
                    // as None, is written as N.
                    if (value.Value == PdfPortfolioSplitDirection.Horizontal)
                        pdfDictionary[PdfName.Direction] = PdfName.H;
                    else if (value.Value == PdfPortfolioSplitDirection.Vertical)
                        pdfDictionary[PdfName.Direction] = PdfName.V;
                    else
                        pdfDictionary[PdfName.Direction] = PdfName.N;
                }
            }
        }

        /// <summary>
        /// Gets or sets the proportion of space allocated to the first (left or top) pane.
        /// </summary>
        public double? SplitPosition
        {
            get
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Split, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                // Position must resolve to a number; any other type reads as null, the same as
                // absent.
                if (pdfDictionary != null && DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Position, true, new[] { PdfBasicObjectType.Number }) is PdfNumber pdfNumber)
                    return pdfNumber.Value;
                return new double?();
            }
            set
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Split, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                // Clearing mirrors the SplitDirection setter: Position is removed, and Split is
                // dropped only if Direction is not present.
                if (!value.HasValue)
                {
                    if (pdfDictionary == null)
                        return;
                    pdfDictionary.Remove(PdfName.Position);
                    if (pdfDictionary.ContainsKey(PdfName.Direction))
                        return;
                    this.GetDictionary().Remove(PdfName.Split);
                    return;
                }
                // Bounds are inclusive, so 0 and 100 are accepted while 100.5 or -1 throws the
                // ExceptionFactory.Z result before anything is written.
                if (value.Value < 0.0 || value.Value > 100.0)
                    throw ExceptionFactory.Z(new object[] { StringLookup.Z(-1718217828), value, 0, 100 });
                if (pdfDictionary == null)
                {
                    pdfDictionary = PdfDictionary.Create();
                    this.GetDictionary()[PdfName.Split] = pdfDictionary.MakeIndirect(true);
                }
                pdfDictionary[PdfName.Position] = PdfNumber.Create(value.Value);
            }
        }

        /// <summary>
        /// Gets or sets initial portfolio view.
        /// </summary>
        public PdfPortfolioViewType ViewType
        {
            get
            {
                // A missing View, or one that is not a name, falls through to Details at the end.
                PdfName pdfName = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.View, true, new[] { PdfBasicObjectType.Name }) as PdfName;
                if (PdfName.T.Equals(pdfName))
                    return PdfPortfolioViewType.Tile;
                if (PdfName.H.Equals(pdfName))
                    return PdfPortfolioViewType.Hidden;
                // This View name defers to the Navigator dictionary's Layout to pick the concrete
                // view.
                if (PdfName.dcb.Equals(pdfName))
                {
                    PdfDictionary dictionary = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Navigator, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                    if (dictionary != null)
                    {
                        // Layout may be a single name or an array; for an array, the first name
                        // element decides, so [/FilmStrip /Tree] reads as FilmStrip.
                        PdfBasicObject pdfBasicObject = DictionaryChain.GetEntryResolved(dictionary, PdfName.Layout, true, new[] { PdfBasicObjectType.Name, PdfBasicObjectType.Array });
                        PdfName obj = pdfBasicObject as PdfName;
                        PdfName pdfName1;
                        if (obj == null)
                        {
                            PdfArray pdfArray = pdfBasicObject as PdfArray;
                            pdfName1 = pdfArray?.OfType<PdfName>().FirstOrDefault();
                        }
                        else
                            pdfName1 = obj;
                        // If Layout is missing or holds no name, pdfName becomes null, none of the
                        // checks match, and the result is Custom.
                        pdfName = pdfName1;
                        if (PdfName.D.Equals(pdfName))
                            return PdfPortfolioViewType.Details;
                        if (PdfName.T.Equals(pdfName))
                            return PdfPortfolioViewType.Tile;
                        if (PdfName.H.Equals(pdfName))
                            return PdfPortfolioViewType.Hidden;
                        if (PdfName.FilmStrip.Equals(pdfName))
                            return PdfPortfolioViewType.FilmStrip;
                        if (PdfName.FreeForm.Equals(pdfName))
                            return PdfPortfolioViewType.FreeForm;
                        if (PdfName.Linear.Equals(pdfName))
                            return PdfPortfolioViewType.Linear;
                        if (PdfName.Tree.Equals(pdfName))
                            return PdfPortfolioViewType.Tree;
                    }
                    // Custom covers both a missing Navigator and a Layout that names none of the
                    // recognised layouts.
                    return PdfPortfolioViewType.Custom;
                }
                return PdfPortfolioViewType.Details;
            }
            set
            {
                // Details, Tile and Hidden are expressed through View alone, so any Navigator is
                // removed to keep it from overriding them.
                if (value == PdfPortfolioViewType.Details)
                {
                    this.GetDictionary()[PdfName.View] = PdfName.D;
                    this.GetDictionary().Remove(PdfName.Navigator);
                }
                else if (value == PdfPortfolioViewType.Tile)
                {
                    this.GetDictionary()[PdfName.View] = PdfName.T;
                    this.GetDictionary().Remove(PdfName.Navigator);
                }
                else if (value == PdfPortfolioViewType.Hidden)
                {
                    this.GetDictionary()[PdfName.View] = PdfName.H;
                    this.GetDictionary().Remove(PdfName.Navigator);
                }
                else
                {
                    // All other views share this View name and differ only by the Navigator
                    // Layout.
                    this.GetDictionary()[PdfName.View] = PdfName.dcb;
                    // Custom removes the Navigator, which the getter reads back as Custom because
                    // no Layout can be found.
                    if (value == PdfPortfolioViewType.Custom)
                    {
                        this.GetDictionary().Remove(PdfName.Navigator);
                    }
                    else
                    {
                        // An existing Navigator is reused and only its Layout is replaced, so its
                        // other entries are kept.
                        PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Navigator, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
                        if (pdfDictionary == null)
                        {
                            pdfDictionary = PdfDictionary.Create();
                            this.GetDictionary()[PdfName.Navigator] = pdfDictionary.MakeIndirect(true);
                        }
                        // Enum values without a case here leave Layout as it was.
                        switch (value)
                        {
                            case PdfPortfolioViewType.Tree:
                                pdfDictionary[PdfName.Layout] = PdfName.Tree;
                                break;
                            case PdfPortfolioViewType.Linear:
                                pdfDictionary[PdfName.Layout] = PdfName.Linear;
                                break;
                            case PdfPortfolioViewType.FreeForm:
                                pdfDictionary[PdfName.Layout] = PdfName.FreeForm;
                                break;
                            case PdfPortfolioViewType.FilmStrip:
                                pdfDictionary[PdfName.Layout] = PdfName.FilmStrip;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when Folders is absent or does not resolve to a dictionary.
        /// </summary>
        internal PdfDictionary GetFoldersDictionary() => DictionaryChain.GetEntryResolved(this.dictionary, PdfName.Folders, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;

        /// <summary>
        /// Hands out the lowest number of the first range in the root folder's Free array, which
        /// holds inclusive [begin, end] pairs.
        /// </summary>
        internal int TakeFreeNumber()
        {
            PdfDictionary rootFolder = this.GetFoldersDictionary();
            PdfArray free = DictionaryChain.GetEntryResolved(rootFolder, PdfName.Free, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
            // A missing or short Free array is reset to the full range 1 to int.MaxValue - 1
            // before a number is taken.
            if (free == null || free.Count < 2)
            {
                free = PdfArray.Create(new PdfInteger[] { PdfInteger.Create(1), PdfInteger.Create(int.MaxValue - 1) });
                rootFolder[PdfName.Free] = free;
            }
            // Missing elements read as PdfInteger.Zero2 through GetItemOrDefault.
            int nextAvailable = ObjectEnumerations.GetItemOrDefault(free, 0, PdfInteger.Zero2).Value;
            // Example: Free [1, 2147483646] returns 1 and becomes [2, 2147483646]; Free [5, 5, 9,
            // 12] returns 5 and, because 6 > 5, drops the exhausted pair to leave [9, 12].
            if (nextAvailable + 1 <= ObjectEnumerations.GetItemOrDefault(free, 1, PdfInteger.Zero2).Value)
            {
                free[0] = PdfInteger.Create(nextAvailable + 1);
            }
            else
            {
                free.RemoveAt(0);
                free.RemoveAt(0);
            }
            return nextAvailable;
        }

        /// <summary>
        /// Returns a number to the Free ranges: it widens an adjacent range or inserts a one-number
        /// range [n, n].
        /// </summary>
        internal void ReleaseFreeNumber(int genNumber)
        {
            PdfDictionary rootFolder = this.GetFoldersDictionary();
            PdfArray free = DictionaryChain.GetEntryResolved(rootFolder, PdfName.Free, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
            // With no usable Free array, a full range is written and nothing more is done, since
            // that range already covers the number.
            if (free == null || free.Count < 2)
            {
                free = PdfArray.Create(new PdfInteger[] { PdfInteger.Create(1), PdfInteger.Create(int.MaxValue - 1) });
                rootFolder[PdfName.Free] = free;
                return;
            }
            int insertPointer = -1;
            // Rounds the count down to an even number, so a trailing unpaired element is ignored
            // and is never split by the insertion.
            int insertPosition = free.Count / 2 * 2;
            for (int position = 0; position < insertPosition; position += 2)
            {
                int beginId = ObjectEnumerations.GetItemOrDefault(free, position, PdfInteger.Zero2).Value;
                int endId = ObjectEnumerations.GetItemOrDefault(free, position + 1, PdfInteger.Zero2).Value;
                // A number already inside a range is already free, so nothing changes.
                if (genNumber >= beginId && genNumber <= endId)
                    return;
                // Example: releasing 2 into [3, 10] lowers the start to give [2, 10]; the next
                // check, releasing 11, raises the end to give [3, 11].
                if (genNumber + 1 == beginId)
                {
                    free[position] = PdfInteger.Create(genNumber);
                    return;
                }
                if (genNumber - 1 == endId)
                {
                    free[position + 1] = PdfInteger.Create(genNumber);
                    return;
                }
                // Records a range that starts above the number, as the place where the new pair
                // goes in front of it.
                if (genNumber < beginId)
                    insertPointer = position;
            }
            // With no such range the pair is appended; for example, releasing 20 into [3, 10]
            // gives [3, 10, 20, 20], and releasing 1 gives [1, 1, 3, 10].
            insertPointer = insertPointer < 0 ? insertPosition : insertPointer;
            // Inserting the same value twice at the same index produces the single-number pair [n,
            // n].
            free.Insert(insertPointer, PdfInteger.Create(genNumber));
            free.Insert(insertPointer, PdfInteger.Create(genNumber));
        }

        /// <summary>
        /// Goes through PdfObjectExtensions.GetOrCreate with a factory that runs the private
        /// constructor, which registers this wrapper as the dictionary's owner.
        /// </summary>
        internal static PdfPortfolio FromDictionary(PdfDictionary self) => PdfObjectExtensions.GetOrCreate<PdfPortfolio>(self, () => new PdfPortfolio(self));

        internal static PdfPortfolio CreateWithDefaultFields()
        {
            PdfDictionary self = PdfDictionary.Create();
            // The root folder is attached before wrapping, so the Folders and Files collections
            // find it immediately.
            self[PdfName.Folders] = PdfPortfolio.CreateFolders().Indirect;
            // The portfolio dictionary itself is made indirect before the fields are added to it.
            self.MakeIndirect(true);
            PdfPortfolio portfolio = PdfPortfolio.FromDictionary(self);
            // Eight fields are added with Order set from 0 to 7, which fixes their column
            // sequence. The Size field is the only one whose Hidden flag is left at its default.
            // Only the first two set ReadOnly explicitly.
            KeyValuePair<PdfName, PdfPortfolioField> keyValuePair1 = portfolio.Fields.Add(PdfPortfolioFieldDataType.Name, StringLookup.Z(-1718460627));
            keyValuePair1.Value.Name = StringLookup.Z(-1718239888);
            keyValuePair1.Value.Order = new int?(0);
            keyValuePair1.Value.ReadOnly = false;
            keyValuePair1.Value.Hidden = true;
            KeyValuePair<PdfName, PdfPortfolioField> keyValuePair2 = portfolio.Fields.Add(PdfPortfolioFieldDataType.Description, StringLookup.Z(-1718247132));
            keyValuePair2.Value.Name = StringLookup.Z(-1718247132);
            keyValuePair2.Value.Order = new int?(1);
            keyValuePair2.Value.ReadOnly = false;
            keyValuePair2.Value.Hidden = true;
            KeyValuePair<PdfName, PdfPortfolioField> keyValuePair3 = portfolio.Fields.Add(PdfPortfolioFieldDataType.ModificationDate, StringLookup.Z(-1718239569));
            keyValuePair3.Value.Name = StringLookup.Z(-1718460610);
            keyValuePair3.Value.Order = new int?(2);
            keyValuePair3.Value.Hidden = true;
            KeyValuePair<PdfName, PdfPortfolioField> keyValuePair4 = portfolio.Fields.Add(PdfPortfolioFieldDataType.Size, StringLookup.Z(-1718242415));
            keyValuePair4.Value.Name = StringLookup.Z(-1718242415);
            keyValuePair4.Value.Order = new int?(3);
            KeyValuePair<PdfName, PdfPortfolioField> keyValuePair5 = portfolio.Fields.Add(PdfPortfolioFieldDataType.CreationDate, StringLookup.Z(-1718252286));
            keyValuePair5.Value.Name = StringLookup.Z(-1718460465);
            keyValuePair5.Value.Order = new int?(4);
            keyValuePair5.Value.Hidden = true;
            KeyValuePair<PdfName, PdfPortfolioField> keyValuePair6 = portfolio.Fields.Add(PdfPortfolioFieldDataType.Number, StringLookup.Z(-1718460455));
            keyValuePair6.Value.Name = StringLookup.Z(-1718240281);
            keyValuePair6.Value.Order = new int?(5);
            keyValuePair6.Value.Hidden = true;
            KeyValuePair<PdfName, PdfPortfolioField> keyValuePair7 = portfolio.Fields.Add(PdfPortfolioFieldDataType.AssociatedRelationship, StringLookup.Z(-1718250002));
            keyValuePair7.Value.Name = StringLookup.Z(-1718460433);
            keyValuePair7.Value.Order = new int?(6);
            keyValuePair7.Value.Hidden = true;
            KeyValuePair<PdfName, PdfPortfolioField> keyValuePair8 = portfolio.Fields.Add(PdfPortfolioFieldDataType.CompressedSize, StringLookup.Z(-1718251898));
            keyValuePair8.Value.Name = StringLookup.Z(-1718460420);
            keyValuePair8.Value.Order = new int?(7);
            keyValuePair8.Value.Hidden = true;
            return portfolio;
        }

        /// <summary>
        /// With create false this is a pure lookup that returns null when no root folder exists.
        /// With create true, a fresh Folders dictionary is stored by indirect reference and then
        /// wrapped.
        /// </summary>
        private PdfPortfolioFolder GetOrCreateRootFolder(bool create)
        {
            PdfDictionary pdfDictionary = this.GetFoldersDictionary();
            if (pdfDictionary == null)
            {
                if (!create)
                    return null;
                pdfDictionary = PdfPortfolio.CreateFolders();
                this.dictionary[PdfName.Folders] = pdfDictionary.Indirect;
            }
            return PdfPortfolioFolder.FromDictionary(pdfDictionary);
        }

        /// <summary>
        /// Builds a root folder with ID PdfInteger.Zero2, name PdfString.dcg and a Free array
        /// marking every number from 1 to int.MaxValue - 1 as available, so numbering starts at 1.
        /// </summary>
        private static PdfDictionary CreateFolders()
        {
            PdfDictionary pdfDictionary = PdfDictionary.Create();
            pdfDictionary[PdfName.ID] = PdfInteger.Zero2;
            pdfDictionary[PdfName.Name] = PdfString.dcg;
            pdfDictionary[PdfName.Free] = PdfArray.Create(new PdfInteger[] { PdfInteger.Create(1), PdfInteger.Create(int.MaxValue - 1) });
            // Made indirect so callers can store the reference returned by Indirect in the
            // portfolio dictionary.
            pdfDictionary.MakeIndirect(true);
            return pdfDictionary;
        }
    }
}
