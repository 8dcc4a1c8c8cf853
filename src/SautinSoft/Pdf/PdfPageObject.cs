using System;
using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// Base class for page tree nodes.
	/// </summary>
	/// <seealso cref="PdfPage"/>
	/// <seealso cref="PdfPages"/>
	public
	abstract class PdfPageObject : PdfObject
	{
		private readonly
		PdfDictionary pageDictionary;

		internal abstract
		PdfPageObject
		CopyToDocument(
		PdfDocument document,
		bool deepCopy);

		private protected
		PdfPageObject(
		PdfDictionary dic)
		{
			this.pageDictionary = dic;
			this.pageDictionary.SetOwner(this);
		}

        internal override
        PdfBasicCollection
        GetBasicCollection()
        {
	        return pageDictionary;
        }

        internal override
        PdfBasicCollection
        GetCollection()
        {
	        return pageDictionary;
        }

        /// <summary>
        /// Gets the parent node of this page tree node.
        /// </summary>
        public
		PdfPages Parent
		{ get
			{
				// The cast throws if the parent is a page. CreateFromDictionary throws if the
				// parent's Type is neither Pages nor Page.
				var
				parent =
				DictionaryChain.GetResolvedEntry(this.pageDictionary, PdfName.Parent, true,
				PdfBasicObjectType.Dictionary) as
				PdfDictionary;

				if (parent == null)
					return
					null;

				return
				(PdfPages)CreateFromDictionary(parent);
			} }

		/// <summary>
		/// Gets or sets the number of degrees by which the page should be rotated clockwise when displayed or printed. This attribute is optional and defaults to 0.
		/// </summary>
		/// <remarks>
		/// This property is inheritable.
		/// </remarks>
		/// <exception cref="ArgumentException"><paramref name="value"/> is not a multiple of 90 degrees.</exception>
		public
		int Rotate
		{ get
			{
				// Only this node's own entry is read here. A non-integer Rotate does not match and
				// is treated as unset, so the value is inherited.
				var
				value =
				DictionaryChain.GetEntryResolved(this.pageDictionary, PdfName.Rotate, true,
				PdfBasicObjectType.Number) as
				PdfInteger;

				if (value != null)
					return
					value.Value;

				// Not set on this node: inherit the value of the parent node.
				if (this.Parent != null)
					return
					this.Parent.Rotate;

				// No modified Rotate found: return the default value of 0.
				return
				0;
			}
			set
			{
				// Negative values and values over 360 pass the check and are stored unchanged. For
				// example, -90, 270 and 450 are all accepted.
				if (value % 90 != 0)
					throw
					new ArgumentException($"{nameof(value)} must be a multiple of 90");

				this.pageDictionary[PdfName.Rotate] =
				PdfInteger.Create(value);
			} }

		/// <summary>
		/// This page's boundaries in default user space.<br/>
		/// Where the page's content and annotations are placed.
		/// </summary>
		/// <remarks>
		/// Cropping and bleeding areas are defined relatively to <see cref="MediaBox"/>.
		///
		/// <para>
		/// This property is inheritable.
		/// [PDF 2.0+]: for pages of type <see cref="PdfPages"/> the value may be <strong>null</strong>.
		/// </para>
		/// </remarks>
		public
		PdfRectangle MediaBox
		{ get
			{
				PdfArray
				array;

				// A leaf page must find a MediaBox on itself or an ancestor, otherwise an
				// exception is thrown. A Pages node may return null instead.
				if (this is PdfPage)
				{
					// The search walks up the parent chain, and the first node holding a MediaBox
					// array wins.
					array =
					DictionaryChain.EnumerateParents(this.pageDictionary, true).
					Select(dictionary=> DictionaryChain.GetEntryResolved(dictionary, PdfName.MediaBox,
					true, PdfBasicObjectType.Array) as
					PdfArray)?.
					FirstOrDefault(item=> item != null);

					if (array == null)
						throw
						InvalidPdfDictionaryEntryException.Create(
							this.pageDictionary, PdfName.MediaBox, PdfBasicObjectType.Array);
				}
				else
					array =
					DictionaryChain.EnumerateParents(this.pageDictionary, true).
					Select(dictionary=> DictionaryChain.GetEntryResolved(dictionary, PdfName.MediaBox,
					true, PdfBasicObjectType.Array) as
					PdfArray)?.
					FirstOrDefault(item=> item != null);

				if (array == null)
					return
					null;

				return
				PdfRectangle.FromArray(array);

			}
			set
			{
				if (value == null)
				{
					// Removing the local entry makes the value inherited again from an ancestor.
					// For a page with no MediaBox anywhere, reading it then throws.
					this.pageDictionary.Remove(PdfName.MediaBox);
					return;
				}

				// The rectangle's array is adopted into this node's document before it is stored.
				this.pageDictionary[PdfName.MediaBox] =
				PdfObjectExtensions2.AdoptContainer(
					value.GetCollection(),
					this.GetBasicCollection().GetDocument()).
					MakeIndirect(false);
			}
		}

		/// <summary>
		/// Gets or sets a rectangle, expressed in default user space units, that shall define the visible region of default user space. <br/>
		/// When the page is displayed or printed, its content shall be clipped to this rectangle.
		/// </summary>
		/// <remarks>
		/// This property is inheritable.
		/// </remarks>
		/// <seealso cref="MediaBox"/>
		public
		PdfRectangle CropBox
		{ get
			{
				var
				array =
				DictionaryChain.EnumerateParents(this.pageDictionary, true).
				Select(dictionary=> DictionaryChain.GetEntryResolved(dictionary, PdfName.CropBox,
				true, PdfBasicObjectType.Array) as
				PdfArray)?.
				FirstOrDefault(item=> item != null);

				if (array != null)
					return
					PdfRectangle.FromArray(array);

				// When no node in the chain has a CropBox, the MediaBox is returned instead. So
				// this can throw for a page that has neither.
				return
				this.MediaBox;
			}
			set
			{
				if (value == null)
				{
					// Only this node's own CropBox is removed, and an ancestor's CropBox can still
					// apply.
					this.pageDictionary.Remove(PdfName.CropBox);
					return;
				}

				this.pageDictionary[PdfName.CropBox] =
				PdfObjectExtensions2.AdoptContainer(
					value.GetCollection(),
					this.GetBasicCollection().GetDocument()).
					MakeIndirect(false);
			}
		}

		/// <summary>
		/// Defines page boundaries by specifying the boundaries of cropping area.<br/>
		/// Corresponding <see cref="MediaBox"/> isn't changed.
		/// </summary>
		/// <param name="left">X coordinate - left edge of the rectangle.</param>
		/// <param name="bottom">Y coordinate - bottom edge of the rectangle.</param>
		/// <param name="right">X coordinate - right edge of the rectangle.</param>
		/// <param name="top">Y coordinate - top edge of the rectangle.</param>
		/// <seealso cref="CropBox"/>
		public
		void
		SetCropBox(double left, double bottom, double right, double top)
		{ this.CropBox = PdfRectangle.FromCoordinates(left, bottom, right, top); }

		/// <summary>
		/// Defines page boundaries by specifying width and height of cropping area.<br/>
		/// Corresponding <see cref="MediaBox"/> isn't changed.
		/// </summary>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		/// <seealso cref="CropBox"/>
		public
		void
		SetCropBox(double width, double height)
		{ this.CropBox = PdfRectangle.FromSize(new PdfSize(width, height)); }

		/// <summary>
		/// Defines page boundaries by specifying the boundaries of cropping area.
		/// </summary>
		/// <param name="left">X coordinate - left edge of the rectangle.</param>
		/// <param name="bottom">Y coordinate - bottom edge of the rectangle.</param>
		/// <param name="right">X coordinate - right edge of the rectangle.</param>
		/// <param name="top">Y coordinate - top edge of the rectangle.</param>
		/// <seealso cref="MediaBox"/>
		public
		void
		SetMediaBox(double left, double bottom, double right, double top)
		{ this.MediaBox = PdfRectangle.FromCoordinates(left, bottom, right, top); }

		/// <summary>
		/// Defines page boundaries by specifying width and height of cropping area.<br/>
		/// </summary>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		/// <seealso cref="MediaBox"/>
		public
		void
		SetMediaBox(double width, double height)
		{ this.MediaBox = PdfRectangle.FromSize(new PdfSize(width, height)); }

		internal static
		PdfPageObject
		CreateFromDictionary(
		PdfDictionary dictionary)
		{
			// Only Type Pages and Type Page are accepted. Any other name throws.
			var
			type =
			(PdfName)DictionaryChain.GetEntryResolved(
				dictionary,
				PdfName.Type,
				PdfBasicObjectType.Name);

			if (type.Equals(PdfName.Pages)) // Pages collection
				return PdfPages.CreateFromDictionary(dictionary);
			else if (type.Equals(PdfName.Page)) // Page
				return PdfPage.CreateFromDictionary(dictionary);
			else
				throw
				InvalidPdfDictionaryEntryException.CreateInvalidValue(
					dictionary, PdfName.Type, type, PdfBasicObjectType.Name);
		}
	}
}
