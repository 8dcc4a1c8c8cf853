/*
 * Holds the parsed element tree of a page, form or tiling pattern content stream and writes it
 * back when editing ends. The factory methods parse the decoded stream or streams into this group.
 * They also keep delegates that reopen the source streams, which CancelEdit uses to reparse, and a
 * writer delegate, which EndEdit uses to store the serialized output. Edits run BeginEdit, then
 * changes, then EndEdit or CancelEdit. For pages, the document's page set and dirty flag track
 * which pages are being edited, and a change alone opens an edit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Content;

public sealed class PdfContent : PdfContentGroup
{
	/// <summary>
	/// Each delegate reopens one source stream in decoded form, and CancelEdit joins them in order.
	/// Content made by CreateFromStream and read-only forms has null here, and a page with no
	/// Contents entry has an empty list.
	/// </summary>
	private readonly IEnumerable<Func<Stream>> streamSources;

	/// <summary>
	/// Takes the serialized content in a memory stream during EndEdit; when it is null, IsInvalid
	/// reports true and BeginEditCore throws.
	/// </summary>
	private readonly Action<Stream> contentWriter;

	/// <summary>
	/// Set by BeginEditCore and cleared in the finally blocks of EndEdit and CancelEdit.
	/// </summary>
	private bool isEditing;

	/// <summary>
	/// Set by NotifyChanged; EndEdit writes output only when this or force is true.
	/// </summary>
	private bool isModified;

	/// <summary>
	/// Set by the form, pattern and page factories; content built from a string or stream keeps
	/// null, so NotifyChanged ignores its changes.
	/// </summary>
	private PdfObject holder;

	private readonly PdfResources resources;

	internal PdfObject GetHolder()
	{
		return holder;
	}

	private void SetHolder(PdfObject value)
	{
		holder = value;
	}

	internal PdfResources GetContext()
	{
		return resources;
	}

	private PdfContent(PdfDocument document, ContentScope context, IEnumerable<Func<Stream>> streamSources, Action<Stream> contentWriter, PdfResources resources)
		: base(document, context)
	{
		this.streamSources = streamSources;
		this.contentWriter = contentWriter;
		this.resources = resources;
	}

	/// <summary>
	/// CreateFromStream and read-only CreateFromForm pass no writer, and CreateFromPage passes none
	/// when the resources dictionary is read-only, so all of these count as invalid.
	/// </summary>
	internal bool IsInvalid()
	{
		if (contentWriter == null)
		{
			return true;
		}
		return GetContext() == null;
	}

	internal override PdfContentElement CloneElement(PdfDocument document)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// For a page, the first change opens an edit without marking the document dirty, so a later
	/// EndEdit still writes it. Forms and patterns must be inside an explicit edit or the call
	/// throws.
	/// </summary>
	internal override void NotifyChanged()
	{
		if (GetHolder() == null)
		{
			return;
		}
		if (GetHolder() is PdfPage)
		{
			if (!isModified)
			{
				BeginEditCore(markDirty: false);
				isModified = true;
			}
		}
		else
		{
			if (!isEditing)
			{
				throw ExceptionFactory.hgr();
			}
			isModified = true;
		}
	}

	/// <summary>
	/// When the document is not dirty and this page is new to the set, the first page in the set is
	/// ended, which writes its pending changes, and the set is cleared before this page is added.
	/// Once markDirty is true, the dirty flag stays set until the set empties.
	/// </summary>
	private void BeginEditCore(bool markDirty)
	{
		if (IsInvalid())
		{
			throw ExceptionFactory.hgq();
		}
		isEditing = true;
		if (GetHolder() is PdfPage item)
		{
			if (!GetDocument().IsDirty() && !GetDocument().GetPageSet().Contains(item))
			{
				GetDocument().GetPageSet().FirstOrDefault()?.Content.EndEdit();
				GetDocument().GetPageSet().Clear();
			}
			GetDocument().GetPageSet().Add(item);
			GetDocument().SetDirty(GetDocument().IsDirty() || markDirty);
		}
	}

	public void BeginEdit()
	{
		BeginEditCore(markDirty: true);
	}

	public void EndEdit(bool force = false)
	{
		try
		{
			// A forced end rewrites the stream even when no element changed.
			if (isEditing && (isModified || force))
			{
				MemoryStream memoryStream = new MemoryStream();
				try
				{
					PdfContentWriter writer = new PdfContentWriter(memoryStream, this);
					writer.ApplyResources();
					contentWriter(memoryStream);
				}
				finally
				{
					memoryStream.Dispose();
				}
			}
		}
		finally
		{
			// This runs even if the write throws, so the flags and page set never stay in the
			// editing state; the dirty flag clears when the last page leaves the set.
			isModified = (isEditing = false);
			if (GetHolder() is PdfPage item)
			{
				GetDocument().GetPageSet().Remove(item);
				if (GetDocument().GetPageSet().Count == 0)
				{
					GetDocument().SetDirty(false);
				}
			}
		}
	}

	public void CancelEdit()
	{
		try
		{
			// Returning here still runs the finally block, which resets the flags and releases the
			// page.
			if (!isEditing || !isModified)
			{
				return;
			}
			// Changes are discarded by reparsing the untouched source streams into an emptied
			// tree.
			Elements.Clear();
			// With zero sources the else branch parses an empty memory stream, leaving no
			// elements.
			if (streamSources.Count() == 1)
			{
				using Stream stream = streamSources.First()();
				ContentStreamInterpreter.Parse(stream, this, base.Z().Z());
			}
			else
			{
				MemoryStream memoryStream = new MemoryStream();
				foreach (Func<Stream> source in streamSources)
				{
					using Stream stream2 = source();
					stream2.Seek(0L, SeekOrigin.Begin);
					stream2.CopyTo(memoryStream);
				}
				memoryStream.Seek(0L, SeekOrigin.Begin);
				ContentStreamInterpreter.Parse(memoryStream, this, base.Z().Z());
			}
		}
		finally
		{
			isModified = (isEditing = false);
			if (GetHolder() is PdfPage page)
			{
				GetDocument().GetPageSet().Remove(page);
				if (GetDocument().GetPageSet().Count == 0)
				{
					GetDocument().SetDirty(false);
				}
			}
		}
	}

	public override string ToString()
	{
		return base.ToString();
	}

	internal static PdfContent CreateFromString(PdfDocument document, string content, ContentScope context, PdfResources resources)
	{
		// The text is encoded with PDFDocEncoding before parsing.
		return CreateFromStream(document, new MemoryStream(PdfEncoding.PDFDoc.GetBytes(content)), context, resources);
	}

	internal static PdfContent CreateFromStream(PdfDocument document, Stream input, ContentScope context, PdfResources resources)
	{
		// With no sources or writer this content can be read but never edited.
		PdfContent pdfContent = new PdfContent(document, context.Z(), null, null, resources);
		ContentStreamInterpreter.Parse(input, pdfContent, context);
		return pdfContent;
	}

	internal static PdfContent CreateFromForm(PdfForm form, ContentScope context, bool readOnly, PdfResources resources)
	{
		PdfContent pdfContent = ((!readOnly) ? new PdfContent(form.GetCollection().GetDocument(), context.Z(), new Func<Stream>[1] { () => form.GetDictionary().Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded) }, delegate(Stream source)
		{
			using Stream target = form.GetDictionary().Stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded);
			// The writer's memory stream sits at its end after serialization, so it is rewound
			// before copying.
			source.Seek(0L, SeekOrigin.Begin);
			source.CopyTo(target);
		}, resources) : new PdfContent(form.GetCollection().GetDocument(), context.Z(), null, null, resources));
		using (Stream stream = form.GetDictionary().Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
		{
			ContentStreamInterpreter.Parse(stream, pdfContent, context);
		}
		pdfContent.SetHolder(form);
		return pdfContent;
	}

	internal static PdfContent CreateFromPattern(Patterns.PdfTilingPattern pattern, PdfResources resources)
	{
		// Patterns always get a reader and writer, so they are editable whenever resources are
		// present.
		PdfContent pdfContent = new PdfContent(pattern.GetCollection().GetDocument(), new ContentScope(), new Func<Stream>[1] { () => pattern.GetDictionary().Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded) }, delegate(Stream source)
		{
			using Stream target = pattern.GetDictionary().Stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded);
			source.Seek(0L, SeekOrigin.Begin);
			source.CopyTo(target);
		}, resources);
		using (Stream stream = pattern.GetDictionary().Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
		{
			ContentStreamInterpreter.Parse(stream, pdfContent, new ContentScope());
		}
		pdfContent.SetHolder(pattern);
		return pdfContent;
	}

	internal static PdfContent CreateFromPage(PdfPage page, PdfResources resources)
	{
		// Contents may resolve to one stream, an array of streams, or nothing.
		PdfBasicObject pdfBasicObject = DictionaryChain.GetEntryResolved(page.GetDictionary(), PdfName.Contents, true, new[] { PdfBasicObjectType.Stream, PdfBasicObjectType.Array });
		Action<Stream> action = null;
		if (!PdfObjectExtensions.GetDictionary(resources).IsReadOnly)
		{
			action = delegate(Stream source)
			{
				// Empty output removes the Contents entry rather than storing an empty stream.
				if (source.Length == 0L)
				{
					page.GetDictionary().Remove(PdfName.Contents);
				}
				else
				{
					// One new Flate-compressed indirect stream replaces the whole previous entry,
					// so an array of streams collapses into one.
					PdfStream pdfStream = PdfStream.Create();
					pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
					page.GetDictionary()[PdfName.Contents] = PdfIndirectObject.Create(pdfStream);
					using Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded);
					source.Seek(0L, SeekOrigin.Begin);
					source.CopyTo(stream);
				}
			};
		}
		PdfContent pdfContent;
		if (pdfBasicObject is PdfArray array)
		{
			pdfContent = new PdfContent(page.GetBasicCollection().GetDocument(), new ContentScope(), array.Select<PdfBasicObject, Func<Stream>>((PdfBasicObject element) => () => ((PdfStream)element.GetParent()).Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded)), action, resources);
			MemoryStream memoryStream = new MemoryStream();
			// The array's streams are joined in order before one parse, so an operator split
			// across two streams still parses as a whole; parents that are not streams are
			// skipped.
			foreach (PdfStream item in array.Select((PdfBasicObject element) => element.GetParent()).OfType<PdfStream>())
			{
				using Stream stream = item.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded);
				stream.Seek(0L, SeekOrigin.Begin);
				stream.CopyTo(memoryStream);
			}
			memoryStream.Seek(0L, SeekOrigin.Begin);
			ContentStreamInterpreter.Parse(memoryStream, pdfContent, new ContentScope());
		}
		else if (pdfBasicObject is PdfStream pdfStream)
		{
			pdfContent = new PdfContent(page.GetBasicCollection().GetDocument(), new ContentScope(), new Func<Stream>[1] { () => pdfStream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded) }, action, resources);
			using Stream input = pdfStream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded);
			ContentStreamInterpreter.Parse(input, pdfContent, new ContentScope());
		}
		else
		{
			// A page with no Contents gets no parse and an empty element tree.
			pdfContent = new PdfContent(page.GetBasicCollection().GetDocument(), new ContentScope(), Array.Empty<Func<Stream>>(), action, resources);
		}
		pdfContent.SetHolder(page);
		return pdfContent;
	}
}
