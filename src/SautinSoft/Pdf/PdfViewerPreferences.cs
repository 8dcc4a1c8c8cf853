namespace SautinSoft.Pdf
{
	using SautinSoft.Pdf.Objects;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The document's viewer preferences.
	/// </summary>
	/// <seealso cref="SautinSoft.Pdf.PdfObject" />
	public sealed class PdfViewerPreferences : PdfObject
	{
		/// <summary>
		/// Only the owning document is held. Every property reads and writes the catalog entry
		/// directly, so nothing is cached here and each get reflects the catalog's current state.
		/// </summary>
		readonly PdfDocument document;
		internal PdfViewerPreferences(PdfDocument document)
		{
			this.document = document;
		}

		/// <summary>
		/// Returns null when the catalog has no /ViewerPreferences entry. The getters treat that as
		/// "all defaults", and the resetting setters treat it as nothing to remove.
		/// </summary>
		internal PdfBasicCollection GetViewerDictionary() => this.GetCollection();

		internal override PdfBasicCollection GetCollection()
		{
			return (PdfDictionary)DictionaryChain.GetEntryResolved(this.document.GetCatalog(), PdfName.ViewerPreferences, true, PdfBasicObjectType.Dictionary);
		}

		/// <summary>
		/// Always builds a new empty dictionary and overwrites the catalog's /ViewerPreferences
		/// entry with an indirect reference to it. Callers invoke it only when
		/// GetViewerDictionary() returns null; calling it otherwise would replace the existing
		/// preferences and drop their other entries.
		/// </summary>
		internal override PdfBasicCollection GetBasicCollection()
		{
			PdfDictionary dictionary = PdfDictionary.Create();
			this.document.GetCatalog()[PdfName.ViewerPreferences] = dictionary.MakeIndirect(true);
			return dictionary;
		}

		/// <summary>
		/// Position the document’s window in the middle of the screen. Default value: false.
		/// </summary>
		public bool CenterWindow
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				// A missing key reads as false, matching the documented default.
				return dictionary != null && DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.CenterWindow, PdfBoolean.False).Value;
			}
			set
			{
				// Only the non-default value is stored. Setting false removes the key instead of
				// writing /false, so the dictionary holds just the entries that differ from the
				// defaults, and clearing a flag never creates an empty dictionary.
				if (value)
				{
					// Creates the dictionary only when it is absent, before GetDictionary() is
					// indexed on the next line.
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					this.GetDictionary()[PdfName.CenterWindow] = PdfBoolean.FromValue(value);
				}
				else
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.CenterWindow);
				}
			}
		}

		/// <summary>
		/// The predominant reading order for text: true - right to left (Arabic, Hebrew, and so forth) false - left to right (including languages such as Chinese, Cyrillic, and so forth). Default value: false.
		/// </summary>
		public bool DirectionRightToLeft
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				// Only a stored /R2L reads as true. /L2R, any other name, or no entry reads as
				// false.
				return dictionary != null && PdfName.R2L.Equals(DictionaryChain.GetEntryOrDefault<PdfName>(dictionary, PdfName.Direction, PdfName.Empty));
			}
			set
			{
				if (value)
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					this.GetDictionary()[PdfName.Direction] = PdfName.R2L;
				}
				else
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.Direction);
				}
			}
		}

		/// <summary>
		/// Display the document’s title in the window’s title bar. Otherwise, display the file name. Default value: false.
		/// </summary>
		public bool DisplayDocTitle
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				return dictionary != null && DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.DisplayDocTitle, PdfBoolean.False).Value;
			}
			set
			{
				if (value)
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					this.GetDictionary()[PdfName.DisplayDocTitle] = PdfBoolean.FromValue(value);
				}
				else
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.DisplayDocTitle);
				}
			}
		}

		/// <summary>
		/// Resize the document’s window to fit inside the first page. Default value: false.
		/// </summary>
		public bool FitWindow
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				return dictionary != null && DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.FitWindow, PdfBoolean.False).Value;
			}
			set
			{
				if (value)
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					this.GetDictionary()[PdfName.FitWindow] = PdfBoolean.FromValue(value);
				}
				else
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.FitWindow);
				}
			}
		}

		/// <summary>
		/// Hide the menu bar. Default value: false.
		/// </summary>
		public bool HideMenubar
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				return dictionary != null && DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.HideMenubar, PdfBoolean.False).Value;
			}
			set
			{
				if (value)
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					this.GetDictionary()[PdfName.HideMenubar] = PdfBoolean.FromValue(value);
				}
				else
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.HideMenubar);
				}
			}
		}

		/// <summary>
		/// Hide the tool bar. Default value: false.
		/// </summary>
		public bool HideToolbar
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				return dictionary != null && DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.HideToolbar, PdfBoolean.False).Value;
			}
			set
			{
				if (value)
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					this.GetDictionary()[PdfName.HideToolbar] = PdfBoolean.FromValue(value);
				}
				else
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.HideToolbar);
				}
			}
		}

		/// <summary>
		/// Hide user interface elements in the document’s window (such as scroll bars and navigation controls), leaving only the document’s contents displayed. Default value: false.
		/// </summary>
		public bool HideWindowUI
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				return dictionary != null && DictionaryChain.GetEntryOrDefault<PdfBoolean>(dictionary, PdfName.HideWindowUI, PdfBoolean.False).Value;
			}
			set
			{
				if (value)
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					this.GetDictionary()[PdfName.HideWindowUI] = PdfBoolean.FromValue(value);
				}
				else
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.HideWindowUI);
				}
			}
		}

		/// <summary>
		/// Gets or sets the page mode, specifies how to display the document on exiting full-screen mode.
		/// This entry is meaningful only if the value of the PageMode entry in the catalog dictionary is <see cref="PdfPageMode.FullScreen" />, it shall be ignored otherwise.
		/// Default value: <see cref="PdfPageMode.UseNone" />.
		/// </summary>
		public PdfPageMode NonFullScreenPageMode
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				if (dictionary != null)
				{
					// An entry that does not resolve to a name, or a name not matched below, reads
					// as UseNone.
					var pdfName = DictionaryChain.GetEntryResolved(dictionary, PdfName.NonFullScreenPageMode, true, PdfBasicObjectType.Name) as PdfName;
					if (pdfName != null)
					{
						if (PdfName.UseOutlines.Equals(pdfName))
							return PdfPageMode.UseOutlines;
						if (PdfName.UseThumbs.Equals(pdfName))
							return PdfPageMode.UseThumbs;
						if (PdfName.UseOC.Equals(pdfName))
							return PdfPageMode.UseOC;
						if (PdfName.FullScreen.Equals(pdfName))
							return PdfPageMode.FullScreen;
					}
				}
				return PdfPageMode.UseNone;
			}
			set
			{
				switch (value)
				{
					// UseNone, the default, removes the key, and so does any other enum value not
					// listed below. The cases below create the dictionary only when they have a
					// name to write.
					default:
						{
							var dictionary = this.GetViewerDictionary() as PdfDictionary;
							if (dictionary != null)
								dictionary.Remove(PdfName.NonFullScreenPageMode);
							break;
						}
					case PdfPageMode.UseOutlines:
						if (this.GetViewerDictionary() == null)
							this.GetBasicCollection();
						this.GetDictionary()[PdfName.NonFullScreenPageMode] = PdfName.UseOutlines;
						break;
					case PdfPageMode.UseThumbs:
						if (this.GetViewerDictionary() == null)
							this.GetBasicCollection();
						this.GetDictionary()[PdfName.NonFullScreenPageMode] = PdfName.UseThumbs;
						break;
					case PdfPageMode.UseOC:
						if (this.GetViewerDictionary() == null)
							this.GetBasicCollection();
						this.GetDictionary()[PdfName.NonFullScreenPageMode] = PdfName.UseOC;
						break;
					case PdfPageMode.FullScreen:
						if (this.GetViewerDictionary() == null)
							this.GetBasicCollection();
						this.GetDictionary()[PdfName.NonFullScreenPageMode] = PdfName.FullScreen;
						break;
				}
			}
		}

		/// <summary>
		/// The page boundary representing the area of a page to be used when printing. Default value: <see cref="PdfPageBoundaryType.CropBox" />.
		/// </summary>
		public PdfPageBoundaryType PrintArea
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				if (dictionary != null)
				{
					var pdfName = DictionaryChain.GetEntryResolved(dictionary, PdfName.PrintArea, true, PdfBasicObjectType.Name) as PdfName;
					if (pdfName != null)
					{
						if (PdfName.ArtBox.Equals(pdfName))
							return PdfPageBoundaryType.ArtBox;
						if (PdfName.BleedBox.Equals(pdfName))
							return PdfPageBoundaryType.BleedBox;
						if (PdfName.MediaBox.Equals(pdfName))
							return PdfPageBoundaryType.MediaBox;
						if (PdfName.TrimBox.Equals(pdfName))
							return PdfPageBoundaryType.TrimBox;
					}
				}
				// An absent entry, an explicit /CropBox and any unrecognised name all land here.
				return PdfPageBoundaryType.CropBox;
			}
			set
			{
				// CropBox is the default, so it is represented by removing the key rather than
				// storing /CropBox. PrintClip, ViewArea and ViewClip follow the same rule.
				if (value == PdfPageBoundaryType.CropBox)
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.PrintArea);
				}
				else
				{
					// The dictionary is ensured once before the switch, so each case below only
					// has to index it.
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					switch (value)
					{
						case PdfPageBoundaryType.ArtBox:
							this.GetDictionary()[PdfName.PrintArea] = PdfName.ArtBox;
							break;
						case PdfPageBoundaryType.BleedBox:
							this.GetDictionary()[PdfName.PrintArea] = PdfName.BleedBox;
							break;
						case PdfPageBoundaryType.MediaBox:
							this.GetDictionary()[PdfName.PrintArea] = PdfName.MediaBox;
							break;
						case PdfPageBoundaryType.TrimBox:
							this.GetDictionary()[PdfName.PrintArea] = PdfName.TrimBox;
							break;
					}
				}
			}
		}

		/// <summary>
		/// The page boundary to which the contents of a page shall be clipped when printing.
		/// Default value: <see cref="PdfPageBoundaryType.CropBox" />.
		/// </summary>
		public PdfPageBoundaryType PrintClip
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				if (dictionary != null)
				{
					var pdfName = DictionaryChain.GetEntryResolved(dictionary, PdfName.PrintClip, true, PdfBasicObjectType.Name) as PdfName;
					if (pdfName != null)
					{
						if (PdfName.ArtBox.Equals(pdfName))
							return PdfPageBoundaryType.ArtBox;
						if (PdfName.BleedBox.Equals(pdfName))
							return PdfPageBoundaryType.BleedBox;
						if (PdfName.MediaBox.Equals(pdfName))
							return PdfPageBoundaryType.MediaBox;
						if (PdfName.TrimBox.Equals(pdfName))
							return PdfPageBoundaryType.TrimBox;
					}
				}
				return PdfPageBoundaryType.CropBox;
			}
			set
			{
				if (value == PdfPageBoundaryType.CropBox)
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.PrintClip);
				}
				else
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					switch (value)
					{
						case PdfPageBoundaryType.ArtBox:
							this.GetDictionary()[PdfName.PrintClip] = PdfName.ArtBox;
							break;
						case PdfPageBoundaryType.BleedBox:
							this.GetDictionary()[PdfName.PrintClip] = PdfName.BleedBox;
							break;
						case PdfPageBoundaryType.MediaBox:
							this.GetDictionary()[PdfName.PrintClip] = PdfName.MediaBox;
							break;
						case PdfPageBoundaryType.TrimBox:
							this.GetDictionary()[PdfName.PrintClip] = PdfName.TrimBox;
							break;
					}
				}
			}
		}

		/// <summary>
		/// The page scaling option to be selected when a print dialog is displayed for this document: true - print dialog subclass default, false - none. Default value: true.
		/// </summary>
		public bool PrintScalingAppDefault
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				// The sense is inverted relative to the stored value. Only /None makes this false;
				// no dictionary, no entry, or any other name such as /AppDefault reads as true.
				return dictionary == null || !PdfName.None.Equals(DictionaryChain.GetEntryOrDefault<PdfName>(dictionary, PdfName.PrintScaling, PdfName.Empty));
			}
			set
			{
				// True is the default and is represented by removing the key. False is the only
				// value that writes anything.
				if (value)
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.PrintScaling);
				}
				else
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					this.GetDictionary()[PdfName.PrintScaling] = PdfName.None;
				}
			}
		}

		/// <summary>
		/// The page boundary representing the area of a page to be displayed when viewing the document on the screen. Default value: <see cref="PdfPageBoundaryType.CropBox" />.
		/// </summary>
		public PdfPageBoundaryType ViewArea
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				if (dictionary != null)
				{
					var pdfName = DictionaryChain.GetEntryResolved(dictionary, PdfName.ViewArea, true, PdfBasicObjectType.Name) as PdfName;
					if (pdfName != null)
					{
						if (PdfName.ArtBox.Equals(pdfName))
							return PdfPageBoundaryType.ArtBox;
						if (PdfName.BleedBox.Equals(pdfName))
							return PdfPageBoundaryType.BleedBox;
						if (PdfName.MediaBox.Equals(pdfName))
							return PdfPageBoundaryType.MediaBox;
						if (PdfName.TrimBox.Equals(pdfName))
							return PdfPageBoundaryType.TrimBox;
					}
				}
				return PdfPageBoundaryType.CropBox;
			}
			set
			{
				if (value == PdfPageBoundaryType.CropBox)
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.ViewArea);
				}
				else
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					switch (value)
					{
						case PdfPageBoundaryType.ArtBox:
							this.GetDictionary()[PdfName.ViewArea] = PdfName.ArtBox;
							break;
						case PdfPageBoundaryType.BleedBox:
							this.GetDictionary()[PdfName.ViewArea] = PdfName.BleedBox;
							break;
						case PdfPageBoundaryType.MediaBox:
							this.GetDictionary()[PdfName.ViewArea] = PdfName.MediaBox;
							break;
						case PdfPageBoundaryType.TrimBox:
							this.GetDictionary()[PdfName.ViewArea] = PdfName.TrimBox;
							break;
					}
				}
			}
		}

		/// <summary>
		/// The page boundary to which the contents of a page shall be clipped when viewing the document on the screen.
		/// Default value: <see cref="PdfPageBoundaryType.CropBox" />.
		/// </summary>
		public PdfPageBoundaryType ViewClip
		{
			get
			{
				var dictionary = this.GetViewerDictionary() as PdfDictionary;
				if (dictionary != null)
				{
					var pdfName = DictionaryChain.GetEntryResolved(dictionary, PdfName.ViewClip, true, PdfBasicObjectType.Name) as PdfName;
					if (pdfName != null)
					{
						if (PdfName.ArtBox.Equals(pdfName))
							return PdfPageBoundaryType.ArtBox;
						if (PdfName.BleedBox.Equals(pdfName))
							return PdfPageBoundaryType.BleedBox;
						if (PdfName.MediaBox.Equals(pdfName))
							return PdfPageBoundaryType.MediaBox;
						if (PdfName.TrimBox.Equals(pdfName))
							return PdfPageBoundaryType.TrimBox;
					}
				}
				return PdfPageBoundaryType.CropBox;
			}
			set
			{
				if (value == PdfPageBoundaryType.CropBox)
				{
					var dictionary = this.GetViewerDictionary() as PdfDictionary;
					if (dictionary != null)
						dictionary.Remove(PdfName.ViewClip);
				}
				else
				{
					if (this.GetViewerDictionary() == null)
						this.GetBasicCollection();
					switch (value)
					{
						case PdfPageBoundaryType.ArtBox:
							this.GetDictionary()[PdfName.ViewClip] = PdfName.ArtBox;
							break;
						case PdfPageBoundaryType.BleedBox:
							this.GetDictionary()[PdfName.ViewClip] = PdfName.BleedBox;
							break;
						case PdfPageBoundaryType.MediaBox:
							this.GetDictionary()[PdfName.ViewClip] = PdfName.MediaBox;
							break;
						case PdfPageBoundaryType.TrimBox:
							this.GetDictionary()[PdfName.ViewClip] = PdfName.TrimBox;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Removes this instance.
		/// </summary>
		public void Clear()
		{
			// Drops the whole entry from the catalog, so every getter returns its default
			// afterwards and the next non-default setter creates a fresh dictionary.
			this.document.GetCatalog().Remove(PdfName.ViewerPreferences);
		}
	}
}
