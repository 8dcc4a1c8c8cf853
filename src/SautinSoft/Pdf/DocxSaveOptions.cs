/*
 * Holds the settings for turning a PDF into a DOCX document. It covers the layout mode, which
 * pages to convert, many feature switches and a page-progress event. CreateSaveAction returns a
 * delegate that runs PdfToDocxConverter with these options and writes the result to the given
 * stream using default file save options.
 */
using System;
using System.Linq;
using System.IO;

namespace SautinSoft.Pdf
{
    public sealed class DocxSaveOptions : SaveOptions
    {
		private int _pageIndex;
		private int _pageCount;
		private int[] _selectedPages;
		private bool _showInvisibleText;
		private bool _shapeAnchoring;
		private bool _shapeGrouping;
		private bool _keepCharScaleAndSpacing;
		private bool _detectTables;
		private bool _optimizeImages;
		private bool _rasterizeVectorGraphics;
		private bool _preserveImages;
		private bool _preserveGraphics;
		private bool _fontEmbedding;
		private bool _allowGraphicHyperlinks;

		public DocxSaveOptions()
		{
			// Every value goes through its property setter. Because PageIndex and PageCount are
			// both set here, SelectedPages ends as null, and index 0 with count int.MaxValue means
			// every page.
			LayoutMode = DocxLayoutMode.Flowing;
			KeepCharScaleAndSpacing = true;
			DetectTables = false;
			PageIndex = 0;
			PageCount = int.MaxValue;
			OptimizeImages = true;
			ShapeAnchoring = true;
			ShapeGrouping = true;
			RasterizeVectorGraphics = true;
			ShowInvisibleText = false;
			PreserveImages = true;
			PreserveGraphics = true;
			FontEmbedding = true;
			AllowGraphicHyperlinks = false;
		}

		public DocxLayoutMode LayoutMode { get; set; }
		/// <summary>
		/// Negative indexes are clamped to 0. Setting PageIndex, or PageCount below, clears
		/// SelectedPages, so if SelectedPages is assigned first and PageIndex afterwards, the
		/// explicit list is discarded.
		/// </summary>
		public int PageIndex { get => _pageIndex; set { _pageIndex = value < 0 ? 0 : value; SelectedPages = null; } }
		/// <summary>
		/// Values below 1 become 1, so 0 or -5 convert a single page.
		/// </summary>
		public int PageCount { get => _pageCount; set { _pageCount = value < 1 ? 1 : value; SelectedPages = null; } }
		/// <summary>
		/// Null is accepted. Any negative entry throws InvalidPageIndexException naming the first
		/// negative one: {2,-3,-1} gives the message "SelectedPages[-3]=0".
		/// </summary>
		public int[] SelectedPages { get => _selectedPages; set { if (value != null && value.Any(index => index < 0)) throw new InvalidPageIndexException(nameof(SelectedPages) + "[" + value.FirstOrDefault(index => index < 0) + "]=0"); _selectedPages = value; } }
		public bool ShowInvisibleText { get => _showInvisibleText; set => _showInvisibleText = value; }
		public bool ShapeAnchoring { get => _shapeAnchoring; set => _shapeAnchoring = value; }
		public bool ShapeGrouping { get => _shapeGrouping; set => _shapeGrouping = value; }
		public bool KeepCharScaleAndSpacing { get => _keepCharScaleAndSpacing; set => _keepCharScaleAndSpacing = value; }
		public bool DetectTables { get => _detectTables; set => _detectTables = value; }
		public bool OptimizeImages { get => _optimizeImages; set => _optimizeImages = value; }
		public bool RasterizeVectorGraphics { get => _rasterizeVectorGraphics; set => _rasterizeVectorGraphics = value; }
		public bool PreserveImages { get => _preserveImages; set => _preserveImages = value; }
		public bool PreserveGraphics { get => _preserveGraphics; set => _preserveGraphics = value; }
		public bool FontEmbedding { get => _fontEmbedding; set => _fontEmbedding = value; }
		public bool AllowGraphicHyperlinks { get => _allowGraphicHyperlinks; set => _allowGraphicHyperlinks = value; }

		public event PageProgressDelegate NotifyPageProgress;

		public delegate void PageProgressDelegate(int current, int total);

		/// <summary>
		/// Does nothing when no handler is subscribed.
		/// </summary>
		internal void RaisePageProgress(int current, int total)
		{
			NotifyPageProgress?.Invoke(current, total);
		}

		/// <summary>
		/// The cast means that passing SaveOptions of any other type into the returned delegate
		/// throws InvalidCastException.
		/// </summary>
		internal override Action<PdfDocument, Stream, SaveOptions> CreateSaveAction()
		{
			return (docPdf, stream, options)
				=> PdfToDocxConverter.ConvertDocument(docPdf, (DocxSaveOptions)options).Save(stream, FileSaveOptions.CreateDefault());
		}
	}
}
