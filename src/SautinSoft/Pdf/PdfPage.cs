/*
 * Wraps a PDF page dictionary and derives its size and device transform from the CropBox, UserUnit
 * and Rotate entries. Annotations, associated files and a cached content wrapper all hang off the
 * same dictionary, and the content cache is rebuilt whenever the resolved resources change.
 * ConvertToForm copies the page's resources and decoded content into a new form XObject, then
 * draws annotation appearances on top. CopyToDocument builds a fresh page dictionary in another
 * document entry by entry, cloning annotations and carrying over XFA data when form fields are
 * copied.
 */
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Forms;
using SautinSoft.Pdf.Objects;
using System.Collections.Generic;
using System.IO;
using System.Linq;



namespace SautinSoft.Pdf
{
	/// <summary>
	/// Represents a page in the PDF document.
	/// </summary>
	public sealed partial class PdfPage : PdfPageObject
	{
		/// <summary>
		/// Annotation collection created once with this page as owner; Annotations always returns
		/// this same instance.
		/// </summary>
		private readonly PdfAnnotationCollection ddq;

		/// <summary>
		/// Associated-file collection that never holds the AF array itself; it reaches the page
		/// dictionary's AF entry through three delegates: read, create and remove.
		/// </summary>
		private readonly PdfAssociatedFileCollection ddr;

		/// <summary>The content wrapper, rebuilt when the page's resources change.</summary>
		private PdfContent C;

		#region Constructors

		/// <summary>
		/// Private, so wrappers are obtained through CreateFromDictionary or CreateEmpty.
		/// </summary>
		private PdfPage(PdfDictionary pageDict)
			: base(pageDict)
		{
			this.ddq = new PdfAnnotationCollection(this);
			// The reader delegate resolves AF each time it runs, restricted to the array type, so
			// it sees whatever the dictionary holds at that moment.
			this.ddr = new PdfAssociatedFileCollection(
				() => (PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.AF, true, new[] { PdfBasicObjectType.Array }),
				() =>
				{
					// The create delegate stores a fresh empty array under AF, replacing any
					// existing entry, and hands it back to the collection.
					PdfArray array = PdfArray.Create();
					this.GetDictionary()[PdfName.AF] = array;
					return array;
				},
				() => this.GetDictionary().Remove(PdfName.AF));
		}

		#endregion

		#region Properties

        /// <summary>
        /// Gets collection of annotations associated with the current page.
        /// </summary>
        public PdfAnnotationCollection Annotations
        {
            get
            {
                return ddq;
            }
        }

        /// <summary>
        /// Gets the collection of <see cref="PdfAssociatedFile"/> objects associated with the page.
        /// </summary>
        /// <remarks>
        /// The collection maintains a direct reference to the page dictionary's AF array (PDF 2.0).
        /// If the array does not exist, it will be created automatically when the first item is added.
        /// </remarks>
        /// <value>
        /// A <see cref="PdfAssociatedFileCollection"/> instance. The collection is never <c>null</c>.
        /// </value>
        public PdfAssociatedFileCollection AssociatedFiles
        {
            get
            {
                return this.ddr;
            }
        }

        /// <summary>
        /// Gets size of the page.
        /// </summary>
        public PdfSize Size
        {
            get
            {
                // Rotation is normalized into 0..359. Only 0 and 180 keep the crop box
                // orientation; any other value swaps width and height. Example: a 612x792 crop box
                // with UserUnit 1 and Rotate 90 or -90 gives 792x612.
                PdfRectangle rect = this.CropBox;
                double scale = this.UserUnit;
                // C# % keeps the sign of the dividend, so -90 % 360 is -90, and the following step
                // turns it into 270.
                int rotation = this.Rotate % 360;
                if (rotation < 0)
                    rotation += 360;

                switch (rotation)
                {
                    case 0:
                    case 180:
                        return new PdfSize(rect.Width * scale, rect.Height * scale);

                    default:
                        return new PdfSize(rect.Height * scale, rect.Width * scale);
                }
            }
        }

