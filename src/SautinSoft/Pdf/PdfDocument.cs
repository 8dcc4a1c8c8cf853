using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
    /// <summary>Represents the document.</summary>
    public sealed partial class PdfDocument : PdfObject, IDisposable
    {
        /// <summary>
        /// Width and height in PDF points, where one point is 1/72 inch.
        /// </summary>
        internal static readonly Content.PdfSize A4PageSize = new Content.PdfSize(595.32, 841.92);
        private DocumentBuilder documentCore;
        private PdfSignatureWriter saveTarget;
        private readonly ZO objectPool;
        private bool isDirty;
        private Annotations.PdfAppearance pendingAppearance;
        /// <summary>
        /// Shared by every document in the process. It starts as Demo, and any state other than
        /// None makes each save stamp the trial notice.
        /// </summary>
        private static DocumentDefaults.SaveScope licenseState = DocumentDefaults.SaveScope.Demo;
        private readonly PdfDocumentNames names;
        private readonly PdfDocumentInformation info;
        private readonly Forms.PdfInteractiveForm form;
        private PdfSaveOptions saveOptions;
        private readonly Security.PdfDocumentSecurityStore securityStore;
        private readonly PdfViewerPreferences viewerPreferences;
        /// <summary>The trailer dictionary.</summary>
        private readonly Objects.PdfDictionary dcq;
        private readonly PdfAssociatedFileCollection e;
        private readonly PdfOutlineCollection I;
        private readonly PdfEmbeddedFileSpecificationTree k;
        /// <summary>Pages whose content is open for editing.</summary>
        private readonly HashSet<PdfPage> t;
        private PdfXmlMetadataStream ddi;

        internal static DocumentDefaults.SaveScope GetLicenseState() { return PdfDocument.licenseState; }

        internal static void SetLicenseState(DocumentDefaults.SaveScope state) { PdfDocument.licenseState = state; }

        internal override Objects.PdfBasicCollection GetCollection() { return dcq; }

        /// <summary>
        /// The result is cast directly, so the trailer's Root entry is expected to resolve to a
        /// dictionary. Every catalog-based property below goes through this call.
        /// </summary>
        internal Objects.PdfDictionary GetCatalog() { return (Objects.PdfDictionary)DictionaryChain.GetResolvedEntry(this.GetDictionary(), Objects.PdfName.Root, new[] { Objects.PdfBasicObjectType.Dictionary }); }

        internal DocumentBuilder GetDocumentCore() { return this.documentCore; }

        internal DocumentBuilder hvi() { return this.documentCore; }

        internal void SetDocumentCore(DocumentBuilder core) { this.documentCore = core; }

        internal PdfSignatureWriter GetSaveTarget() { return this.saveTarget; }

        internal void SetSaveTarget(PdfSignatureWriter target) { this.saveTarget = target; }

        internal ZO GetObjectPool() { return this.objectPool; }

        internal bool IsDirty() { return this.isDirty; }

        internal void SetDirty(bool dirty) { this.isDirty = dirty; }

        internal HashSet<PdfPage> GetPageSet() { return this.t; }

        internal Annotations.PdfAppearance GetAppearance() { return this.pendingAppearance; }

        internal void SetAppearance(Annotations.PdfAppearance appearance) { this.pendingAppearance = appearance; }

        /// <summary>Initializes a new instance of the <see cref="PdfDocument"/> class.</summary>
        public PdfDocument()
        {
            // This is the trailer dictionary. A new document gets a Root entry pointing to an
            // indirect catalog of type Catalog, which links to an empty page tree.
            this.dcq = Objects.PdfDictionary.Create(10);
            this.dcq.SetOwner(this);
            Objects.PdfDictionary catalog = Objects.PdfDictionary.Create();
            catalog[Objects.PdfName.Type] = Objects.PdfName.Catalog;
            this.dcq[Objects.PdfName.Root] = Objects.PdfIndirectObject.Create(catalog);
            PdfPages pages = PdfPages.Z(true);
            catalog[Objects.PdfName.Pages] = pages.GetDictionary().Indirect;
            this.info = new PdfDocumentInformation(this);
            this.Info.Producer = BuildProducer();
            this.form = new Forms.PdfInteractiveForm(this);
            this.viewerPreferences = new PdfViewerPreferences(this);
            this.e = new PdfAssociatedFileCollection(GetAssociatedFilesArray,
                                                          CreateAssociatedFilesArray, RemoveAssociatedFiles);
            this.names = new PdfDocumentNames(this);
            this.k = new PdfEmbeddedFileSpecificationTree(this);
            this.I = new PdfOutlineCollection(GetOutlineRoot,
                                                    CreateOutlineRoot, RemoveOutlineRoot);
            this.securityStore = new Security.PdfDocumentSecurityStore(this);
            this.objectPool = new ZO();
            this.t = new HashSet<PdfPage>();
            this.saveOptions = new PdfSaveOptions();
            // Metadata is bound to the catalog through a delegate, so it always sees the current
            // Root and not a snapshot.
            ddi = new PdfXmlMetadataStream(GetMetadataDictionary);
        }

        /// <summary>Gets a collection of files associated with this document.</summary>
        /// <value>The <see cref="PdfAssociatedFileCollection"/> object for this document.</value>
        public PdfAssociatedFileCollection AssociatedFiles { get { return this.e; } }


        /// <summary>Gets or sets certification signature of this document signed by the document author.</summary>
        /// <value>An author approval <see cref="Forms.PdfSignature">signature</see> for this document or <c>null</c> if there is no author approval.</value>
        /// <remarks>The certification signature has to be applied on the document added at the first signing.</remarks>
        public Forms.PdfSignature AuthorSignature
        {
            get
            {
                // The signature is read from the catalog's Perms dictionary, under its DocMDP
                // entry. If either one is missing, the result is null.
                Objects.PdfDictionary perms = DictionaryChain.GetEntryResolved(GetCatalog(), Objects.PdfName.Perms, true, new[] { Objects.PdfBasicObjectType.Dictionary }) as Objects.PdfDictionary;
                if (perms == null) { return null; }
                Objects.PdfDictionary docMdp = DictionaryChain.GetResolvedEntry(perms, Objects.PdfName.DocMDP, true, new[] { Objects.PdfBasicObjectType.Dictionary }) as Objects.PdfDictionary;
                if (docMdp == null)
                {
                    return null;
                }
                return Forms.PdfSignature.FromDictionary(docMdp);

            }

            set
            {
                // Only removal is supported. Any non-null value throws before the catalog is
                // touched.
                if (value != null)
                {
                    throw new InvalidOperationException("Only the 'null' value can be used to remove author approval.");
                }
                // This removes the whole Perms dictionary, not just its DocMDP entry.
                GetCatalog().Remove(Objects.PdfName.Perms);
            }
        }


        /// <summary>Get a collection of name trees in this document.</summary>
        /// <value>The <see cref="PdfDocumentNames"/> object for this document.</value>
        public PdfDocumentNames Names
        {
            get { return this.names; }
        }

        /// <summary>Gets a collection of all embedded files of this document.</summary>
        /// <value>The <see cref="PdfEmbeddedFileSpecificationTree"/> object of this document.</value>
        public PdfEmbeddedFileSpecificationTree EmbeddedFiles
        {
            get
            {
                return this.k;
            }
        }

        /// <summary>Gets the document identifier.</summary>
        /// <value>The <see cref="PdfDocumentIdentifier"/> object associated with this document, or <c>null</c> if there is no associated identifier.</value>
        public PdfDocumentIdentifier Id
        {
            get
            {
                // The ID array in the trailer is optional. Documents created with the constructor
                // have none until SetId is called.
                Objects.PdfArray id = DictionaryChain.GetEntryResolved(this.GetDictionary(), Objects.PdfName.ID, true, new[] { Objects.PdfBasicObjectType.Array }) as Objects.PdfArray;
                if (id == null)
                {
                    return null;
                }
                return PdfDocumentIdentifier.FromArray(id);
            }
        }

        /// <summary>Gets the document information.</summary>
        /// <value>The <see cref="PdfDocumentInformation"/> object for this document.</value>
        public PdfDocumentInformation Info
        {
            get
            {
                return this.info;
            }
        }

        /// <summary>Gets or sets the minimum PDF version required to open this document in Acrobat Reader application.</summary>
        /// <value>A <see cref="PdfVersion"/> of this document. If set to <c>null</c>, the version entry is removed from the document.</value>
        /// <exception cref="NotSupportedException">The <see cref="Version"/> property is set to a value between <see cref="PdfVersion.PDF_A_1A"/> and <see cref="PdfVersion.PDF_A_4F"/>.</exception>
        public PdfVersion? Version
        {
            get
            {
                Objects.PdfName name = DictionaryChain.GetEntryResolved(GetCatalog(), Objects.PdfName.Version, true, new[] { Objects.PdfBasicObjectType.Name }) as Objects.PdfName;
                if (name != null)
                {
                    PdfVersion version;
                    // A Version name that is not in the parser's map is ignored, and the value
                    // falls back to the default below.
                    if (PdfParser.VersionMap.TryGetValue(name.ToText(), out version))
                    {
                        // For a loaded document the catalog entry can only raise the version. For
                        // example, a 1.4 header with a 1.7 catalog entry reports 1.7, while a 1.7
                        // header with a 1.4 entry still reports 1.7.
                        return GetDocumentCore() == null ? version : (PdfVersion)Math.Max((int)GetDocumentCore().gwm(), (int)version);
                    }
                }
                // A document that was created and not loaded reports PDF 1.6 when the catalog has
                // no usable entry.
                return GetDocumentCore() == null ? PdfVersion.PDF_1_6 : (PdfVersion)GetDocumentCore().gwm();
            }
            set
            {
                if (value == null)
                {
                    GetCatalog().Remove(Objects.PdfName.Version);
                    return;
                }
                // PDF/A conformance cannot be set through the catalog Version entry. This range
                // check relies on PDF_A_1A through PDF_A_4F being contiguous in the enum.
                if ((int)value.Value >= (int)PdfVersion.PDF_A_1A && (int)value.Value <= (int)PdfVersion.PDF_A_4F)
                {
                    throw new NotSupportedException();
                }
                GetCatalog()[Objects.PdfName.Version] = Objects.PdfName.Create(PdfDocumentSerializer.VersionHeaders[value.Value]);
            }
        }

        /// <summary>Gets the form of this document.</summary>
        /// <value>The <see cref="Forms.PdfInteractiveForm"/> object for this document.</value>
        public Forms.PdfInteractiveForm Form
        {
            get
            {
                return this.form;
            }
        }

        /// <summary>Gets the document XML metadata.</summary>
        /// <value>The <see cref="PdfXmlMetadataStream"/> object associated with this document.</value>
        public override PdfXmlMetadataStream Metadata
        {
            get
            {
                // ddi may be null in a state the constructor did not produce, so it is recreated
                // here and bound to the catalog again.
                if (ddi == null)
                {
                    ddi = new PdfXmlMetadataStream(GetCatalogDictionary);
                }
                return ddi;
            }
        }

        /// <summary>Gets an interactive document outline.</summary>
        /// <value>The <see cref="PdfOutlineCollection">outline collection</see> of elements that display the document outline in a viewer.</value>
        public PdfOutlineCollection Outlines
        {
            get
            {
                return this.I;
            }
        }

        /// <summary>Gets the page tree.</summary>
        /// <value>The <see cref="PdfPages"/> object for this document.</value>
        public PdfPages Pages
        {
            get
            {
                // A new wrapper is built on every call from the catalog's Pages entry, so it
                // always reflects the current page tree.
                return PdfPages.Z((Objects.PdfDictionary)DictionaryChain.GetResolvedEntry(GetCatalog(), Objects.PdfName.Pages, new[] { Objects.PdfBasicObjectType.Dictionary }));
            }
        }

        /// <summary>Gets or sets the page layout when a viewer application opens this document.</summary>
        /// <value>One of the <see cref="PdfPageLayout"/> values.</value>
        public PdfPageLayout PageLayout
        {
            get
            {
                // A direct cast: a PageLayout entry of any other type fails here instead of
                // falling back to SinglePage.
                Objects.PdfName layout = (Objects.PdfName)DictionaryChain.GetEntryResolved(GetCatalog(), Objects.PdfName.PageLayout, true, new[] { Objects.PdfBasicObjectType.Name });
                if (Objects.PdfName.OneColumn.Equals(layout))
                {
                    return PdfPageLayout.OneColumn;
                }
                if (Objects.PdfName.TwoColumnLeft.Equals(layout))
                {
                    return PdfPageLayout.TwoColumnLeft;
                }
                if (Objects.PdfName.TwoColumnRight.Equals(layout))
                {
                    return PdfPageLayout.TwoColumnRight;
                }
                if (Objects.PdfName.TwoPageLeft.Equals(layout))
                {
                    return PdfPageLayout.TwoPageLeft;
                }
                if (Objects.PdfName.TwoPageRight.Equals(layout))
                {
                    return PdfPageLayout.TwoPageRight;
                }
                // Both a missing entry and an unknown name map to SinglePage.
                return PdfPageLayout.SinglePage;
            }
            set
            {
                switch (value)
                {
                    case PdfPageLayout.OneColumn:
                        GetCatalog()[Objects.PdfName.PageLayout] = Objects.PdfName.OneColumn;
                        break;
                    case PdfPageLayout.TwoColumnLeft:
                        GetCatalog()[Objects.PdfName.PageLayout] = Objects.PdfName.TwoColumnLeft;
                        break;
                    case PdfPageLayout.TwoColumnRight:
                        GetCatalog()[Objects.PdfName.PageLayout] = Objects.PdfName.TwoColumnRight;
                        break;
                    case PdfPageLayout.TwoPageLeft:
                        GetCatalog()[Objects.PdfName.PageLayout] = Objects.PdfName.TwoPageLeft;
                        break;
                    case PdfPageLayout.TwoPageRight:
                        GetCatalog()[Objects.PdfName.PageLayout] = Objects.PdfName.TwoPageRight;
                        break;
                    default:
                        // SinglePage, and any value not listed, is stored by removing the entry,
                        // because a missing entry reads back as SinglePage.
                        GetCatalog().Remove(Objects.PdfName.PageLayout);
                        break;
                }
            }
        }

        /// <summary>Gets or sets how viewer application should display the document when opened.</summary>
        /// <value>One of the <see cref="PdfPageMode"/> values.</value>
        public PdfPageMode PageMode
        {
            get
            {
                // A direct cast: a PageMode entry of any other type fails here.
                Objects.PdfName mode = (Objects.PdfName)DictionaryChain.GetEntryResolved(GetCatalog(), Objects.PdfName.PageMode, true, new[] { Objects.PdfBasicObjectType.Name });
                if (Objects.PdfName.UseOutlines.Equals(mode))
                {
                    return PdfPageMode.UseOutlines;
                }
                if (Objects.PdfName.UseThumbs.Equals(mode))
                {
                    return PdfPageMode.UseThumbs;
                }
                if (Objects.PdfName.FullScreen.Equals(mode))
                {
                    return PdfPageMode.FullScreen;
                }
                if (Objects.PdfName.UseOC.Equals(mode))
                {
                    return PdfPageMode.UseOC;
                }
                if (Objects.PdfName.UseAttachments.Equals(mode))
                {
                    return PdfPageMode.UseAttachments;
                }
                return PdfPageMode.UseNone;
            }
            set
            {
                switch (value)
                {
                    case PdfPageMode.UseOutlines:
                        GetCatalog()[Objects.PdfName.PageMode] = Objects.PdfName.UseOutlines;
                        break;
                    case PdfPageMode.UseThumbs:
                        GetCatalog()[Objects.PdfName.PageMode] = Objects.PdfName.UseThumbs;
                        break;
                    case PdfPageMode.FullScreen:
                        GetCatalog()[Objects.PdfName.PageMode] = Objects.PdfName.FullScreen;
                        break;
                    case PdfPageMode.UseOC:
                        GetCatalog()[Objects.PdfName.PageMode] = Objects.PdfName.UseOC;
                        break;
                    case PdfPageMode.UseAttachments:
                        GetCatalog()[Objects.PdfName.PageMode] = Objects.PdfName.UseAttachments;
                        break;
                    default:
                        // UseNone, and any value not listed, removes the entry, because a missing
                        // entry reads back as UseNone.
                        GetCatalog().Remove(Objects.PdfName.PageMode);
                        break;
                }
            }
        }

        /// <summary>Gets the document portfolio.</summary>
        /// <value>The <see cref="Portfolios.PdfPortfolio"/> element that represents the definition of a PDF portfolio. If there is no portfolio, the value is <c>null</c>.</value>
        public Portfolios.PdfPortfolio Portfolio
        {
            get
            {
                Objects.PdfDictionary collection = DictionaryChain.GetEntryResolved(GetCatalog(), Objects.PdfName.Collection, true, new[] { Objects.PdfBasicObjectType.Dictionary }) as Objects.PdfDictionary;
                if (collection == null)
                {
                    return null;
                }
                return Portfolios.PdfPortfolio.FromDictionary(collection);
            }
        }

        /// <summary>Gets or sets options for saving documents.</summary>
        /// <value>The object representing options for saving documents in the PDF format.</value>
        /// <exception cref="ArgumentNullException">The value is <c>null</c>.</exception>
        public PdfSaveOptions SaveOptions
        {
            get { return this.saveOptions; }
            set
            {
                // A document always holds a non-null SaveOptions value, because the parameterless
                // Save(path) falls back to it.
                if (value == null)
                {
                    throw new ArgumentNullException("SaveOptions");
                }
                this.saveOptions = value;
            }
        }

        /// <summary>Gets a collection that contains entries associated with signature handlers allowed by this document. A signature handler is used to sign the document.</summary>
        /// <value>The <see cref="Security.PdfDocumentSecurityStore"/> object associated with this document.</value>
        public Security.PdfDocumentSecurityStore SecurityStore
        {
            get
            {
                return this.securityStore;
            }
        }

        /// <summary>Gets the document viewer preferences.</summary>
        /// <value>The <see cref="PdfViewerPreferences"/> object for this document.</value>
        public PdfViewerPreferences ViewerPreferences
        {
            get
            {
                return this.viewerPreferences;
            }
        }

        /// <summary>Preloads an entire document.</summary>
        [MethodImpl(MethodImplOptions.NoOptimization)]
        public void Load()
        {
            // Documents created in memory have no object table, so there is nothing to preload.
            if (GetDocumentCore() == null)
            {
                return;
            }
            // In a PDF cross-reference table, object number 0 is the head of the free list, so
            // real objects start at 1.
            for (int i = 1; i < GetDocumentCore().gwn().Z(); i++)
            {
                ObjectTable.ObjectEntry entry = GetDocumentCore().gwn()[i];
                if (entry != null)
                {
                    Objects.PdfIndirectObject indirect = entry.C as Objects.PdfIndirectObject;
                    if (indirect != null && !indirect.HasValue())
                    {
                        // Reading Value forces the object to be parsed and cached. Objects that
                        // already hold a value are skipped.
                        Objects.PdfBasicObject pObj = indirect.Value;
                    }
                }
            }
        }

        /// <summary>Releases all resources used by a currently <see cref="PdfObject">loaded</see> values for objects of this document.</summary>
        public void Unload()
        {
            if (GetDocumentCore() == null || GetDocumentCore().gwn() == null)
            {
                return;
            }
            int n = GetDocumentCore().gwn().hal();
            for (int i = 1; i <= n; i++)
            {
                ObjectTable.ObjectEntry entry = GetDocumentCore().gwn()[i];
                if (entry != null)
                {
                    Objects.PdfIndirectObject indirect = entry.C as Objects.PdfIndirectObject;
                    if (indirect != null)
                    {
                        // Only cached values are dropped. The objects stay in the table and can be
                        // read again from the source on next access.
                        indirect.ClearCachedValue();
                    }
                }
            }
            // A full collection is forced so the dropped values are freed at once and not at the
            // next GC cycle.
            System.GC.Collect();
        }

        /// <summary>Closes the document and all associated with it streams. All unsaved changes are lost.</summary>
        public void Close()
        {
            if (GetDocumentCore() == null)
            {
                return;
            }
            try
            {
                GetDocumentCore().Dispose();
            }
            finally
            {
                // This runs even when Dispose throws, so the document is always left without a
                // core and a second Close does nothing.
                SetDocumentCore(null);
            }
        }

        /// <summary>Closes the document and all associated with it streams. All unsaved changes are lost.</summary>
        public void Dispose()
        {
            this.Close();
            System.GC.SuppressFinalize(this);
        }

        /// <summary>Creates a clone of this document.</summary>
        /// <returns>A clone of this document.</returns>
        public PdfDocument Clone()
        {
            // Pending page and appearance edits are flushed first so the clone copies the finished
            // content.
            this.EndPendingEdits();
            var doc = new PdfDocument();
            Objects.PdfDictionary trailer = doc.dcq;
            // The constructor's fresh catalog and empty page tree are discarded. Only this
            // document's Root, Info and ID are copied in.
            trailer.Clear();
            trailer[Objects.PdfName.Root] = this.GetCatalog().Clone(false).MakeIndirect(true);
            Objects.PdfDictionary info = DictionaryChain.GetEntryResolved(this.GetDictionary(), Objects.PdfName.Info, true, new[] { Objects.PdfBasicObjectType.Dictionary }) as Objects.PdfDictionary;
            if (info != null)
            {
                trailer[Objects.PdfName.Info] = info.Clone(false).MakeIndirect(true);
            }
            Objects.PdfArray id = DictionaryChain.GetEntryResolved(this.GetDictionary(), Objects.PdfName.ID, true, new[] { Objects.PdfBasicObjectType.Array }) as Objects.PdfArray;
            if (id != null)
            {
                // The ID array is copied as a direct object, while Root and Info are made
                // indirect.
                trailer[Objects.PdfName.ID] = id.Clone(false);
            }
            return doc;
        }

        /// <summary>Returns a <see cref="String"/> that represents the current <see cref="Object"/>.</summary>
        /// <returns>A <see cref="String"/> that represents the current <see cref="Object"/>.</returns>
        public override string ToString()
        {
            if (GetDocumentCore() != null)
            {
                if (GetDocumentCore().gwp() != null)
                {
                    // Documents without a core, such as new or closed ones, return the empty
                    // string.
                    return GetDocumentCore().gwp().ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>Sets or updates the document identifier to the specified value.</summary>
        /// <param name="value">The GUID that will be set to <see cref="PdfDocumentIdentifier.Identifier">identifier</see> part of the document identifier.</param>
        /// <returns>The <see cref="PdfDocumentIdentifier"/> object which was set to this document.</returns>
        public PdfDocumentIdentifier SetId(Guid value)
        {
            // Only a document that has no ID yet can get one. A loaded file that carries an ID
            // makes this throw.
            if (this.Id != null)
            {
                throw new InvalidOperationException("Only locally created document can be updated.");
            }
            // Guid.Empty is rejected as an identifier.
            if (value.Equals(Guid.Empty))
            {
                throw ExceptionFactory.hgg("value");
            }
            // Guid.ToByteArray gives 16 bytes, so each ID element is a 32-digit hexadecimal
            // string.
            Objects.PdfString idString = Objects.PdfString.CreateFromBytes(value.ToByteArray(), Objects.PdfStringForm.Hexadecimal);
            // Both elements of the ID array are given the same value.
            this.dcq[Objects.PdfName.ID] = Objects.PdfArray.Create(idString, idString);
            return this.Id;
        }

        /// <summary>Sets or updates the document portfolio.</summary>
        /// <returns>The <see cref="Portfolios.PdfPortfolio"/> object which was created and set to this document.</returns>
        public Portfolios.PdfPortfolio SetPortfolio()
        {
            // Existing embedded files are cleared before the portfolio replaces any earlier
            // Collection entry.
            this.EmbeddedFiles.Clear();
            Portfolios.PdfPortfolio portfolio = Portfolios.PdfPortfolio.CreateWithDefaultFields();
            GetCatalog()[Objects.PdfName.Collection] = portfolio.GetDictionary().Indirect;
            return portfolio;
        }

        internal static string BuildProducer()
        {
            AssemblyName assemblyName = typeof(PdfDocument).Assembly.GetName();
            return string.Format("{0} {1}", assemblyName.Name, assemblyName.Version);
        }

        internal static string GetAssemblyName() { return typeof(PdfDocument).Assembly.GetName().Name; }

        internal static string GetAssemblyVersion() { return typeof(PdfDocument).Assembly.GetName().Version?.ToString(); }

        /// <summary>Opens an existing PDF document by loading it from the stream.</summary>
        /// <param name="stream">A <see cref="Stream"/> that contains a PDF document.</param>
        /// <param name="options">A <see cref="PdfLoadOptions"/> with options for loading the document.</param>
        /// <returns>The <see cref="PdfDocument"/> object created by loading a document from the stream.</returns>
        /// <exception cref="ArgumentNullException">The <see cref="Stream"/> or <see cref="PdfLoadOptions"/> value is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The stream does not support reading.</exception>
        /// <exception cref="FormatException">Data in the stream is not a valid PDF file.</exception>
        /// <exception cref="IOException">An I/O error has occurred.</exception>
        public static PdfDocument Load(Stream stream, PdfLoadOptions options)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (!stream.CanRead)
            {
                throw new ArgumentException("Stream doesn't support reading.");
            }
            // The parser takes the stream as the document's source. It is not disposed here.
            return new PdfParser(stream, options).Load();
        }

        /// <summary>Opens an existing PDF document by loading it from the stream.</summary>
        /// <param name="stream">A <see cref="Stream"/> that contains a PDF document.</param>
        /// <returns>The <see cref="PdfDocument"/> object created by loading a document from the stream.</returns>
        /// <exception cref="ArgumentNullException">The <see cref="Stream"/> value is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The stream does not support reading.</exception>
        /// <exception cref="FormatException">Data in the stream is not a valid PDF file.</exception>
        /// <exception cref="IOException">An I/O error has occurred.</exception>
        public static PdfDocument Load(Stream stream)
        {
            return PdfDocument.Load(stream, PdfLoadOptions.Default);
        }

        /// <summary>Opens an existing PDF document by loading it from a file.</summary>
        /// <param name="path">A file to load the document from.</param>
        /// <param name="options">The <see cref="PdfLoadOptions"/> value with options for loading the document.</param>
        /// <returns>The <see cref="PdfDocument"/> object loaded from a file.</returns>
        /// <exception cref="ArgumentNullException">The <see cref="PdfLoadOptions"/> value is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="path"/> is not valid or file does not exist.</exception>
        /// <exception cref="FormatException">Data in the file is not a valid PDF.</exception>
        /// <exception cref="UnauthorizedAccessException">Access to the file was denied by the operating system.</exception>
        /// <exception cref="IOException">An I/O error has occurred.</exception>
        public static PdfDocument Load(string path, PdfLoadOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            // The path is made absolute because the Uri constructor below rejects relative paths.
            path = Path.GetFullPath(path);
            // With ReadOnly the file is shared for reading. Otherwise it is opened for read and
            // write with no sharing, so that Save() can write back to it.
            var streamIn = new FileStream(path, FileMode.Open, options.ReadOnly ? FileAccess.Read : FileAccess.ReadWrite, options.ReadOnly ? FileShare.Read : FileShare.None);
            try
            {
                PdfDocument doc = Load(streamIn, options);
                // The source location is recorded after a successful parse. The caller's relative
                // path does not affect it.
                doc.GetDocumentCore().Z(new Uri(path));

                return doc;
            }
            catch
            {
                // The file stream is disposed only on failure. On success it stays open as the
                // document's source until Close.
                streamIn.Dispose();
                throw;
            }
        }

        /// <summary>Opens an existing PDF document by loading it from a file.</summary>
        /// <param name="path">A file to load the document from.</param>
        /// <returns>The <see cref="PdfDocument"/> object loaded from a file.</returns>
        /// <exception cref="ArgumentException"><paramref name="path"/> is not valid or file does not exist.</exception>
        /// <exception cref="FormatException">Data in the file is not a valid PDF.</exception>
        /// <exception cref="UnauthorizedAccessException">Access to the file was denied by the operating system.</exception>
        /// <exception cref="IOException">An I/O error has occurred.</exception>
        public static PdfDocument Load(string path)
        {
            return PdfDocument.Load(path, PdfLoadOptions.Default);
        }

        private void EndPendingEdits()
        {
            // The loop runs over a copy, so the set may change during EndEdit without breaking the
            // enumeration.
            foreach (PdfPage oPage in GetPageSet().ToArray())
            {
                oPage.Content.EndEdit(false);
            }
            GetPageSet().Clear();
            // After this the document has no open page edits and no pending appearance, which both
            // Save overloads and Clone depend on.
            this.SetDirty(false);
            var appearance = this.GetAppearance();
            if (appearance != null)
            {
                appearance.EndInit();
                this.SetAppearance(null);
            }

        }

        private Content.PdfForm CreateWatermarkForm(string text, bool useEmbeddedFont)
        {
            using (var oFt = new Content.PdfFormattedText())
            {
                // useEmbeddedFont selects a font face built from a bundled resource. Otherwise
                // PdfFontFace.M is used. The size is always 10.
                oFt.Font = useEmbeddedFont ? new Content.PdfFont(new Content.PdfFontFace(new FontInfo(FontDescriptor3.Z(global::SautinSoft.Common.ResourceUtils.hrl("TimesNewRomanPSMT"), null, false))), 10) : new Content.PdfFont(Content.PdfFontFace.M, 10);
                oFt.Opacity = 0.4;
                oFt.Color = Content.PdfColors.Red;
                oFt.AppendLine(text);
                // The form is sized to the measured text, so its width and height follow the
                // notice's length and line count.
                var oForm = new Content.PdfForm(this, new Content.PdfSize(oFt.Width, oFt.Height));
                oForm.Content.BeginEdit();
                oForm.Content.DrawText(oFt, new Content.PdfPoint());
                oForm.Content.EndEdit(false);
                return oForm;
            }
        }

        private static void AddWatermark(PdfPage page, Content.PdfForm form, string url)
        {
            Objects.PdfArray contents;
            PdfResources resources = page.FindContentDescriptor();
            // Pages without resources, or with read-only resources, are skipped entirely and get
            // neither the notice nor the link.
            if (resources == null || Objects.PdfObjectExtensions.GetDictionary(resources).IsReadOnly)
            {
                return;
            }
            int index;
            Objects.PdfName formName;
            Content.PdfMatrix transform = page.Transform;
            transform.Invert();
            // The form is placed 5 units in from the left and top edges. On an A4 page 841.92 high
            // with a form 12 high, offsetY is 841.92 - 12 - 5 = 824.92.
            double offsetX = 5, offsetY = page.Size.Height - form.Size.Height - 5;
            // The inverted page transform is shifted by this offset, so the link rectangle and the
            // drawn form both land at the same spot in content coordinates.
            transform.Translate(offsetX, offsetY);
            double left = 0, bottom = 0, right = form.Size.Width, top = form.Size.Height;
            Content.PdfQuad quad = Content.PdfQuad.FromEdges(left, bottom, right, top);
            quad = transform.Transform(quad);
            // A web-link annotation covers the same quad as the drawn notice.
            page.Annotations.AddLink(quad.Left, quad.Bottom, quad.Width, quad.Height).Actions.AddOpenWebLink(url);
            Objects.PdfBasicObject contentsObject = DictionaryChain.GetEntryResolved(page.GetDictionary(), Objects.PdfName.Contents, true, new[] { Objects.PdfBasicObjectType.Stream, Objects.PdfBasicObjectType.Array });
            contents = contentsObject as Objects.PdfArray;
            // A single content stream is wrapped in an array, and a missing Contents entry becomes
            // an empty array, so the prefix and suffix streams can be placed around the existing
            // content.
            if (contents == null)
            {
                contents = Objects.PdfArray.Create();
                var contentStream = contentsObject as Objects.PdfStream;
                if (contentStream != null)
                {
                    contents.Add(contentStream.ToIndirect(true));
                }
                page.GetDictionary()[Objects.PdfName.Contents] = contents.MakeIndirect(true);
            }
            index = 0;
            do
            {
                // This tries P0, P1, P2 and so on in turn. The loop stops at the first name for
                // which the XObject check returns false, and the form is stored under that name.
                formName = Objects.PdfName.Create(string.Format("P{0}", index++));
            }
            while (resources.XObjects().y(formName));
            resources.XObjects().C(formName, form);
            Objects.PdfStream prefix = Objects.PdfStream.Create();
            prefix.Filters.AddFilter(Filters.PdfFilterType.FlateDecode);
            using (Stream output = prefix.Open(Objects.PdfStreamDataMode.Write, Objects.PdfStreamDataState.Decoded))
            {
                // The prefix pushes "q" ahead of the page's original content.
                byte[] data = data = Text.PdfEncodingExtensions.GetBytes(Text.PdfEncoding.PDFDoc, "q\n");
                output.Write(data, 0, data.Length);
            }
            Objects.PdfStream suffix = Objects.PdfStream.Create();
            suffix.Filters.AddFilter(Filters.PdfFilterType.FlateDecode);
            using (Stream output = suffix.Open(Objects.PdfStreamDataMode.Write, Objects.PdfStreamDataState.Decoded))
            {
                var writer = new BitUnpacker(output);
                // "Q" restores the state that the prefix saved, so the page content's own changes
                // do not move the notice; "cm" places it where its link is.
                writer.Z("Q");
                writer.Z("/GS gs");
                writer.Z(new[] { transform.M11, transform.M12, transform.M21, transform.M22, transform.OffsetX, transform.OffsetY });
                writer.Z("cm");
                writer.Z(string.Format("{0} Do", formName));
            }
            // Order matters: the prefix goes first and the suffix that draws the form goes last,
            // so the notice is painted over the page content.
            contents.Insert(0, prefix.ToIndirect(true));
            contents.Add(suffix.ToIndirect(true));
            page.InvalidateContent();
        }

        /// <summary>Saves the changes to the file or stream from which the document was loaded.</summary>
        /// <exception cref="IOException">The document was not loaded from a writable source.</exception>
        public void Save()
        {
            // An in-place save needs a core whose source can be written, such as a file opened
            // with ReadOnly off. New documents and read-only sources throw here.
            if (GetDocumentCore() == null || !GetDocumentCore().Z().CanWrite)
            {
                throw ExceptionFactory.hgs();
            }
            // Edits are flushed before the notice is stamped and the file is written, so both are
            // part of the saved revision.
            EndPendingEdits();
            if (GetLicenseState() != DocumentDefaults.SaveScope.None)
            { this.ApplyWatermark(null, null, false); }
            var oSaver = new PdfDocumentSerializer(this, GetDocumentCore(), SaveOptions);
            // The changes are appended as an incremental update to the source. The earlier bytes
            // are left as they are.
            oSaver.SaveIncremental();
            GetDocumentCore().gwq();

            if (GetSaveTarget() != null)
            {
                try
                {
                    // A pending signature is applied after the incremental save, using the core
                    // that was just written.
                    GetSaveTarget().Sign(GetDocumentCore());

                }
                finally
                {
                    // The signature target is used once. It is cleared even when signing fails, so
                    // the next Save does not sign again.
                    this.SetSaveTarget(null);
                }
            }
        }

        /// <summary>Saves the document to the stream.</summary>
        /// <param name="stream">The <see cref="Stream"/> to save the document.</param>
        /// <param name="options">The <see cref="SaveOptions"/> value if options for saving the document. This value determines format of the saved file.</param>
        /// <exception cref="ArgumentNullException">The <see cref="Stream"/> or <see cref="SaveOptions"/> value is <c>null</c>.</exception>
        /// <exception cref="InvalidOperationException">There are no pages in the document.</exception>
        /// <exception cref="NotSupportedException">The specified save format is not supported. The format should be specified in the <see cref="SaveOptions.SaveFormat"/> property.</exception>
        /// <exception cref="IOException">The specified <paramref name="stream"/> does not support seek and/or write operations.</exception>
        /// <exception cref="IOException">An I/O error has occurred.</exception>
        public void Save(Stream stream, SaveOptions options)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            // An options type that gives no save action is rejected before any other check.
            if (options.CreateSaveAction() == null)
            {
                throw new NotSupportedException();
            }
            // Saving in any format requires at least one page.
            if (this.Pages.Count == 0)
            {
                throw new InvalidOperationException();
            }
            if (!stream.CanWrite)
            {
                throw new IOException("Stream doesn't support writing.");
            }
            this.EndPendingEdits();
            // The trial notice is stamped only for PDF output. Image and DOCX output skip this
            // step.
            if (GetLicenseState() != DocumentDefaults.SaveScope.None &&
                options is PdfSaveOptions)
            {
                // For PDF/A targets the notice uses the font built from the bundled resource,
                // since PDF/A requires fonts to be embedded.
                this.ApplyWatermark(null, null, ((PdfSaveOptions)options).Version >= PdfVersion.PDF_A_1A && ((PdfSaveOptions)options).Version <= PdfVersion.PDF_A_4F);
            }
            options.CreateSaveAction()(this, stream, options);
            if (GetDocumentCore() != null &&
                options is PdfSaveOptions)
            {
                // After saving PDF to a stream, the recorded source location is cleared. The path
                // overload then sets it to the file it wrote.
                GetDocumentCore().Z((Uri)null);
            }
        }

        internal void ApplyWatermark(string text, string url, bool useEmbeddedFont)
        {
            if (String.IsNullOrEmpty(text))
            {
                // The default notice contains the assembly name, and it is used when text is null
                // or empty.
                text = String.Concat("This copy of the document was created by ",
                                     PdfDocument.GetAssemblyName(),
                                     " 256 bit for trial purposes.");
            }
            if (String.IsNullOrEmpty(url))
            {
                url = "https://www.vendor.example/products/pdf/help/net/trial-limitations.php";
            }
            // A single form is built and shared by every page, so each page's resources refer to
            // the same XObject.
            Content.PdfForm form = this.CreateWatermarkForm(text, useEmbeddedFont);
            IEnumerable<PdfPage> pages = this.Pages.Z();
            foreach (PdfPage oPage in pages)
            {
                PdfDocument.AddWatermark(oPage, form, url);
            }
        }

        ///<summary>Saves the document to the stream.</summary>
        /// <param name="stream">The <see cref="Stream"/> to save the document.</param>
        /// <exception cref="ArgumentNullException">The <see cref="Stream"/> value is <c>null</c>.</exception>
        /// <exception cref="InvalidOperationException">There are no pages in the document.</exception>
        /// <exception cref="NotSupportedException">The specified save format is not supported.</exception>
        /// <exception cref="IOException">The specified <paramref name="stream"/> does not support seek and/or write operations.</exception>
        /// <exception cref="IOException">An I/O error has occurred.</exception>
        public void Save(Stream stream)
        {
            Save(stream, PdfSaveOptions.Default);
        }

        /// <summary>Saves the document to the file.</summary>
        /// <param name="path">A file to save the document.</param>
        /// <param name="options">The <see cref="PdfSaveOptions"/> value if options for saving the document. This value determines format of the saved file.</param>
        /// <exception cref="ArgumentException">
        /// <paramref name="path"/> is not valid or there is an I/O related error.</exception>
        /// <exception cref="ArgumentNullException">The <see cref="PdfSaveOptions"/> value is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">There are no pages in the document.</exception>
        /// <exception cref="NotSupportedException">The specified save format is not supported. The format should be specified in the <see cref="PdfSaveOptions.SaveFormat"/> property.
        /// </exception>
        /// <exception cref="IOException">An I/O error has occurred.</exception>
        public void Save(string path, SaveOptions options)
        {
            // FileMode.Create truncates an existing file, so a failed save can leave the file
            // empty or partly written.
            var streamOut = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            try
            {
                Save(streamOut, options);
                // After a PDF save, the written file becomes the recorded source location.
                if (GetDocumentCore() != null &&
                    options is PdfSaveOptions)
                {
                    GetDocumentCore().Z(new Uri(Path.GetFullPath(path)));
                }
            }
            catch
            {
                streamOut.Dispose();
                streamOut = null;
                throw;
            }
            finally
            {
                // Non-PDF formats always close the file here. For PDF output the stream is not
                // disposed by this method.
                if (!(options is PdfSaveOptions))
                {
                    streamOut?.Dispose();
                }
            }
        }

        /// <summary>Saves the document to the file.</summary>
        /// <param name="path">A file to save the document.</param>
        /// <exception cref="ArgumentException">
        /// <paramref name="path"/> is not valid or there is an I/O related error.</exception>
        /// <exception cref="InvalidOperationException">There are no pages in the document.</exception>
        /// <exception cref="IOException">An I/O error has occurred.</exception>
        public void Save(string path)
        {
            SaveOptions oOptions;
            // The extension is matched case-insensitively. A path with no extension, or one that
            // is not listed (including ".pdf"), uses the document's SaveOptions.
            switch (Path.GetExtension(path).ToLower())
            {
                case ".png":
                    oOptions = new ImageSaveOptions()
                    {
                        Format = ImageSaveFormat.Png
                    };
                    break;
                case ".jpg":
                case ".jpeg":
                    oOptions = new ImageSaveOptions()
                    {
                        Format = ImageSaveFormat.Jpeg
                    };
                    break;
                case ".bmp":
                    oOptions = new ImageSaveOptions()
                    {
                        Format = ImageSaveFormat.Bmp
                    };
                    break;
                case ".tiff":
                case ".tif":
                    oOptions = new ImageSaveOptions()
                    {
                        Format = ImageSaveFormat.Tiff
                    };
                    break;
                case ".gif":
                    oOptions = new ImageSaveOptions()
                    {
                        Format = ImageSaveFormat.Gif
                    };
                    break;
                case ".docx":
                    // Every .docx save uses the shared Docx options and not a new instance.
                    oOptions = Pdf.SaveOptions.Docx;
                    break;
                default:
                    oOptions = SaveOptions;
                    break;
            }
            Save(path, oOptions);
        }

        public static bool SetLicense(string license)
        {
            // This sets the license state that every document shares, and so affects saves from
            // all documents, including ones already open.
            DocumentModel.U = license;
            PdfDocument.SetLicenseState(DocumentDefaults.Z(license));
            // Returns true only when the resulting state is None or Full.
            return GetLicenseState() == DocumentDefaults.SaveScope.None || GetLicenseState() == DocumentDefaults.SaveScope.Full;
        }

        private Objects.PdfDictionary GetCatalogDictionary() { return this.GetCatalog(); }

        private Objects.PdfArray GetAssociatedFilesArray() { return (Objects.PdfArray)DictionaryChain.GetEntryResolved(this.GetCatalog(), Objects.PdfName.AF, true, new[] { Objects.PdfBasicObjectType.Array }); }

        private Objects.PdfBasicCollection CreateAssociatedFilesArray()
        {
            Objects.PdfArray files = Objects.PdfArray.Create();
            // The AF array is stored directly in the catalog and not as an indirect object.
            this.GetCatalog()[Objects.PdfName.AF] = files;
            return files;
        }

        private void RemoveAssociatedFiles() { this.GetCatalog().Remove(Objects.PdfName.AF); }

        private PdfOutline GetOutlineRoot()
        {
            Objects.PdfDictionary outlines = DictionaryChain.GetEntryResolved(this.GetCatalog(), Objects.PdfName.Outlines, true, new[] { Objects.PdfBasicObjectType.Dictionary }) as Objects.PdfDictionary;
            if (outlines != null)
            {
                PdfOutline root = PdfOutline.FromDictionary(outlines);
                // The root is tied back to this document's outline collection, so items created
                // from it belong to the same collection.
                root.SetOutlineCollection(this.Outlines);
                return root;
            }
            return null;
        }

        private PdfOutline CreateOutlineRoot()
        {
            Objects.PdfDictionary outlines = Objects.PdfDictionary.Create();
            // A new outline root is an empty dictionary stored as an indirect object. It replaces
            // any earlier Outlines entry.
            this.GetCatalog()[Objects.PdfName.Outlines] = outlines.MakeIndirect(true);
            PdfOutline root = PdfOutline.FromDictionary(outlines);
            root.SetOutlineCollection(this.Outlines);
            return root;
        }

        private void RemoveOutlineRoot() { this.GetCatalog().Remove(Objects.PdfName.Outlines); }

        private Objects.PdfDictionary GetMetadataDictionary() { return this.GetCatalog(); }
    }
}
