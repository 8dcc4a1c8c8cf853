using System;
using System.Linq;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// A single outline object.<br/>
	/// See PDF Reference 1.7, 8.2.2 Document Outline for more information.
	/// </summary>
	public
	sealed class PdfOutline : PdfObject
	{
		private readonly
		PdfDictionary outlineDictionary;

		private readonly
		PdfActionCollection actionCollection;

		private
		PdfOutlineCollection outlineCollection;

		private PdfOutline(
		PdfDictionary dictionary)
		{
			this.outlineDictionary = dictionary;
			this.outlineDictionary.SetOwner(this);

			this.actionCollection = new
			PdfActionCollection(
			this.GetAdditionalActions,
			this.SetAdditionalActions,
			this.RemoveAdditionalActions);
		}

		internal override
		PdfBasicCollection
		GetBasicCollection()
		{ return outlineDictionary; }

		internal override
		PdfBasicCollection
		GetCollection()
		{ return outlineDictionary; }

		internal bool
		IsDocumentOutlineRoot()
		{
			var
			document = this.outlineDictionary.GetDocument();
			// An outline with no document is never the root. The root is the dictionary that the
			// document's Outlines collection wraps.
			return document != null &&
				document.Outlines.GetCollection() == this.outlineDictionary;
		}

		internal int
		GetCount()
		{
			// A missing Count reads as 0.
			return DictionaryChain.GetEntryOrDefault(
				this.outlineDictionary, PdfName.Count, PdfInteger.Zero2).Value;
		}

		internal void
		SetCount(
			int count)
		{
			// Zero is stored by removing Count, so a leaf outline has no Count entry. GetCount
			// still reads it as 0.
			if (count == 0)
				this.outlineDictionary.Remove(PdfName.Count);
			else
				this.outlineDictionary[PdfName.Count] =
				PdfInteger.Create(count);
		}

		/// <summary>
		/// Gets additional actions associated with the hierarchy item.
		/// </summary>
		public
		PdfActionCollection Actions
		{ get { return this.actionCollection; } }

		/// <summary>
		/// Gets or sets whether the outline with subordinate hierarchy items should have its children displayed under the hierarchy item.<br/>
		/// true means children are hidden.
		/// </summary>
		public
		bool Closed
		{
			get
			{
				var
				count =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.Count, true,
					PdfBasicObjectType.Number) as
				PdfInteger;

				// A negative Count means closed. A missing or zero Count reads as open.
				return count != null && count.Value < 0;
			}
			set
			{
				var
				count =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.Count, true,
					PdfBasicObjectType.Number) as
				PdfInteger;

				// Without a nonzero Count there are no children to hide, so the call has no
				// effect. It also has no effect when the item is already in the requested state.
				if (count == null || count.Value == 0 ||
					(value && count.Value < 0)|| (!value && count.Value > 0))
					return;

				// Only the sign changes and the magnitude is kept. For example, Count 5 becomes -5
				// when closed and 5 again when reopened.
				this.outlineDictionary[PdfName.Count] =
				PdfInteger.Create(
				value ? -Math.Abs(count.Value) : Math.Abs(count.Value));

				// The parent's Count includes this item's open descendants, so it is recomputed
				// after the sign flips.
				this.ParentCollection?.GetParentOutline()?.
				UpdateCounts();
			}
		}

		/// <summary>
		/// Gets or sets the destination to display when the outline is activated.
		/// </summary>
		public
		PdfDestination Destination
		{ get
			{
				var
				array = DictionaryChain.GetEntryResolved(
					this.outlineDictionary, PdfName.Dest, true) as
				PdfArray;

				// Destination and DestinationName share the Dest key. When Dest holds a name or
				// string, this returns null.
				if (array == null)
					return
					null;

				return
				PdfDestination.FromArray(array);
			}
			set
			{
				if (value == null)
				{
					this.outlineDictionary.Remove(PdfName.Dest);
					return;
				}

				// Writing an explicit destination replaces any named destination stored under
				// Dest.
				this.outlineDictionary[PdfName.Dest] =
				value.
				GetCollection().
				MakeIndirect(false);
			} }

		/// <summary>
		/// Gets or sets the name used in the PDF.Names name tree or the PDF.Dests dictionary to look up the destination to display when the outline is activated.
		/// </summary>
		public
		string DestinationName
		{ get
			{
				var
				value =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.Dest, true);

				var
				outString =
				value as
				PdfString;

				if (outString != null)
					return
					outString.ToString();

				var
				name =
				value as
				PdfName;

				if (name != null)
					return
					name.ToText();

				return
				null;
			}
			set
			{
				// An empty name is treated like null. It removes Dest, which also clears an
				// explicit Destination.
				if (string.IsNullOrEmpty(value))
				{
					this.outlineDictionary.Remove(PdfName.Dest);
					return;
				}

				this.outlineDictionary[PdfName.Dest] =
				PdfString.Create(value);
			} }

		/// <summary>
		/// Gets the next outline in the current level.<br/>
		/// <strong>null</strong> if there is no next siblings.
		/// </summary>
		public
		PdfOutline Next
		{ get
			{
				var
				next =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.Next, true, PdfBasicObjectType.Dictionary) as
				PdfDictionary;

				if (next == null)
					return
					null;

				return
				FromDictionary(next);
			} }

		/// <summary>
		/// Gets the child outlines of the outline.
		/// </summary>
		public
		PdfOutlineCollection Outlines
		{ get
			{
				// The wrapper is rebuilt when it is missing or when SetOutlineCollection left one
				// whose parent is a different outline.
				if (this.outlineCollection == null ||
					this.outlineCollection.GetParentOutline() != this)
					this.outlineCollection = new
					PdfOutlineCollection(
					() => this,
					() => this,
					this.ClearChildren);

				return
				this.outlineCollection;
			} }

		internal void
		SetOutlineCollection(
		PdfOutlineCollection list)
		{
			this.outlineCollection = list;
		}

		/// <summary>
		/// The parent of the outline.<br/>
		/// null if the outline is at the top level.
		/// </summary>
		public
		PdfOutline Parent
		{ get
			{
				var
				parent =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.Parent, true, PdfBasicObjectType.Dictionary) as
				PdfDictionary;

				if (parent == null)
					return
					null;

				var
				outline =
				FromDictionary(parent);

				// Top-level items have the outline root as Parent. The root is hidden, so these
				// items report null.
				if (!outline.IsDocumentOutlineRoot())
					return
					outline;

				return
				null;
			} }

		/// <summary>
		/// Gets the collection that contains the outline.<br/>
		/// null if the outline has no parent.
		/// </summary>
		public
		PdfOutlineCollection
		ParentCollection
		{ get
			{
				var
				parent =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.Parent, true, PdfBasicObjectType.Dictionary) as
				PdfDictionary;

				if (parent == null)
					return
					null;

				// Unlike Parent, top-level items return the root's children here. The result is
				// null only when Parent is absent.
				return
				FromDictionary(parent).Outlines;
			} }

		/// <summary>
		/// Gets the previous outline in the current level.<br/>
		/// null if there is no previous siblings.
		/// </summary>
		public
		PdfOutline Previous
			{ get
			{
				var
				current =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.Prev, true, PdfBasicObjectType.Dictionary) as
				PdfDictionary;

				if (current == null)
					return
					null;

				return
				FromDictionary(current);
			} }

		/// <summary>
		/// Gets or sets the title of the hierarchy item.<br/>
		/// Must be not null.
		/// </summary>
		public
		string Title
		{ get
			{
				var
				title =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.Title, true, PdfBasicObjectType.String) as
				PdfString;

				// The value can still be null when Title is missing or is not a string, even
				// though the setter rejects null.
				if (title == null)
					return
					null;

				return
				title.ToString();
			}
			set
			{
				if (value == null)
					throw
					new ArgumentNullException("Title can't be null");

				this.outlineDictionary[PdfName.Title] =
				PdfString.Create(value);
			} }

		/// <summary>
		/// Gets or sets the colour of hierarchy item's title. Not set by default (the text is displayed by the standard way for the viewer application).
		/// </summary>
		public
		Nullable<PdfColor> Color
		{ get
			{
				var
				color =
				DictionaryChain.GetEntryResolved(
					this.outlineDictionary,
					PdfName.C, true, PdfBasicObjectType.Array) as
				PdfArray;

				if (color == null)
					return
					null;

				// Components are read as DeviceRGB, and missing entries default to 0. For example,
				// C = [1] reads as (1, 0, 0).
				return
				new
				PdfColor(
					Pdf.Content.Colors.PdfColorSpace.DeviceRGB,
					ObjectEnumerations.GetItemOrDefault<PdfNumber>(color, 0, PdfNumber.Zero).Value,
					ObjectEnumerations.GetItemOrDefault<PdfNumber>(color, 1, PdfNumber.Zero).Value,
					ObjectEnumerations.GetItemOrDefault<PdfNumber>(color, 2, PdfNumber.Zero).Value);
			}
			set
			{
				if (!value.HasValue)
				{
					this.outlineDictionary.Remove(PdfName.C);
					return;
				}

				// A color in another space is converted to RGB when possible. Otherwise an
				// exception is thrown.
				if (!value.Value.TryGetRgb(out var r, out var g, out var b))
					throw
					new ArgumentException("C must be in RGB colorspace or convertible to it.");

				this.outlineDictionary[PdfName.C] =
				PdfArray.Create(PdfNumber.Create(r), PdfNumber.Create(g), PdfNumber.Create(b));
			} }

		/// <summary>
		/// Creates a new destination to display the page.
		/// </summary>
		/// <param name="viewType">Defines the area of the page to be displayed and the zoom factor.</param>
		/// <param name="parameters">Corresponding parameters. They must correspond to <paramref name="viewType"/>.</param>
		public
		PdfDestination
		SetDestination(
			PdfPage page,
			PdfDestinationViewType viewType,
			params Nullable<double>[] parameters)
		{
			var
			destination =
			PdfDestination.CreateDefault();

			destination.Page = page;
			destination.SetView(viewType, parameters);

			this.Destination = destination;

			return destination;
		}

		///<inheritdoc/>
		public override
		string ToString()
		{ return this.Title; }

		internal void
		UpdateCounts()
        {
			// Each child counts itself plus its open descendants, and a closed child (negative
			// Count) adds only 1. For example, children with Count 2, -3 and none give 3 + 2 = 5.
			var value = this.Outlines.Sum(item=> 1 + (item.GetCount() > 0 ? item.GetCount() : 0));

			// The root always stores a non-negative total and has no parent to notify.
			if (this.IsDocumentOutlineRoot())
            {
				this.SetCount(value);
				return;
            }

			if (this.Closed)
			{
				// A closed item keeps its total as a negative number. Recursion goes up only when
				// the stored value changed, so it stops at the first level that is already
				// correct.
				if (-(value) != this.GetCount())
				{
					this.SetCount(-(value));
					this.ParentCollection?.GetParentOutline()?.
						UpdateCounts();
				}
			}
			else if (value != this.GetCount())
			{
				this.SetCount(value);
				this.ParentCollection?.GetParentOutline()?.
					UpdateCounts();
			}
		}

		internal static
		PdfOutline
		FromDictionary(
		PdfDictionary dictionary)
		{
			return
			PdfObjectExtensions.GetOrCreate(dictionary, ()=> new PdfOutline(dictionary));
		}

		internal static
		PdfOutline
		Create()
		{
			var
			dictionary =
			SautinSoft.Pdf.Objects.PdfDictionary.Create();

			_ = dictionary.GetDocument();

			return
			FromDictionary(dictionary);
		}

		private void
		ClearChildren()
		{
			// First, Last and Count are removed together, so Count never describes children that
			// are no longer linked.
			this.outlineDictionary.Remove(PdfName.First);
			this.outlineDictionary.Remove(PdfName.Last);
			this.outlineDictionary.Remove(PdfName.Count);
		}

		private
		PdfDictionary
		GetAdditionalActions()
        {
			return
			DictionaryChain.GetEntryResolved(
				this.outlineDictionary,
				PdfName.A, true,
				PdfBasicObjectType.Dictionary) as
			PdfDictionary;
        }

		private void
		SetAdditionalActions(
			PdfDictionary dic)
        {
			this.outlineDictionary[PdfName.A] =
				dic.MakeIndirect(true);
        }

		private void
		RemoveAdditionalActions()
        {
		    this.outlineDictionary.Remove(PdfName.A);
        }
	}
}