        /// <summary>
        /// Gets transformation matrix to transform page coordinates into device coordinates.
        /// The transformation depends on CropBox and Rotation.
        /// </summary>
        public PdfMatrix Transform
        {
            get
            {
                // Each case moves one crop box corner to the origin after rotating and scaling by
                // UserUnit. At 0 the lower-left (Left, Bottom) maps to (0,0). At 90 the point
                // (Right, Bottom) does, because x' = s(y - Bottom) and y' = s(Right - x). At 180
                // it is (Right, Top), and at 270 it is (Left, Top).
                PdfRectangle rect = this.CropBox;
                double scale = this.UserUnit;
                int rotation = this.Rotate % 360;
                if (rotation < 0)
                    rotation += 360;

                switch (rotation)
                {
                    case 90:
                        return new PdfMatrix(0, -scale, scale, 0, -rect.Bottom * scale, rect.Right * scale);

                    case 180:
                        return new PdfMatrix(-scale, 0, 0, -scale, rect.Right * scale, rect.Top * scale);

                    case 270:
                        return new PdfMatrix(0, scale, -scale, 0, rect.Top * scale, -rect.Left * scale);

                    default:
                        // The default covers rotation 0 and any value that is not a quarter turn.
                        // Example: CropBox left 10, bottom 20, scale 2 gives offsets -20 and -40.
                        return new PdfMatrix(scale, 0, 0, scale, -rect.Left * scale, -rect.Bottom * scale);
                }
            }
        }

		/// <summary>
		/// Gets or sets user unit size for the page.
		/// Default value is 1.0 (1/72 of inch).
		/// </summary>
		public double UserUnit
		{
			get
			{
				// When the page dictionary has no UserUnit entry, the supplied default 1.0 is
				// returned.
				return DictionaryChain.GetEntryOrDefault<PdfNumber>(this.GetDictionary(), PdfName.UserUnit, PdfNumber.Create(1.0)).Value;
			}
			set
			{
				// Zero and negative values are rejected because Size and Transform multiply every
				// coordinate by this factor.
				if (value <= 0)
					throw ExceptionFactory.U(new object[] { StringLookup.Z(-1718217828), value, 0 });

				this.GetDictionary()[PdfName.UserUnit] = PdfNumber.Create(value);
			}
		}

		/// <summary>
		/// Gets the content of the page.
		/// </summary>
		public PdfContent Content
		{
			get
			{
				// The cached wrapper is reused only while its context still equals the resources
				// found now. A missing wrapper or changed resources causes a new one to be built
				// from the page.
				PdfResources operators = this.FindContentDescriptor();
				if (this.C == null || this.C.GetContext() != operators)
					this.C = PdfContent.CreateFromPage(this, operators);

				return this.C;
			}
		}

		/// <summary>
		/// Invalidates the content node collection.
		/// Next access to the node collection will re-read nodes from the PDF.
		/// </summary>
		internal void InvalidateContent()
		{
			// Clearing the cache forces the next Content access to build a new wrapper through
			// PdfContent.CreateFromPage.
			this.C = null;
		}

		internal PdfResources FindContentDescriptor()
		{
			// Walks the dictionaries EnumerateParents yields for this page and takes the first
			// Resources entry that resolves to a dictionary, so inherited resources are found as
			// well.
			PdfDictionary dict = DictionaryChain.EnumerateParents(this.GetDictionary(), true)
				.Select(d => DictionaryChain.GetEntryResolved(d, PdfName.Resources, true, new[] { PdfBasicObjectType.Dictionary }))
				.OfType<PdfDictionary>()
				.FirstOrDefault();
			// With no Resources anywhere in the chain, PdfResources.Empty is returned instead of
			// null, so callers such as Content always get a value.
			if (dict == null)
				return PdfResources.Empty;

			return PdfResources.FromDictionary(dict);
		}

