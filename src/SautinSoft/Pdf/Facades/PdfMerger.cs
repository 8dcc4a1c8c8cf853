/*
 * Builds one PDF out of pages taken from several sources. Each Append loads a source, clones the
 * chosen pages into a single internal document, and re-targets GoTo link destinations at the
 * cloned pages. When a source was taken whole with no repeats, Append also copies its outlines and
 * named destinations. The output version is the highest version among the sources. Save switches a
 * process-wide license state and uses a static counter and lock so that overlapping saves restore
 * it only when the last one ends. Dispose, or the finalizer, releases the internal document.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Facades
{
	public sealed class PdfMerger : IDisposable
	{
		/// <summary>
		/// These are static, so every PdfMerger instance shares this lock and counter.
		/// </summary>
		private static readonly object _sync = new object();
		private static int _accessCounter = 0;

		private readonly PdfDocument _doc;
		/// <summary>
		/// Starts from the new document's version, or PDF 1.6 when it has none, and is only ever
		/// raised by Append.
		/// </summary>
		private PdfVersion _version;

		public PdfMerger()
		{
			_doc = new PdfDocument();
			_version = _doc.Version ?? PdfVersion.PDF_1_6;
		}

		/// <summary>
		/// Builds a fresh destination. Its page is the mapped clone when the source page was
		/// copied, and otherwise is left at the default. The entry at index 1 of the new array is
		/// dropped, then clones of every source entry after index 0 are appended, so the fit type
		/// and its parameters follow the source.
		/// </summary>
		private static PdfDestination CloneDestination(PdfDestination source, Dictionary<PdfPage, PdfPage> pageMap)
		{
			var result = PdfDestination.CreateDefault();
			if (source.Page != null && pageMap.TryGetValue(source.Page, out var page))
			{
				result.Page = page;
			}
			if (source.PageNumber.HasValue)
			{
				result.PageNumber = source.PageNumber.Value;
			}
			PdfObjectExtensions.GetArray(result).RemoveAt(1);
			if (PdfObjectExtensions.GetArray(source).Count > 1)
			{
				for (var i = 1; i < PdfObjectExtensions.GetArray(source).Count; i++)
				{
					PdfObjectExtensions.GetArray(result).Add(PdfObjectExtensions.GetArray(source)[i].Clone());
				}
			}
			return result;
		}

		/// <summary>
		/// Copies the tree depth-first, keeping order, colour and open/closed state. When an
		/// outline has actions, only its GoTo actions are carried over and its plain Destination is
		/// ignored. Page destinations are remapped, and name-only targets are kept as names.
		/// </summary>
		private static void CloneOutlines(PdfOutlineCollection source, PdfOutlineCollection target, Dictionary<PdfPage, PdfPage> pageMap)
		{
			foreach (var outline in source)
			{
				var clone = target.AddLast(outline.Title);
				clone.Color = outline.Color;
				clone.Closed = outline.Closed;
				if (outline.Actions.Any())
				{
					foreach (var action in outline.Actions.OfType<PdfGoToPageViewAction>())
					{
						if (action.Destination != null && action.Destination.Page != null)
						{
							clone.Actions.AddGoToPageView(CloneDestination(action.Destination, pageMap));
						}
						else if (!string.IsNullOrEmpty(action.DestinationName))
						{
							clone.Actions.AddGoToPageView(action.DestinationName);
						}
					}
				}
				else if (outline.Destination != null && outline.Destination.Page != null)
				{
					clone.Destination = CloneDestination(outline.Destination, pageMap);
				}
				else if (!string.IsNullOrEmpty(outline.DestinationName))
				{
					clone.DestinationName = outline.DestinationName;
				}
				CloneOutlines(outline.Outlines, clone.Outlines, pageMap);
			}
		}

		public PdfMerger Append(Stream stream, PdfLoadOptions options, params PdfPageRange[] pageRanges)
		{
			// An empty range list returns without reading the stream.
			if (pageRanges.Length == 0)
			{
				return this;
			}

			using var srcDoc = PdfDocument.Load(stream, options);
			_version = (PdfVersion)Math.Max((int)_version, (int)(srcDoc.Version ?? PdfVersion.PDF_1_6));
			var sourcePages = new HashSet<int>();
			var srcDict = new Dictionary<PdfPage, PdfPage>();
			var pageCount = srcDoc.Pages.Count;
			foreach (var range in pageRanges)
			{
				// Long arithmetic avoids overflow when Count is int.MaxValue. With 10 pages, Start
				// 3 and Count int.MaxValue give end 9. A Start past the last page gives end <
				// Start, so that range is skipped.
				var end = (int)Math.Min((long)range.Start + range.Count - 1, pageCount - 1);
				if (range.Start <= end)
				{
					for (var i = range.Start; i <= end; i++)
					{
						var page = srcDoc.Pages[i];
						// A page listed in two ranges is cloned twice, and the map keeps only the
						// later clone.
						srcDict[page] = _doc.Pages.AddClone(page);
						// The first repeated index sets the set to null, and the null-conditional
						// call keeps it null afterwards. This disables outline and name copying
						// for this source.
						if (sourcePages?.Add(i) == false)
						{
							sourcePages = null;
						}
					}
				}
			}
			foreach (var pair in srcDict)
			{
				// Source and clone links are paired by position, which relies on the clone keeping
				// the same annotation order and count.
				var srcLinks = pair.Key.Annotations.OfType<PdfLinkAnnotation>().ToArray();
				var dstLinks = pair.Value.Annotations.OfType<PdfLinkAnnotation>().ToArray();
				for (var j = 0; j < srcLinks.Length; j++)
				{
					var srcActions = srcLinks[j].Actions.OfType<PdfGoToPageViewAction>().ToArray();
					var dstActions = dstLinks[j].Actions.OfType<PdfGoToPageViewAction>().ToArray();
					for (var k = 0; k < srcActions.Length; k++)
					{
						var src = srcActions[k];
						var dst = dstActions[k];
						if (src.Destination != null)
						{
							dst.Destination = CloneDestination(src.Destination, srcDict);
						}
					}
				}
			}

			// Outlines and named destinations are copied only when each source page was appended
			// exactly once. For example, ranges (0,2) and (2,8) on a 10-page file qualify, but
			// (0,5) alone does not.
			if (sourcePages != null && sourcePages.Count == pageCount)
			{
				CloneOutlines(srcDoc.Outlines, _doc.Outlines, srcDict);
				((NameTreeStore<PdfDestination>)_doc.Names.Destinations).RebuildNames(srcDoc.Names.Destinations.Where(pair => pair.Value.Page != null)
					.Select(pair => new KeyValuePair<PdfString, PdfDestination>(pair.Key, CloneDestination(pair.Value, srcDict))), true);
				if (srcDoc.PageMode == PdfPageMode.UseOutlines)
				{
					_doc.PageMode = PdfPageMode.UseOutlines;
				}
			}
			return this;
		}

		/// <summary>
		/// A negative argument throws, and a zero count returns this without opening the stream.
		/// </summary>
		public PdfMerger Append(Stream stream, PdfLoadOptions options, int startPage, int pageCount) =>
			(startPage < 0) ? throw new ArgumentOutOfRangeException(nameof(startPage)) :
			(pageCount < 0) ? throw new ArgumentOutOfRangeException(nameof(pageCount)) : pageCount == 0 ? this : Append(stream, options, new PdfPageRange(startPage, pageCount));

		public PdfMerger Append(Stream stream) => Append(stream, PdfLoadOptions.Default, 0, int.MaxValue);

		public PdfMerger Append(string path, PdfLoadOptions options, params PdfPageRange[] pageRanges)
		{
			// The file is opened read-only with shared read access and closed once Append returns.
			using var stream = new FileStream(Path.GetFullPath(path), FileMode.Open, FileAccess.Read, FileShare.Read);
			return Append(stream, options, pageRanges);
		}

		public PdfMerger Append(string path, PdfLoadOptions options, int startPage, int pageCount)
		{
			using var stream = new FileStream(Path.GetFullPath(path), FileMode.Open, FileAccess.Read, FileShare.Read);
			return Append(stream, options, startPage, pageCount);
		}

		public PdfMerger Append(string path) => Append(path, PdfLoadOptions.Default, 0, int.MaxValue);

		public void Save(Stream stream)
		{
			// The current state is captured before the counter is raised. Only the saver that
			// brings the counter back to 0 restores it, so concurrent saves keep the save scope in
			// force until all of them finish.
			var id = PdfDocument.GetLicenseState();
			try
			{
				Interlocked.Increment(ref _accessCounter);
				lock (_sync)
				{
					PdfDocument.SetLicenseState(default(DocumentDefaults.SaveScope));
				}
				// Do not dispose user output stream.
				_doc.Save(stream, new PdfSaveOptions() { Version = _version });
			}
			finally
			{
				Interlocked.Decrement(ref _accessCounter);
				if (_accessCounter == 0)
				{
					lock (_sync)
					{
						PdfDocument.SetLicenseState(id);
					}
				}
			}
		}

		public void Save(string path)
		{
			var id = PdfDocument.GetLicenseState();
			try
			{
				Interlocked.Increment(ref _accessCounter);
				lock (_sync)
				{
					PdfDocument.SetLicenseState(default(DocumentDefaults.SaveScope));
				}
				// Unlike the stream overload, this one lets the save close the file it writes.
				_doc.Save(path, new PdfSaveOptions() { CloseOutput = true, Version = _version });
			}
			finally
			{
				Interlocked.Decrement(ref _accessCounter);
				if (_accessCounter == 0)
				{
					lock (_sync)
					{
						PdfDocument.SetLicenseState(id);
					}
				}
			}
		}

		/// <summary>
		/// The finalizer is suppressed because the document is already released here.
		/// </summary>
		public void Dispose()
		{
			_doc?.Dispose();
			GC.SuppressFinalize(this);
		}

		~PdfMerger()
		{
			_doc?.Dispose();
		}
	}
}
