/*
 * Splits a PDF into single-page documents, one per selected page, and defines PdfPageRange, the
 * validated start and count pair also used by PdfMerger. The stream overloads lazily yield
 * in-memory PDFs. The path overloads write one file per page while a license save scope is held,
 * guarded by a static counter and lock of their own.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace SautinSoft.Pdf.Facades
{
	/// <summary>
	/// Both values must be non-negative, and a count of 0 is allowed. default(PdfPageRange) is
	/// start 0, count 0.
	/// </summary>
	public readonly struct PdfPageRange
	{
		public PdfPageRange(int start, int count)
		{
			Start = (start < 0) ? throw new ArgumentOutOfRangeException(nameof(start)) : start;
			Count = (count < 0) ? throw new ArgumentOutOfRangeException(nameof(count)) : count;
		}
		public int Start { get; }
		public int Count { get; }
	}

	public static class PdfSplitter
	{
		private static readonly object _sync = new object();
		private static int _accessCounter = 0;

		/// <summary>
		/// As an iterator, nothing runs, not even the load, until enumeration starts. Each step
		/// clones one page into a new document and yields a MemoryStream rewound to position 0.
		/// </summary>
		public static IEnumerable<Stream> Split(Stream stream, PdfLoadOptions options, params PdfPageRange[] pageRanges)
		{
			var doc = PdfDocument.Load(stream, options);
			var pageCount = doc.Pages.Count;
			foreach (var range in pageRanges)
			{
				// Ranges that start at or past the page count are skipped. The end is clamped to
				// the last page, with long arithmetic guarding Count = int.MaxValue.
				if (range.Start < pageCount)
				{
					var len = (int)Math.Min((long)range.Start + range.Count - 1, pageCount - 1);
					for (var i = range.Start; i <= len; i++)
					{
						var outDoc = new PdfDocument();
						outDoc.Pages.AddClone(doc.Pages[i]);
						var outStream = new MemoryStream();
						outDoc.Save(outStream, new PdfSaveOptions() { CloseOutput = false, Version = doc.Version ?? PdfVersion.PDF_1_6 });
						outStream.Position = 0;
						yield return outStream;
					}
				}
			}
		}

		/// <summary>
		/// Because this overload is not an iterator, bad arguments throw at call time rather than
		/// on first enumeration.
		/// </summary>
		public static IEnumerable<Stream> Split(Stream stream, PdfLoadOptions options, int startPage, int pageCount) =>
			(startPage < 0) ? throw new ArgumentOutOfRangeException(nameof(startPage)) :
			(pageCount < 0) ? throw new ArgumentOutOfRangeException(nameof(pageCount)) : pageCount == 0 ? Enumerable.Empty<Stream>() :
			Split(stream, options, new[] { new PdfPageRange(startPage, pageCount) });

		public static IEnumerable<Stream> Split(Stream stream) => Split(stream, PdfLoadOptions.Default, 0, int.MaxValue);

		public static void Split(string path, PdfLoadOptions options, int startPage, int pageCount, Func<int, string> outputPath = null)
		{
			if (startPage < 0)
				throw new ArgumentOutOfRangeException(nameof(startPage));
			if (pageCount < 0)
				throw new ArgumentOutOfRangeException(nameof(pageCount));
			if (pageCount == 0)
				return;

			if (outputPath == null)
			{
				// The index is the zero-based source page. For "report.pdf", page 2 becomes
				// "report - Page 2.pdf" in the same directory.
				outputPath = index => Path.Combine(
					Path.GetDirectoryName(path),
					string.Format("{0} - Page {1}{2}", Path.GetFileNameWithoutExtension(path), index, Path.GetExtension(path)));
			}

			var id = PdfDocument.GetLicenseState();
			try
			{
				Interlocked.Increment(ref _accessCounter);
				lock (_sync)
				{
					PdfDocument.SetLicenseState(default(DocumentDefaults.SaveScope));
				}
				using var doc = PdfDocument.Load(path, options);
				// If startPage is beyond the last page, len is below startPage and no file is
				// written.
				var len = (int)Math.Min((long)startPage + pageCount - 1, doc.Pages.Count - 1);
				for (var i = startPage; i <= len; i++)
				{
					using var outDoc = new PdfDocument();
					outDoc.Pages.AddClone(doc.Pages[i]);
					string path2 = outputPath(i);
					outDoc.Save(path2, new PdfSaveOptions() { CloseOutput = true, Version = doc.Version ?? PdfVersion.PDF_1_6 });
				}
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

		public static void Split(string path, Func<int, string> outputPath = null) => Split(path, PdfLoadOptions.Default, 0, int.MaxValue, outputPath);
	}
}