		/// <summary>
		/// Converts current page to an XObject form.
		/// </summary>
		/// <param name="document">Target document where to create <see cref="PdfForm"></see> object.</param>
		public PdfForm ConvertToForm(PdfDocument document)
		{
			PdfForm form;

			// Before the page's streams are read, a pending appearance initialization tied to this
			// page and an open content edit are closed, so the dictionary holds the latest
			// content.
			PdfDocument source = this.GetBasicCollection().GetDocument();
			// End initializing if document is initializing
			if (source.GetAppearance()?.Z().Page == this)
				source.GetAppearance().EndInit();
			// End edit if the page is in edit
			if (!source.IsDirty() &&
				source.GetPageSet().Contains(this))
				this.Content.EndEdit();


			// The form's size is the raw CropBox width and height. Its Transform is the page
			// Transform, which includes rotation and UserUnit scaling.
			form = new PdfForm(
				document,
				new PdfSize(CropBox.Width, CropBox.Height))
			{
				Transform = this.Transform
			};


			// Resources come from FindContentDescriptor, so inherited resources are included, and
			// they are adopted into the target document.
			PdfDictionary from = PdfObjectExtensions.GetDictionary(this.FindContentDescriptor());
            PdfDictionary to = form.GetDictionary();
            to[PdfName.Resources] = PdfObjectExtensions2.AdoptContainer(from, document);

			// Contents may be a single stream or an array of streams; any other type leaves the
			// form stream untouched.
			PdfBasicObject contents = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Contents, true, new[] { PdfBasicObjectType.Stream, PdfBasicObjectType.Array });
			PdfArray contentsArray = contents as PdfArray;
			if (contentsArray != null)
			{
				// Merge arrays to one stream.
				using (MemoryStream mem = new MemoryStream())
				{
					// Array elements are handled in order. Each element's GetParent() that is a
					// stream is read decoded and appended to one buffer, and all other elements
					// are skipped.
					foreach (PdfStream part in ((IEnumerable<PdfBasicObject>)contentsArray).Select(obj => obj.GetParent()).OfType<PdfStream>())
					{
						using (Stream partStream = part.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
						{
							// Each part is rewound before copying so that its whole decoded data
							// lands in the buffer.
							partStream.Seek(0, SeekOrigin.Begin);
							partStream.CopyTo(mem);
						}
					}

					// Existing filters on the form stream are replaced by FlateDecode alone. The
					// data is written in decoded state, so encoding happens through that filter.
					PdfStream formStream = to.Stream;
					// Copy content
					formStream.Filters.Clear();
					formStream.Filters.AddFilter(PdfFilterType.FlateDecode);
					using (Stream writeForm = formStream.Open(
						PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
					{
						// The buffer is rewound after writing; without this, CopyTo would start at
						// the end and copy nothing.
						mem.Seek(0, SeekOrigin.Begin);
						mem.CopyTo(writeForm);
					}
				}
			}
			else if (contents is PdfStream contentsStream)
			{
				// A single content stream is copied straight across with the same filter setup,
				// without an intermediate buffer.
				PdfStream formStream = to.Stream;
				// Copy content
				formStream.Filters.Clear();
				formStream.Filters.AddFilter(PdfFilterType.FlateDecode);
				using (Stream read = contentsStream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
				using (Stream write = formStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
				{
					read.CopyTo(write);
				}
			}

			// Each annotation that has an appearance form is drawn as a group translated to its
			// bounds' lower-left corner; annotations without one are skipped. Example: bounds left
			// 100, bottom 50 give the matrix (1,0,0,1,100,50).
			if (this.Annotations.Count > 0)
			{
				// Draw annotation appearances
				PdfContent formContent = form.Content;
				// BeginEdit and EndEdit bracket the additions so the new groups are written into
				// the form's content.
				formContent.BeginEdit();
				foreach (PdfAnnotation annot in this.Annotations)
				{
					PdfForm ap = annot.Appearance.Get();
					if (ap != null)
					{
						PdfContentGroup annotGroup = formContent.Elements.AddGroup();
						var rect = annot.Bounds;
						annotGroup.Transform = new PdfMatrix(1, 0, 0, 1, rect.Left, rect.Bottom);
						annotGroup.Elements.AddForm(ap);
					}
				}
				formContent.EndEdit();
			}

			return form;
		}

		/// <summary>
		/// Builds a separate page in the destination rather than moving this one. Only the listed
		/// page entries are carried over, and when includeData is false the resources are not
		/// looked up in ancestor dictionaries.
		/// </summary>
		internal override PdfPageObject CopyToDocument(PdfDocument destination, bool includeData = true)
		{
			PdfDictionary dict = this.GetDictionary();
            PdfDocument document = dict.GetDocument();
			// Same pre-step as in ConvertToForm: an open content edit is ended so the copied
			// Contents reflect pending changes.
			if (!document.IsDirty() && document.GetPageSet().Contains(this))
				this.Content.EndEdit();


			// The new dictionary is made indirect and bound to the destination before a page
			// wrapper is created for it.
			PdfDictionary destDict = PdfDictionary.Create();
			destDict.MakeIndirect(true);
			destDict.Indirect.SetDocument(destination);
			destDict[PdfName.Type] = PdfName.Page;

			PdfPage page = PdfPage.CreateFromDictionary(destDict);
			// The page's own Resources are tried first; the ancestor lookup below runs only when
			// that fails.
			PdfDictionary res = DictionaryChain.GetEntryResolved(dict, PdfName.Resources, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
			if (res != null)
			{
				destDict[PdfName.Resources] = PdfObjectExtensions2.AdoptContainer(res, destination).MakeIndirect(false);
			}
            else if (includeData)
            {
                // The new dictionary has no parent chain in the destination, so inherited
                // resources must be written onto the page itself or they are lost.
                PdfDictionary resInParent =
                    DictionaryChain.EnumerateParents(dict, false)
                    .Select(i => (PdfDictionary)DictionaryChain.GetEntryResolved(i, PdfName.Resources, true, new[] { PdfBasicObjectType.Dictionary }))
                    .OfType<PdfDictionary>()
                    .FirstOrDefault();

                if (resInParent != null)
                {
                    destDict[PdfName.Resources] = PdfObjectExtensions2.AdoptContainer(resInParent, destination).MakeIndirect(false);
                }
            }

			// Each page box and BoxColorInfo is copied only when it resolves to the expected type,
			// and each is adopted into the destination.
			PdfArray box = DictionaryChain.GetEntryResolved(dict, PdfName.MediaBox, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
			if (box != null)
				destDict[PdfName.MediaBox] = PdfObjectExtensions2.AdoptContainer(box, destination).MakeIndirect(false);

			box = DictionaryChain.GetEntryResolved(dict, PdfName.CropBox, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
			if (box != null)
				destDict[PdfName.CropBox] = PdfObjectExtensions2.AdoptContainer(box, destination).MakeIndirect(false);

			box = DictionaryChain.GetEntryResolved(dict, PdfName.BleedBox, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
			if (box != null)
				destDict[PdfName.BleedBox] = PdfObjectExtensions2.AdoptContainer(box, destination).MakeIndirect(false);

			box = DictionaryChain.GetEntryResolved(dict, PdfName.TrimBox, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
			if (box != null)
				destDict[PdfName.TrimBox] = PdfObjectExtensions2.AdoptContainer(box, destination).MakeIndirect(false);

			box = DictionaryChain.GetEntryResolved(dict, PdfName.ArtBox, true, new[] { PdfBasicObjectType.Array }) as PdfArray;
			if (box != null)
				destDict[PdfName.ArtBox] = PdfObjectExtensions2.AdoptContainer(box, destination).MakeIndirect(false);

			res = DictionaryChain.GetEntryResolved(dict, PdfName.BoxColorInfo, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
			if (res != null)
				destDict[PdfName.BoxColorInfo] = PdfObjectExtensions2.AdoptContainer(res, destination).MakeIndirect(false);

			// Contents is copied whether it is a stream or an array of streams.
			PdfBasicContainer contents = DictionaryChain.GetEntryResolved(dict, PdfName.Contents, true, new[] { PdfBasicObjectType.Stream, PdfBasicObjectType.Array }) as PdfBasicContainer;
			if (contents != null)
				destDict[PdfName.Contents] = PdfObjectExtensions2.AdoptContainer(contents, destination).MakeIndirect(false);

			// Rotate is copied only when it resolves to an integer. Like Dur, PZ, Tabs and
			// UserUnit below, it is assigned directly without adoption.
			PdfInteger intVal = DictionaryChain.GetEntryResolved(dict, PdfName.Rotate, true, new[] { PdfBasicObjectType.Number }) as PdfInteger;
			if (intVal != null)
				destDict[PdfName.Rotate] = intVal;

			PdfStream stream = DictionaryChain.GetEntryResolved(dict, PdfName.Thumb, true, new[] { PdfBasicObjectType.Stream }) as PdfStream;
			if (stream != null)
				destDict[PdfName.Thumb] = PdfObjectExtensions2.AdoptContainer(stream, destination).MakeIndirect(false);

			PdfNumber num = DictionaryChain.GetEntryResolved(dict, PdfName.Dur, true, new[] { PdfBasicObjectType.Number }) as PdfNumber;
			if (num != null)
				destDict[PdfName.Dur] = num;

			res = DictionaryChain.GetEntryResolved(dict, PdfName.Trans, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
			if (res != null)
				destDict[PdfName.Trans] = PdfObjectExtensions2.AdoptContainer(res, destination).MakeIndirect(false);

			stream = DictionaryChain.GetEntryResolved(dict, PdfName.Metadata, true, new[] { PdfBasicObjectType.Stream }) as PdfStream;
			if (stream != null)
				destDict[PdfName.Metadata] = PdfObjectExtensions2.AdoptContainer(stream, destination).MakeIndirect(false);

			num = DictionaryChain.GetEntryResolved(dict, PdfName.PZ, true, new[] { PdfBasicObjectType.Number }) as PdfNumber;
			if (num != null)
				destDict[PdfName.PZ] = num;

			PdfName name = DictionaryChain.GetEntryResolved(dict, PdfName.Tabs, true, new[] { PdfBasicObjectType.Name }) as PdfName;
			if (name != null)
				destDict[PdfName.Tabs] = name;

			num = DictionaryChain.GetEntryResolved(dict, PdfName.UserUnit, true, new[] { PdfBasicObjectType.Number }) as PdfNumber;
			if (num != null)
				destDict[PdfName.UserUnit] = num;

			res = DictionaryChain.GetEntryResolved(dict, PdfName.VP, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
			if (res != null)
				destDict[PdfName.VP] = PdfObjectExtensions2.AdoptContainer(res, destination).MakeIndirect(false);

			// Annotations and form:
			bool subdocument = false;
			bool hasSign = false;
			// Clones that come back null are dropped. A cloned field is dropped too when
			// TrySetName with the source name returns nonzero. Each field that is kept marks the
			// copy as carrying form data and records whether any of them is a signature field.
			foreach (PdfAnnotation ann in this.Annotations)
			{
				PdfAnnotation destAnn = ann.CloneFor(destination);
				if (destAnn == null)
					continue;

				var field = ann as PdfField;
				if (field != null)
				{
					if (((PdfField)destAnn).TrySetName(field.Name) != 0)
						continue;

					subdocument = true;
					hasSign |= field is PdfSignatureField;
				}

				page.Annotations.Add(destAnn);
			}
			// XFA data is copied only when at least one field was kept, both documents have form
			// dictionaries, and the destination form has no XFA entry yet.
			if (subdocument)
			{

				PdfDictionary destForm = destination.Form.GetCollection() as PdfDictionary;
				if (destForm != null)
				{
					PdfDictionary srcForm = document.Form.GetCollection() as PdfDictionary;
					if (srcForm != null && !destForm.ContainsKey(PdfName.XFA))
					{
						// Copy XFA form (it may be used for subdocument):
						PdfBasicContainer srcXfa = DictionaryChain.GetEntryResolved(srcForm, PdfName.XFA, true,
							new[] { PdfBasicObjectType.Array, PdfBasicObjectType.Stream }) as PdfBasicContainer;
						if (srcXfa != null)
							destForm[PdfName.XFA] = PdfObjectExtensions2.AdoptContainer(srcXfa, destination).MakeIndirect(false);
					}
				}

				if (hasSign)
					destination.Form.Z(1);
			}

			return page;
		}

		#endregion

		/// <summary>
		/// Gets the page for the specified page dictionary, creating it if needed.
		/// </summary>
		internal static PdfPage CreateFromDictionary(PdfDictionary pageDict)
		{
			// Returns the wrapper GetOrCreate already holds for this dictionary, or builds one
			// through the private constructor.
			return PdfObjectExtensions.GetOrCreate(pageDict, () => new PdfPage(pageDict));
		}

		/// <summary>
		/// Builds a new indirect page with an empty Resources dictionary and an A4-sized MediaBox.
		/// The constructor is called directly here instead of going through GetOrCreate.
		/// </summary>
		internal static PdfPage CreateEmpty()
		{
			// Create new page dict
			PdfDictionary pageDict = PdfDictionary.Create();
            pageDict.MakeIndirect(true);
            pageDict[PdfName.Type] = PdfName.Page;
            pageDict[PdfName.Resources] = PdfDictionary.Create();
			pageDict[PdfName.MediaBox] = PdfObjectExtensions.GetArray((PdfObject)PdfRectangle.FromSize(PdfDocument.A4PageSize));

			return new PdfPage(pageDict);
		}
	}
}
