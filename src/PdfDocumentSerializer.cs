/*
 * Writes a PdfDocument to the builder's stream as PDF syntax, either as a complete file or as an
 * incremental update appended after the existing bytes. Save picks the header version, the
 * encryption and any PDF/A or Factur-X preparation. It then numbers every reachable indirect
 * object into a fresh object table, can pack those objects into object streams, and writes the
 * header, the object bodies, a cross-reference table or stream, and the startxref section.
 * SaveIncremental keeps the existing numbering and rewrites only objects whose IsCleared reports
 * true, then appends them with a new cross-reference section linked by Prev. Both paths share
 * lastObjectNumber and the builder's object table, and the write steps must run in that order
 * because each cross-reference writer reads offsets recorded while the objects are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SautinSoft.Common;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Security;
using SautinSoft.Pdf.Text;

/// <summary>
/// Extends BitUnpacker, so the Write helpers called here emit into the stream given to the base
/// constructor; separate BitUnpacker instances over other streams build object-stream and
/// cross-reference-stream bodies.
/// </summary>
internal sealed class PdfDocumentSerializer : BitUnpacker
{
	private readonly PdfDocument document;

	/// <summary>
	/// Holds the output stream, object table, header version, current encryption and the offset of
	/// the last cross-reference section; most state shared by the steps below lives here.
	/// </summary>
	private readonly DocumentBuilder builder;

	/// <summary>
	/// Read throughout: version, encryption, cross-reference type, the info update switches and the
	/// Factur-X XML.
	/// </summary>
	private readonly PdfSaveOptions options;

	/// <summary>
	/// Highest object number assigned so far; loops over the object table run up to it inclusive,
	/// and numbering, packing, encryption and the cross-reference stream each raise it when they
	/// add objects.
	/// </summary>
	private int lastObjectNumber;

	/// <summary>
	/// Header text per version, looked up by WriteHeader with the builder's version. The PDF/A
	/// entries reuse lookup entries of base versions: the 1A and 1B entries match PDF_1_4, the 2x
	/// and 3x entries match PDF_1_7, and the 4x entries match PDF_2_0. A version missing here would
	/// make the indexer throw KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<PdfVersion, string> VersionHeaders = new Dictionary<PdfVersion, string>
	{
		{
			PdfVersion.PDF_1_0,
			StringLookup.Get(-1718219873)
		},
		{
			PdfVersion.PDF_1_1,
			StringLookup.Get(-1718226948)
		},
		{
			PdfVersion.PDF_1_2,
			StringLookup.Get(-1718224237)
		},
		{
			PdfVersion.PDF_1_3,
			StringLookup.Get(-1718227062)
		},
		{
			PdfVersion.PDF_1_4,
			StringLookup.Get(-1718227056)
		},
		{
			PdfVersion.PDF_1_5,
			StringLookup.Get(-1718227042)
		},
		{
			PdfVersion.PDF_1_6,
			StringLookup.Get(-1718227036)
		},
		{
			PdfVersion.PDF_1_7,
			StringLookup.Get(-1718227022)
		},
		{
			PdfVersion.PDF_2_0,
			StringLookup.Get(-1718219867)
		},
		{
			PdfVersion.PDF_A_1A,
			StringLookup.Get(-1718227056)
		},
		{
			PdfVersion.PDF_A_1B,
			StringLookup.Get(-1718227056)
		},
		{
			PdfVersion.PDF_A_2A,
			StringLookup.Get(-1718227022)
		},
		{
			PdfVersion.PDF_A_2B,
			StringLookup.Get(-1718227022)
		},
		{
			PdfVersion.PDF_A_2U,
			StringLookup.Get(-1718227022)
		},
		{
			PdfVersion.PDF_A_3A,
			StringLookup.Get(-1718227022)
		},
		{
			PdfVersion.PDF_A_3B,
			StringLookup.Get(-1718227022)
		},
		{
			PdfVersion.PDF_A_3U,
			StringLookup.Get(-1718227022)
		},
		{
			PdfVersion.PDF_A_4F,
			StringLookup.Get(-1718219867)
		},
		{
			PdfVersion.PDF_A_4E,
			StringLookup.Get(-1718219867)
		}
	};

	/// <summary>
	/// The base writer is bound to the builder's stream, the same stream whose Position is read as
	/// object and cross-reference offsets, so every byte written here moves those offsets.
	/// </summary>
	public PdfDocumentSerializer(PdfDocument document, DocumentBuilder builder, PdfSaveOptions options) : base(builder.GetStream())
	{
		this.document = document;
		this.builder = builder;
		this.options = options;
	}

	/// <summary>
	/// Reports whatever encryption the builder currently holds, so the temporary
	/// SetEncryption(null) blocks further down also change what this returns while they are in
	/// force.
	/// </summary>
	public override PdfEncryption GetEncryption()
	{
		return builder.GetEncryption();
	}

	/// <summary>
	/// Only ever raises the header version, comparing the enum values as integers and keeping the
	/// larger. With the builder at PDF_1_4, RaiseVersion(PDF_1_5) moves it to 1.5, while
	/// RaiseVersion(PDF_1_1) leaves 1.4. In a full save it must run before WriteHeader to have any
	/// effect.
	/// </summary>
	private void RaiseVersion(PdfVersion version)
	{
		builder.SetVersion((PdfVersion)Math.Max((int)builder.GetVersion(), (int)version));
	}

	/// <summary>
	/// Reads the builder version at write time, so every RaiseVersion call has to come before this.
	/// </summary>
	private void WriteHeader()
	{
		WriteText(StringLookup.Get(-1718227016));
		WriteText(VersionHeaders[builder.GetVersion()]);
		WriteLineBreak(false);
		// Fixed bytes written raw on their own line, bypassing the text path used for the version
		// line.
		WriteBytes(new byte[] { 37, 206, 188, 225, 191, 166, 32 });
		WriteLineBreak(false);
	}

	private void WriteIndirectObject(PdfIndirectObject indirectObject)
	{
		// The start offset is recorded before anything is written, and the cross-reference writers
		// emit this Offset later, so the table entry for this object number must already exist.
		builder.GetObjectTable()[indirectObject.Id.ObjectNumber].Offset = builder.GetStream().Position;
		PdfEncryption pdfEncryption = builder.GetEncryption();
		try
		{
			// The object holding the encryption collection itself is written with encryption
			// switched off. Every other object first gives its identifier to password encryption,
			// since the PDF standard derives each object's key from its object and generation
			// numbers.
			if (pdfEncryption != null)
			{
				if (pdfEncryption.GetCollection() == indirectObject.Value)
				{
					builder.SetEncryption(null);
				}
				else
				{
					PdfPasswordEncryption pdfPasswordEncryption = pdfEncryption as PdfPasswordEncryption;
					if (pdfPasswordEncryption != null)
					{
						pdfPasswordEncryption.SetObjectIdentifier(indirectObject.Id);
					}
				}
			}
			WriteText(indirectObject.Id.ObjectNumber.ToString());
			WriteSpace();
			WriteText(indirectObject.Id.GenerationNumber.ToString());
			WriteSpace();
			PdfName.ObjKeyword.WriteTo(this);
			WriteLineBreak(false);
			indirectObject.Value.WriteTo(this);
			WriteLineBreak(false);
			PdfName.EndObjKeyword.WriteTo(this);
			WriteLineBreak(false);
		}
		finally
		{
			// The encryption is restored even when writing throws, so the next object is written
			// with it again.
			builder.SetEncryption(pdfEncryption);
		}
	}

	/// <summary>
	/// Writes objects in ascending number order. It skips empty slots, entries marked IsCompressed
	/// (their bodies already sit inside an object stream) and entries whose value is not a
	/// PdfIndirectObject, such as entry 0.
	/// </summary>
	private void WriteIndirectObjects()
	{
		for (int i = 1; i <= lastObjectNumber; i++)
		{
			if (builder.GetObjectTable()[i] != null && !builder.GetObjectTable()[i].IsCompressed)
			{
				PdfIndirectObject pdfIndirectObject = builder.GetObjectTable()[i].Value as PdfIndirectObject;
				if (pdfIndirectObject != null)
				{
					WriteIndirectObject(pdfIndirectObject);
				}
			}
		}
	}

	/// <summary>
	/// Points at the offset that the cross-reference writer has just stored in the builder, then
	/// adds a closing line from the lookup table, so it must run after WriteCrossReferenceTable or
	/// WriteCrossReferenceStream.
	/// </summary>
	private void WriteStartXref()
	{
		PdfName.StartXRefKeyword.WriteTo(this);
		WriteLineBreak(false);
		WriteText(builder.GetCrossReferenceOffset().ToString());
		WriteLineBreak(false);
		WriteText(StringLookup.Get(-1718227388));
		WriteLineBreak(false);
	}

	/// <summary>
	/// Moves eligible objects into object streams of up to 101 objects each; eligible means
	/// generation 0, not a stream and not the catalog. Each packed entry's Offset then holds the
	/// object number of the containing stream, and its Generation holds the object's index inside
	/// that stream. Example: with objects 1 to 250 all eligible, stream 251 holds 1 to 101, stream
	/// 252 holds 102 to 202, stream 253 holds 203 to 250, and lastObjectNumber ends at 253.
	/// </summary>
	private void PackObjectStreams()
	{
		PdfDictionary pdfDictionary = document.GetCatalog();
		// num is the last number handed out to a stream. The scan index stops at the
		// lastObjectNumber from before packing, so the new streams are never scanned themselves.
		int num = lastObjectNumber;
		int i = 1;
		while (i <= lastObjectNumber)
		{
			PdfStream pdfStream = PdfStream.Create();
			PdfIndirectObject pdfIndirectObject = PdfIndirectObject.Create(pdfStream);
			// Each candidate stream takes the next number up front, but it is only registered in
			// the table if at least one object lands in it.
			pdfIndirectObject.SetId(new PdfIndirectObjectIdentifier(num + 1, 0));
			using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
			{
				// ao writes the header of object-number and offset pairs into the stream, while
				// ao2 writes the bodies into a separate buffer that is appended after the header
				// once the batch is full.
				BitUnpacker ao = new BitUnpacker(stream);
				MemoryStream memoryStream = new MemoryStream();
				BitUnpacker ao2 = new BitUnpacker(memoryStream);
				int num2 = 0;
				// num2 counts the objects in this batch; the check num2 <= 100 lets a batch reach
				// 101 objects before a new stream starts.
				while (i <= lastObjectNumber && num2 <= 100)
				{
					if (builder.GetObjectTable()[i] != null)
					{
						PdfIndirectObject pdfIndirectObject2 = (PdfIndirectObject)builder.GetObjectTable()[i].Value;
						// Streams cannot go inside an object stream, and the catalog is kept as a
						// plain top-level object.
						if (!(pdfIndirectObject2.Value is PdfStream) && pdfIndirectObject2.Value != pdfDictionary)
						{
							PdfIndirectObjectIdentifier id = pdfIndirectObject2.Id;
							// Objects with a nonzero generation keep their own ordinary
							// cross-reference entries.
							if (id.GenerationNumber <= 0)
							{
								builder.GetObjectTable()[i].IsCompressed = true;
								ObjectTable.ObjectEntry js = builder.GetObjectTable()[i];
								js.Offset = pdfIndirectObject.Id.ObjectNumber;
								builder.GetObjectTable()[i].Generation = num2;
								if (num2 > 0)
								{
									ao.WriteSpace();
								}
								ao.WriteText(pdfIndirectObject2.Id.ObjectNumber.ToString());
								ao.WriteSpace();
								// Values for which IsIndirectTarget is false get a separating
								// space in the body first, and the offset recorded next is taken
								// after that space.
								if (!pdfIndirectObject2.Value.IsIndirectTarget())
								{
									ao2.WriteSpace();
								}
								// The offset is the body length so far, so it is relative to the
								// start of the body, not of the stream.
								ao.WriteText(memoryStream.Length.ToString());
								pdfIndirectObject2.Value.WriteTo(ao2);
								pdfIndirectObject2.SetCleared(false);
								num2++;
							}
						}
					}
					i++;
				}
				// An empty batch means the scan has reached the end, and the reserved number is
				// dropped without a table entry.
				if (num2 == 0)
				{
					break;
				}
				num++;
				builder.GetObjectTable().EnsureCapacity(num + 1);
				builder.GetObjectTable()[num] = new ObjectTable.ObjectEntry
				{
					Value = pdfIndirectObject
				};
				pdfStream.Dictionary[PdfName.Type] = PdfName.ObjStm;
				pdfStream.Dictionary[PdfName.N] = PdfInteger.Create(num2);
				// First is the header length, so adding it to a header offset gives the object's
				// position within the decoded stream.
				pdfStream.Dictionary[PdfName.First] = PdfInteger.Create((int)stream.Length);
				// GetBuffer may return more bytes than were written, so only memoryStream.Length
				// bytes are copied.
				stream.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
				pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
			}
			pdfIndirectObject.SetCleared(false);
		}
		// Publishes the new highest number so that object writing and the cross-reference section
		// include the object streams.
		lastObjectNumber = num;
	}

	/// <summary>
	/// Writes a classic cross-reference table from firstObjectNumber and then the trailer. Runs of
	/// consecutive non-empty entries become subsections headed by their first number and count:
	/// entries 0 to 3 present, 4 empty and 5 to 6 present give subsections "0 4" and "5 2". Entries
	/// without a value get the free keyword; all others get in-use.
	/// </summary>
	private void WriteCrossReferenceTable(int firstObjectNumber)
	{
		// The table's own start offset is captured before writing, so it can become the new
		// startxref value and the next section's Prev.
		long position = builder.GetStream().Position;
		PdfName.XRefKeyword.WriteTo(this);
		for (int i = firstObjectNumber; i <= lastObjectNumber; i++)
		{
			ObjectTable.ObjectEntry js = builder.GetObjectTable()[i];
			if (js != null)
			{
				// Finds j, the first empty slot or one past the end, so j - i is the subsection
				// count.
				int j = i;
				do
				{
					j++;
				}
				while (j <= lastObjectNumber && builder.GetObjectTable()[j] != null);
				WriteLineBreak(false);
				WriteText(i.ToString());
				WriteSpace();
				WriteText((j - i).ToString());
				// This loop leaves i at j, so the outer i++ then steps over the empty slot at j.
				while (i < j)
				{
					js = builder.GetObjectTable()[i];
					WriteLineBreak(false);
					WriteText(js.Offset.ToString(StringLookup.Get(-1718227376)));
					WriteSpace();
					// Generations are masked to 16 bits; entry 0 carries 65535, the head of the
					// free list under the PDF standard.
					WriteText((js.Generation & 65535).ToString(StringLookup.Get(-1718227362)));
					WriteSpace();
					if (js.Value == null)
					{
						PdfName.FreeKeyword.WriteTo(this);
					}
					else
					{
						PdfName.InUseKeyword.WriteTo(this);
					}
					WriteSpace();
					i++;
				}
			}
		}
		WriteLineBreak(false);
		PdfName.TrailerKeyword.WriteTo(this);
		WriteLineBreak(false);
		// The trailer is a clone of the document's dictionary, so Size, Prev and Encrypt are added
		// to the copy only.
		PdfDictionary pdfDictionary = PdfObjectExtensions.GetDictionary(document).Clone(true);
		// Size is one past the highest object number, because entry 0 is counted.
		pdfDictionary[PdfName.Size] = PdfInteger.Create(lastObjectNumber + 1);
		// Prev links to the previous cross-reference section and is written only when the builder
		// already holds an earlier offset, as in an incremental update.
		if (builder.GetCrossReferenceOffset() > 0L)
		{
			pdfDictionary[PdfName.Prev] = PdfNumber.Create((double)builder.GetCrossReferenceOffset());
		}
		// The new offset is stored only after Prev has read the old one.
		builder.SetCrossReferenceOffset(position);
		if (builder.GetEncryption() != null)
		{
			pdfDictionary[PdfName.Encrypt] = PdfObjectExtensions.GetDictionary(builder.GetEncryption()).Indirect;
		}
		// The trailer is written with encryption switched off, since the PDF standard leaves
		// trailer values unencrypted.
		PdfEncryption pdfEncryption = builder.GetEncryption();
		try
		{
			builder.SetEncryption(null);
			pdfDictionary.WriteTo(this);
		}
		finally
		{
			builder.SetEncryption(pdfEncryption);
		}
		WriteLineBreak(false);
	}

	/// <summary>
	/// Writes the cross-reference as a Flate-filtered stream object that also carries the trailer
	/// keys. The stream takes the next object number and its own entry, so it lists itself. Each
	/// row is a type byte (0 free, 1 in use, 2 inside an object stream), then Offset in val bytes,
	/// then Generation in generationWidth bytes. For packed objects those two fields hold the
	/// stream number and index set by PackObjectStreams.
	/// </summary>
	private void WriteCrossReferenceStream(int firstObjectNumber, int generationWidth)
	{
		lastObjectNumber++;
		builder.GetObjectTable().EnsureCapacity(lastObjectNumber + 1);
		PdfStream pdfStream = new PdfStream(PdfObjectExtensions.GetDictionary(document).Clone(true));
		PdfIndirectObject pdfIndirectObject = PdfIndirectObject.Create(pdfStream);
		pdfIndirectObject.SetId(new PdfIndirectObjectIdentifier(lastObjectNumber, 0));
		long position = builder.GetStream().Position;
		builder.GetObjectTable()[lastObjectNumber] = new ObjectTable.ObjectEntry
		{
			Offset = position,
			Value = pdfIndirectObject
		};
		// The offset field is 4 bytes once either this stream's position or the highest object
		// number exceeds 65535, and 2 bytes otherwise. A position of 70000 with 300 objects gives
		// 4, so each row is 1 + 4 + generationWidth bytes.
		int val = Math.Max((position > (long)65535) ? 4 : 2, (lastObjectNumber > 65535) ? 4 : 2);
		PdfArray pdfArray = PdfArray.Create();
		pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
		using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
		{
			BitUnpacker ao = new BitUnpacker(stream);
			// pdfArray collects Index pairs of first number and run length, built like the table
			// subsections; the do-while moves i to the first empty slot or past the end.
			for (int i = firstObjectNumber; i <= lastObjectNumber; i++)
			{
				if (builder.GetObjectTable()[i] != null)
				{
					pdfArray.Add(PdfInteger.Create(i));
					int j = 0;
					do
					{
						j++;
						ObjectTable.ObjectEntry js = builder.GetObjectTable()[i];
						ao.WriteByte((js.Value != null) ? (js.IsCompressed ? 2 : 1) : 0);
						ao.WriteNumber(js.Offset, val);
						ao.WriteNumber((long)js.Generation, generationWidth);
					}
					while (++i <= lastObjectNumber && builder.GetObjectTable()[i] != null);
					pdfArray.Add(PdfInteger.Create(j));
				}
			}
		}
		pdfStream.Dictionary[PdfName.Type] = PdfName.XRef;
		pdfStream.Dictionary[PdfName.Size] = PdfInteger.Create(lastObjectNumber + 1);
		// Index is left out when there is a single run starting at 0 that covers every entry,
		// because that is the default readers assume.
		if (!(pdfArray.Count == 2 && ((PdfInteger)pdfArray[0]).Value == 0 && ((PdfInteger)pdfArray[1]).Value == lastObjectNumber + 1))
		{
			pdfStream.Dictionary[PdfName.Index] = pdfArray;
		}
		if (builder.GetCrossReferenceOffset() > 0L)
		{
			pdfStream.Dictionary[PdfName.Prev] = PdfNumber.Create((double)builder.GetCrossReferenceOffset());
		}
		builder.SetCrossReferenceOffset(position);
		// W declares the three field widths used above, so readers can split the rows.
		pdfStream.Dictionary[PdfName.W] = PdfArray.Create<PdfInteger>(new PdfInteger[]
		{
			PdfInteger.Create(1),
			PdfInteger.Create(val),
			PdfInteger.Create(generationWidth)
		});
		if (builder.GetEncryption() != null)
		{
			pdfStream.Dictionary[PdfName.Encrypt] = PdfObjectExtensions.GetDictionary(builder.GetEncryption()).Indirect;
		}
		// The PDF standard requires the cross-reference stream to be unencrypted.
		// WriteIndirectObject then overwrites its Offset with the same position captured above.
		PdfEncryption pdfEncryption = builder.GetEncryption();
		try
		{
			builder.SetEncryption(null);
			WriteIndirectObject(pdfIndirectObject);
			pdfIndirectObject.SetCleared(false);
		}
		finally
		{
			builder.SetEncryption(pdfEncryption);
		}
	}

	/// <summary>
	/// A new file gets a fresh creation date and no modification date; an incremental update sets
	/// only the modification date and keeps the creation date.
	/// </summary>
	private void UpdateDates(bool isNew)
	{
		if (isNew)
		{
			document.Info.CreationDate = new DateTimeOffset?(DateTime.Now);
			document.Info.ModificationDate = default(DateTimeOffset?);
			return;
		}
		document.Info.ModificationDate = new DateTimeOffset?(DateTime.Now);
	}

	private void UpdateProducer()
	{
		document.Info.Producer = PdfDocument.BuildProducer();
	}

	/// <summary>
	/// Builds a Guid from 16 bytes returned by IdGenerator. A document without an identifier gets
	/// one through SetId; otherwise only the Modification part is replaced, so the creation part,
	/// which password encryption feeds into its handler, stays the same.
	/// </summary>
	private void UpdateId()
	{
		Guid guid = new Guid(IdGenerator.GenerateBytes(16));
		if (document.Id == null)
		{
			document.SetId(guid);
			return;
		}
		document.Id.Modification = guid;
	}

	/// <summary>
	/// Adjusts a content stream in place for PDF/A and recurses into form content. For each visual
	/// element it embeds the font in use and adds an Identity CIDToGIDMap to descendants of
	/// non-standard CID fonts that lack one. It also forces fill and stroke opacity to 1 and, for
	/// PDF/A-1, removes the soft mask from images. BeginEdit and EndEdit bracket the changes.
	/// </summary>
	private static void PrepareContentForPdfA(PdfContent content, PdfVersion version)
	{
		content.BeginEdit();
		foreach (PdfVisualContentElement pdfVisualContentElement in content.Elements.All().OfType<PdfVisualContentElement>())
		{
			double num;
			PdfBasicFont font = pdfVisualContentElement.Format.Text.GetFont(out num);
			if (font != null)
			{
				FontCidWidths fontCidWidths = font as FontCidWidths;
				PdfArray pdfArray;
				PdfBasicObject pdfBasicObject;
				// Only non-standard CID fonts that actually have a DescendantFonts entry are
				// changed; each descendant is resolved in case it is an indirect reference.
				if (fontCidWidths != null && !fontCidWidths.GetFontData().IsStandard() && PdfObjectExtensions.GetDictionary(font).TryGetValue(PdfName.DescendantFonts, out pdfBasicObject))
				{
					pdfArray = pdfBasicObject.Resolve() as PdfArray;
					if (pdfArray != null)
					{
						foreach (PdfDictionary pdfDictionary in pdfArray.Select((PdfBasicObject item) => item.Resolve()).OfType<PdfDictionary>())
						{
							if (!pdfDictionary.ContainsKey(PdfName.CIDToGIDMap))
							{
								pdfDictionary[PdfName.CIDToGIDMap] = PdfName.Identity;
							}
						}
					}
				}
			}
			if (font != null)
			{
				font.Embed();
			}
			if (pdfVisualContentElement.Format.Fill.Opacity != 1.0)
			{
				pdfVisualContentElement.Format.Fill.Opacity = 1.0;
			}
			if (pdfVisualContentElement.Format.Stroke.Opacity != 1.0)
			{
				pdfVisualContentElement.Format.Stroke.Opacity = 1.0;
			}
			PdfFormContent pdfFormContent = pdfVisualContentElement as PdfFormContent;
			if (pdfFormContent != null)
			{
				PdfContent formContent = pdfFormContent.Form.Content;
				if (formContent != null)
				{
					// Form content is edited through a recursive call with its own BeginEdit and
					// EndEdit.
					PrepareContentForPdfA(formContent, version);
					continue;
				}
			}
			else
			{
				PdfImageContent pdfImageContent = pdfVisualContentElement as PdfImageContent;
				// The range check covers PDF_A_1A through PDF_A_1B and relies on those enum values
				// being adjacent.
				if (pdfImageContent != null && version >= PdfVersion.PDF_A_1A && version <= PdfVersion.PDF_A_1B)
				{
					PdfObjectExtensions.GetDictionary(pdfImageContent.Image).Remove(PdfName.SMask);
				}
			}
		}
		content.EndEdit(false);
	}

	/// <summary>
	/// Splits a PDF/A version into its part number and conformance letter, so PDF_A_2U gives (2,
	/// 'U'). Any other version throws InvalidOperationException, so callers must pass a PDF/A
	/// value.
	/// </summary>
	private static ValueTuple<int, char> GetPdfAConformance(PdfVersion version)
	{
		int item;
		char item2;
		switch (version)
		{
		case PdfVersion.PDF_A_1A:
			item = 1;
			item2 = 'A';
			break;
		case PdfVersion.PDF_A_1B:
			item = 1;
			item2 = 'B';
			break;
		case PdfVersion.PDF_A_2A:
			item = 2;
			item2 = 'A';
			break;
		case PdfVersion.PDF_A_2B:
			item = 2;
			item2 = 'B';
			break;
		case PdfVersion.PDF_A_2U:
			item = 2;
			item2 = 'U';
			break;
		case PdfVersion.PDF_A_3A:
			item = 3;
			item2 = 'A';
			break;
		case PdfVersion.PDF_A_3B:
			item = 3;
			item2 = 'B';
			break;
		case PdfVersion.PDF_A_3U:
			item = 3;
			item2 = 'U';
			break;
		case PdfVersion.PDF_A_4E:
			item = 4;
			item2 = 'E';
			break;
		case PdfVersion.PDF_A_4F:
			item = 4;
			item2 = 'F';
			break;
		default:
			throw new InvalidOperationException();
		}
		return new ValueTuple<int, char>(item, item2);
	}

	/// <summary>
	/// Prepares every page's content and sets flag 4 on every annotation. It makes sure the catalog
	/// has MarkInfo with Marked true and a StructTreeRoot, and it replaces any output intents with
	/// a single one that carries an embedded profile. Last, it rewrites the metadata stream with
	/// the document info and the part and conformance values.
	/// </summary>
	private void ApplyPdfA(PdfVersion version)
	{
		ValueTuple<int, char> valueTuple = GetPdfAConformance(version);
		int item = valueTuple.Item1;
		char item2 = valueTuple.Item2;
		foreach (PdfPage pdfPage in document.Pages)
		{
			PrepareContentForPdfA(pdfPage.Content, version);
			foreach (PdfAnnotation pdfAnnotation in pdfPage.Annotations)
			{
				pdfAnnotation.SetFlag(true, 4);
			}
		}
		PdfDictionary pdfDictionary = document.GetCatalog();
		// GetEntryResolved returns the entry only when it resolves to a dictionary; a missing or
		// differently typed MarkInfo is replaced by a new direct dictionary.
		PdfDictionary pdfDictionary2 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.MarkInfo, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
		if (pdfDictionary2 == null)
		{
			pdfDictionary2 = PdfDictionary.Create();
			pdfDictionary[PdfName.MarkInfo] = pdfDictionary2;
		}
		if (!DictionaryChain.GetEntryOrDefault<PdfBoolean>(pdfDictionary2, PdfName.Marked, PdfBoolean.False).Value)
		{
			pdfDictionary2[PdfName.Marked] = PdfBoolean.True;
		}
		// An existing structure tree is kept; otherwise an empty one holding only its Type is
		// added as an indirect object.
		if (!(DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.StructTreeRoot, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) is PdfDictionary))
		{
			PdfDictionary pdfDictionary3 = PdfDictionary.Create();
			pdfDictionary3[PdfName.Type] = PdfName.StructTreeRoot;
			pdfDictionary[PdfName.StructTreeRoot] = pdfDictionary3.MakeIndirect(true);
		}
		PdfArray pdfArray = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.OutputIntents, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
		if (pdfArray == null)
		{
			pdfArray = PdfArray.Create();
			pdfDictionary[PdfName.OutputIntents] = pdfArray;
		}
		else
		{
			// Existing output intents are cleared, not appended to, so the array ends with exactly
			// one entry.
			pdfArray.Clear();
		}
		PdfDictionary pdfDictionary4 = PdfDictionary.Create();
		pdfArray.Add(pdfDictionary4);
		pdfDictionary4[PdfName.Type] = PdfName.OutputIntent;
		pdfDictionary4[PdfName.S] = PdfName.GTS_PDFA1;
		pdfDictionary4[PdfName.OutputConditionIdentifier] = PdfString.Create(StringLookup.Get(-1718227355));
		pdfDictionary4[PdfName.RegistryName] = PdfString.Create(StringLookup.Get(-1718227342));
		pdfDictionary4[PdfName.Info] = PdfString.Create(StringLookup.Get(-1718227441));
		PdfStream pdfStream = PdfStream.Create();
		// N must match the component count of the profile copied in below.
		pdfStream.Dictionary[PdfName.N] = PdfInteger.Create(3);
		pdfDictionary4[PdfName.DestOutputProfile] = pdfStream.ToIndirect(true);
		pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
		// The stream is opened in Encoded state after FlateDecode is declared, so the resource
		// bytes are stored unchanged and must already be Flate-encoded.
		using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Encoded))
		{
			using (Stream stream2 = ResourceUtils.GetStream(StringLookup.Get(-1718227262)))
			{
				stream2.CopyTo(stream);
			}
		}
		// The metadata text is built line by line from lookup strings. Document info values are
		// inserted as they are, null or empty ones become empty strings, and dates use a lookup
		// format. The creation and modification lines appear only when those dates are set.
		List<string> list = new List<string>();
		list.Add(StringLookup.Get(-1718227245));
		list.Add(string.Format(StringLookup.Get(-1718227313), new object[0]));
		list.Add(StringLookup.Get(-1718227276));
		list.Add(StringLookup.Get(-1718227709));
		DateTimeOffset? creationDate = document.Info.CreationDate;
		if (creationDate != null)
		{
			list.Add(StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718227495), creationDate.Value.ToString(StringLookup.Get(-1718227578))));
		}
		DateTimeOffset? modificationDate = document.Info.ModificationDate;
		if (modificationDate != null)
		{
			list.Add(StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718227551), modificationDate.Value.ToString(StringLookup.Get(-1718227578))));
		}
		list.Add(StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718227890), string.IsNullOrEmpty(document.Info.Creator) ? string.Empty : document.Info.Creator));
		list.Add(StringLookup.Get(-1718227847));
		list.Add(StringLookup.Get(-1718227946));
		list.Add(StringLookup.Get(-1718227733));
		list.Add(StringLookup.Get(-1718227713));
		list.Add(string.Format(StringLookup.Get(-1718227821), string.IsNullOrEmpty(document.Info.Title) ? string.Empty : document.Info.Title));
		list.Add(StringLookup.Get(-1718228154));
		list.Add(StringLookup.Get(-1718228135));
		list.Add(StringLookup.Get(-1718228116));
		list.Add(StringLookup.Get(-1718228218));
		list.Add(string.Format(StringLookup.Get(-1718227821), string.IsNullOrEmpty(document.Info.Author) ? string.Empty : document.Info.Author));
		list.Add(StringLookup.Get(-1718228198));
		list.Add(StringLookup.Get(-1718228179));
		list.Add(StringLookup.Get(-1718228026));
		list.Add(StringLookup.Get(-1718227713));
		list.Add(string.Format(StringLookup.Get(-1718227821), string.IsNullOrEmpty(document.Info.Subject) ? string.Empty : document.Info.Subject));
		list.Add(StringLookup.Get(-1718228154));
		list.Add(StringLookup.Get(-1718228004));
		list.Add(StringLookup.Get(-1718227847));
		list.Add(StringLookup.Get(-1718227975));
		list.Add(string.Format(StringLookup.Get(-1718228407), string.IsNullOrEmpty(document.Info.Producer) ? string.Empty : document.Info.Producer));
		list.Add(string.Format(StringLookup.Get(-1718228361), string.IsNullOrEmpty(document.Info.Keywords) ? string.Empty : document.Info.Keywords));
		list.Add(StringLookup.Get(-1718227847));
		list.Add(StringLookup.Get(-1718228451));
		// The part number and conformance letter from GetPdfAConformance go into the metadata
		// here.
		list.Add(string.Format(StringLookup.Get(-1718228233), item));
		list.Add(string.Format(StringLookup.Get(-1718228321), item2));
		list.Add(StringLookup.Get(-1718227847));
		list.Add(StringLookup.Get(-1718228655));
		list.Add(StringLookup.Get(-1718228633));
		list.Add(StringLookup.Get(-1718228620));
		string text = string.Join(StringLookup.Get(-1718192952), list);
		// GetOrAddDictionary creates the metadata object when the document has none; the text is
		// turned into bytes with PdfEncoding.Byte and written in Encoded state.
		using (Stream stream3 = PdfObjectExtensions.GetOrAddDictionary(document.Metadata).Stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Encoded))
		{
			byte[] bytes = PdfEncoding.Byte.GetBytes(text);
			stream3.Write(bytes, 0, bytes.Length);
		}
	}

	/// <summary>
	/// Does the same PDF/A preparation as ApplyPdfA and also embeds the Factur-X XML from the save
	/// options as an associated file. Non-null Title, Author, Subject and Keywords from info are
	/// copied into the document info first, so the metadata written at the end reflects them.
	/// </summary>
	private void ApplyFacturX(PdfVersion version, FacturX.FacturXInfo info)
	{
		ValueTuple<int, char> valueTuple = GetPdfAConformance(version);
		int item = valueTuple.Item1;
		char item2 = valueTuple.Item2;

		if (info.Title != null)
		{
			document.Info.Title = info.Title;
		}
		if (info.Author != null)
		{
			document.Info.Author = info.Author;
		}
		if (info.Subject != null)
		{
			document.Info.Subject = info.Subject;
		}
		if (info.Keywords != null)
		{
			document.Info.Keywords = info.Keywords;
		}

		foreach (PdfPage pdfPage in document.Pages)
		{
			PrepareContentForPdfA(pdfPage.Content, version);
			foreach (PdfAnnotation pdfAnnotation in pdfPage.Annotations)
			{
				pdfAnnotation.SetFlag(true, 4);
			}
		}

		PdfDictionary pdfDictionary = document.GetCatalog();
		PdfDictionary pdfDictionary2 = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.MarkInfo, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
		if (pdfDictionary2 == null)
		{
			pdfDictionary2 = PdfDictionary.Create();
			pdfDictionary[PdfName.MarkInfo] = pdfDictionary2;
		}
		if (!DictionaryChain.GetEntryOrDefault<PdfBoolean>(pdfDictionary2, PdfName.Marked, PdfBoolean.False).Value)
		{
			pdfDictionary2[PdfName.Marked] = PdfBoolean.True;
		}
		if (!(DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.StructTreeRoot, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary }) is PdfDictionary))
		{
			PdfDictionary pdfDictionary3 = PdfDictionary.Create();
			pdfDictionary3[PdfName.Type] = PdfName.StructTreeRoot;
			pdfDictionary[PdfName.StructTreeRoot] = pdfDictionary3.MakeIndirect(true);
		}
		PdfArray pdfArray = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.OutputIntents, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray;
		if (pdfArray == null)
		{
			pdfArray = PdfArray.Create();
			pdfDictionary[PdfName.OutputIntents] = pdfArray;
		}
		else
		{
			pdfArray.Clear();
		}
		PdfDictionary pdfDictionary4 = PdfDictionary.Create();
		pdfArray.Add(pdfDictionary4);
		pdfDictionary4[PdfName.Type] = PdfName.OutputIntent;
		pdfDictionary4[PdfName.S] = PdfName.GTS_PDFA1;
		pdfDictionary4[PdfName.OutputConditionIdentifier] = PdfString.Create(StringLookup.Get(-1718227355));
		pdfDictionary4[PdfName.RegistryName] = PdfString.Create(StringLookup.Get(-1718227342));
		pdfDictionary4[PdfName.Info] = PdfString.Create(StringLookup.Get(-1718227441));
		PdfStream pdfStream = PdfStream.Create();
		pdfStream.Dictionary[PdfName.N] = PdfInteger.Create(3);
		pdfDictionary4[PdfName.DestOutputProfile] = pdfStream.ToIndirect(true);
		pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
		using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Encoded))
		{
			using (Stream stream2 = ResourceUtils.GetStream(StringLookup.Get(-1718227262)))
			{
				stream2.CopyTo(stream);
			}
		}

		// The Minimum profile and every other profile use different embedded file names and Dest
		// texts.
		string fileName = info.Profile == FacturX.FacturXProfile.Minimum ? StringLookup.Get(-1718228528) : StringLookup.Get(-1718228541);
		PdfArray pdfArray2 = PdfArray.Create();
		// The catalog's AF array and the embedded-files name tree both point at the same file
		// specification.
		pdfDictionary[PdfName.AF] = pdfArray2.MakeIndirect(true);
		PdfDictionary pdfDictionary5 = PdfDictionary.Create();
		pdfArray2.Add(pdfDictionary5.MakeIndirect(true));
		PdfName pdfName;
		// Data and Source map directly; any other relationship is written as Alternative.
		if (info.AssociatedFileRelationship == FacturX.FacturXRelation.Data)
		{
			pdfName = PdfName.Data;
		}
		else if (info.AssociatedFileRelationship == FacturX.FacturXRelation.Source)
		{
			pdfName = PdfName.Source;
		}
		else
		{
			pdfName = PdfName.Alternative;
		}
		pdfDictionary5[PdfName.AFRelationship] = pdfName;
		pdfDictionary5[PdfName.Dest] = PdfString.Create(string.Format(StringLookup.Get(-1718141734), info.Profile == FacturX.FacturXProfile.Minimum ? StringLookup.Get(-1718228694) : StringLookup.Get(-1718228718)));
		pdfDictionary5[PdfName.Type] = PdfName.Filespec;
		pdfDictionary5[PdfName.F] = PdfString.Create(string.Format(StringLookup.Get(-1718141734), fileName));
		PdfDictionary pdfDictionary6 = PdfDictionary.Create();
		pdfDictionary5[PdfName.EF] = pdfDictionary6;
		PdfStream pdfStream2 = PdfStream.Create();
		pdfDictionary6[PdfName.F] = pdfStream2.ToIndirect(true);
		pdfDictionary6[PdfName.UF] = pdfStream2.ToIndirect(true);
		pdfDictionary5[PdfName.UF] = PdfString.Create(string.Format(StringLookup.Get(-1718141734), fileName));
		// The XML is stored as UTF-8, and Length and the Params Size use the byte count, not the
		// character count: 99 ASCII characters plus one two-byte character give 101.
		var xmlDocument = Encoding.UTF8.GetBytes(options.FacturXXml);
		pdfStream2.Dictionary[PdfName.Length] = PdfInteger.Create(xmlDocument.Length);
		pdfStream2.Dictionary[PdfName.Type] = PdfName.EmbeddedFile;
		PdfDictionary pdfDictionary7 = PdfDictionary.Create();
		pdfStream2.Dictionary[PdfName.Params] = pdfDictionary7;
		pdfDictionary7[PdfName.ModDate] = PdfString.Create(string.Format(StringLookup.Get(-1718141734), DateTimeOffset.Now.ToString(StringLookup.Get(-1718227578))));
		pdfDictionary7[PdfName.Size] = PdfInteger.Create(xmlDocument.Length);
		pdfStream2.Dictionary[PdfName.Subtype] = PdfName.Create(StringLookup.Get(-1718130390));
		// No filter is declared on this stream, so the XML bytes are stored as written.
		using (Stream st = pdfStream2.Open(PdfStreamDataMode.Write, PdfStreamDataState.Encoded))
		{
			using (Stream s = new MemoryStream(xmlDocument))
			{
				s.CopyTo(st);
			}
		}

		PdfDictionary pdfDictionary8 = PdfDictionary.Create();
		// A new Names dictionary replaces any existing one in the catalog and holds a name tree
		// with this single attachment.
		pdfDictionary[PdfName.Names] = pdfDictionary8;
		PdfDictionary pdfDictionary9 = PdfDictionary.Create();
		pdfDictionary8[PdfName.EmbeddedFiles] = pdfDictionary9;
		PdfArray pdfArray3 = PdfArray.Create();
		pdfDictionary9[PdfName.Names] = pdfArray3;
		pdfArray3.Add(PdfString.Create(string.Format(StringLookup.Get(-1718141734), fileName)));
		pdfArray3.Add(pdfDictionary5.MakeIndirect(true));
		// UseAttachments asks viewers to open with the attachments panel shown.
		pdfDictionary[PdfName.PageMode] = PdfName.UseAttachments;
		List<string> list = new List<string>();
		list.Add(StringLookup.Get(-1718227245));
		list.Add(string.Format(StringLookup.Get(-1718227313), new object[0]));
		list.Add(StringLookup.Get(-1718227276));
		list.Add(StringLookup.Get(-1718227709));
		DateTimeOffset? creationDate = document.Info.CreationDate;
		if (creationDate != null)
		{
			list.Add(StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718227495), creationDate.Value.ToString(StringLookup.Get(-1718227578))));
		}
		creationDate = document.Info.ModificationDate;
		if (creationDate != null)
		{
			list.Add(StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718227551), creationDate.Value.ToString(StringLookup.Get(-1718227578))));
		}
		list.Add(StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718227890), string.IsNullOrEmpty(document.Info.Creator) ? string.Empty : document.Info.Creator));
		list.Add(StringLookup.Get(-1718227847));
		list.Add(StringLookup.Get(-1718227946));
		list.Add(StringLookup.Get(-1718227733));
		list.Add(StringLookup.Get(-1718227713));
		list.Add(string.Format(StringLookup.Get(-1718227821), string.IsNullOrEmpty(document.Info.Title) ? string.Empty : document.Info.Title));
		list.Add(StringLookup.Get(-1718228154));
		list.Add(StringLookup.Get(-1718228135));
		list.Add(StringLookup.Get(-1718228116));
		list.Add(StringLookup.Get(-1718228218));
		list.Add(string.Format(StringLookup.Get(-1718227821), string.IsNullOrEmpty(document.Info.Author) ? string.Empty : document.Info.Author));
		list.Add(StringLookup.Get(-1718228198));
		list.Add(StringLookup.Get(-1718228179));
		list.Add(StringLookup.Get(-1718228026));
		list.Add(StringLookup.Get(-1718227713));
		list.Add(string.Format(StringLookup.Get(-1718227821), string.IsNullOrEmpty(document.Info.Subject) ? string.Empty : document.Info.Subject));
		list.Add(StringLookup.Get(-1718228154));
		list.Add(StringLookup.Get(-1718228004));
		list.Add(StringLookup.Get(-1718227847));
		list.Add(StringLookup.Get(-1718227975));
		list.Add(string.Format(StringLookup.Get(-1718228407), string.IsNullOrEmpty(document.Info.Producer) ? string.Empty : document.Info.Producer));
		list.Add(string.Format(StringLookup.Get(-1718228361), string.IsNullOrEmpty(document.Info.Keywords) ? string.Empty : document.Info.Keywords));
		list.Add(StringLookup.Get(-1718227847));
		list.Add(StringLookup.Get(-1718228451));
		list.Add(string.Format(StringLookup.Get(-1718228233), item));
		list.Add(string.Format(StringLookup.Get(-1718228321), item2));
		list.Add(StringLookup.Get(-1718227847));
		// text7 holds a profile-dependent value that is inserted twice into the extension block
		// below.
		string text7;
		if (info.Profile == FacturX.FacturXProfile.Minimum)
		{
			text7 = StringLookup.Get(-1718228506);
		}
		else
		{
			text7 = StringLookup.Get(-1718228581);
		}
		// The extension block uses the same separator and is added as one list item before the
		// closing lines. It carries the first comma-separated keyword and the document file name,
		// each upper-cased with a substitution, plus the embedded file name.
		string extension = string.Join(StringLookup.Get(-1718192952), new string[]
		{
			StringLookup.Get(-1718228912),
			StringLookup.Get(-1718228857),
			StringLookup.Get(-1718228826),
			StringLookup.Get(-1718228806),
			StringLookup.Get(-1718229147),
			StringLookup.Get(-1718229189) + string.Format(StringLookup.Get(-1718229050), text7),
			StringLookup.Get(-1718229119),
			StringLookup.Get(-1718229061),
			StringLookup.Get(-1718229415),
			StringLookup.Get(-1718229390),
			StringLookup.Get(-1718229470),
			StringLookup.Get(-1718229269),
			StringLookup.Get(-1718229330),
			StringLookup.Get(-1718229641),
			StringLookup.Get(-1718229539),
			StringLookup.Get(-1718229390),
			StringLookup.Get(-1718229515),
			StringLookup.Get(-1718229269),
			StringLookup.Get(-1718229330),
			StringLookup.Get(-1718229574),
			StringLookup.Get(-1718229539),
			StringLookup.Get(-1718229390),
			StringLookup.Get(-1718229820),
			StringLookup.Get(-1718229269),
			StringLookup.Get(-1718229330),
			StringLookup.Get(-1718229882),
			StringLookup.Get(-1718229539),
			StringLookup.Get(-1718229390),
			StringLookup.Get(-1718230255),
			StringLookup.Get(-1718229269),
			StringLookup.Get(-1718229330),
			StringLookup.Get(-1718230054),
			StringLookup.Get(-1718229539),
			StringLookup.Get(-1718230445),
			StringLookup.Get(-1718230421),
			StringLookup.Get(-1718230520),
			StringLookup.Get(-1718230493),
			StringLookup.Get(-1718230474),
			StringLookup.Get(-1718227847),
			StringLookup.Get(-1718230316) + string.Format(StringLookup.Get(-1718230301), text7),
			StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718230377), info.Keywords.Split(new char[] { ',' })[0].ToUpper().Replace(StringLookup.Get(-1718230718), StringLookup.Get(-1718230707))),
			StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718230689), fileName),
			StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718230766), StringLookup.Get(-1718219873)),
			StringLookup.Get(-1718227501) + string.Format(StringLookup.Get(-1718230729), info.DocumentFileName.ToUpper().Replace(StringLookup.Get(-1718230550), StringLookup.Get(-1718230544))),
			StringLookup.Get(-1718227847)
		});
		list.Add(extension);
		list.Add(StringLookup.Get(-1718228655));
		list.Add(StringLookup.Get(-1718228633));
		list.Add(StringLookup.Get(-1718228620));
		string text8 = string.Join(StringLookup.Get(-1718192952), list);
		using (Stream stream3 = PdfObjectExtensions.GetOrAddDictionary(document.Metadata).Stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Encoded))
		{
			byte[] bytes = PdfEncoding.Byte.GetBytes(text8);
			stream3.Write(bytes, 0, bytes.Length);
		}
	}

	/// <summary>
	/// Walks depth-first from container over dictionary values, stream dictionary values or array
	/// items. Each child indirect object that the predicate accepts gets the next number with
	/// generation 0 and a table entry, and then its own value is walked. Rejected indirect objects
	/// are not entered, so shared or cyclic references are walked once. Direct containers are
	/// always walked, and the visit order fixes the object numbers.
	/// </summary>
	private void NumberObjects(PdfBasicContainer container, Predicate<PdfIndirectObject> needsNumber)
	{
		IEnumerable<PdfBasicObject> enumerable;
		PdfDictionary pdfDictionary;
		if ((pdfDictionary = (container as PdfDictionary)) != null)
		{
			enumerable = pdfDictionary.Values;
		}
		else
		{
			PdfStream pdfStream;
			if ((pdfStream = (container as PdfStream)) != null)
			{
				enumerable = pdfStream.Dictionary.Values;
			}
			else
			{
				// Any container that is neither a dictionary nor a stream is cast to PdfArray; any
				// other type would throw InvalidCastException.
				enumerable = (PdfArray)container;
			}
		}
		using (IEnumerator<PdfBasicContainer> enumerator = enumerable.OfType<PdfBasicContainer>().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PdfBasicContainer c = enumerator.Current;
				PdfIndirectObject pdfIndirectObject;
				if ((pdfIndirectObject = (c as PdfIndirectObject)) != null)
				{
					if (needsNumber(pdfIndirectObject))
					{
						PdfBasicObject value = pdfIndirectObject.Value;
						// The number is assigned and registered before recursing, so a reference
						// back to this object from inside its own value finds it in the table, and
						// NeedsNewNumber returns false.
						lastObjectNumber++;
						pdfIndirectObject.SetId(new PdfIndirectObjectIdentifier(lastObjectNumber, 0));
						builder.GetObjectTable().EnsureCapacity(lastObjectNumber + 1);
						builder.GetObjectTable()[lastObjectNumber] = new ObjectTable.ObjectEntry
						{
							Value = pdfIndirectObject
						};
						pdfIndirectObject.SetCleared(false);
						PdfBasicContainer pdfBasicContainer;
						if ((pdfBasicContainer = (value as PdfBasicContainer)) != null)
						{
							NumberObjects(pdfBasicContainer, needsNumber);
						}
					}
				}
				else
				{
					NumberObjects(c, needsNumber);
				}
			}
		}
	}

	/// <summary>
	/// Rewrites the whole document from scratch. It decides the header version and PDF/A mode,
	/// applies encryption and info updates, and renumbers every reachable object. Only then does it
	/// write the header, objects, cross-reference and startxref, in that order.
	/// </summary>
	public void Save()
	{
		bool flag = false;
		// With no version in the options, the output is PDF 1.6.
		PdfVersion version = options.Version ?? PdfVersion.PDF_1_6;
		FacturX.FacturXInfo? facturXInfo = null;
		// Any non-blank FacturXXml switches to Factur-X output, parsed with the Extended profile
		// and the Data relationship as defaults.
		if (!string.IsNullOrWhiteSpace(options.FacturXXml))
		{
			facturXInfo = FacturX.Parse(options.FacturXXml, FacturX.FacturXProfile.Extended, StringLookup.Get(-1718201359), StringLookup.Get(-1718201359), FacturX.FacturXRelation.Data);
		}
		if (facturXInfo.HasValue)
		{
			// Factur-X needs at least PDF_A_3B, so lower versions are raised; the header then
			// reads 1.7 up to PDF_A_3U and 2.0 above it. These comparisons rely on the base
			// versions coming before the PDF/A values in the enum.
			version = (PdfVersion)Math.Max((int)PdfVersion.PDF_A_3B, (int)version);
			builder.SetVersion(version <= PdfVersion.PDF_A_3U ? PdfVersion.PDF_1_7 : PdfVersion.PDF_2_0);
			flag = true;
		}
		else if (version <= PdfVersion.PDF_2_0)
		{
			builder.SetVersion(version);
		}
		else if (version <= PdfVersion.PDF_A_1B)
		{
			flag = true;
			builder.SetVersion(PdfVersion.PDF_1_4);
		}
		else if (version <= PdfVersion.PDF_A_3U)
		{
			flag = true;
			builder.SetVersion(PdfVersion.PDF_1_7);
		}
		else if (version <= PdfVersion.PDF_A_4F)
		{
			flag = true;
			builder.SetVersion(PdfVersion.PDF_2_0);
		}
		// Encryption from the options is handed to the builder only for output that is not PDF/A.
		if (!flag)
		{
			PdfEncryption pdfEncryption = options.Encryption;
			PdfPasswordEncryption pdfPasswordEncryption = pdfEncryption as PdfPasswordEncryption;
			if (pdfPasswordEncryption != null)
			{
				// Password encryption with both passwords empty means no encryption.
				if (string.IsNullOrEmpty(pdfPasswordEncryption.DocumentOpenPassword) && string.IsNullOrEmpty(pdfPasswordEncryption.PermissionsPassword))
				{
					pdfEncryption = null;
				}
				else if (pdfEncryption.GetCollection().IsReadOnly)
				{
					PdfPasswordEncryption pdfPasswordEncryption2 = PdfPasswordEncryption.CreateWithLevel(pdfPasswordEncryption.EncryptionLevel);
					pdfPasswordEncryption2.Permissions = pdfPasswordEncryption.Permissions;
					pdfPasswordEncryption2.Options = pdfPasswordEncryption.Options;
					pdfPasswordEncryption2.DocumentOpenPassword = pdfPasswordEncryption.DocumentOpenPassword;
					if (!string.Equals(pdfPasswordEncryption.DocumentOpenPassword, pdfPasswordEncryption.PermissionsPassword))
					{
						pdfPasswordEncryption2.PermissionsPassword = pdfPasswordEncryption.PermissionsPassword;
					}
					pdfEncryption = pdfPasswordEncryption2;
				}
			}
			builder.SetEncryption(pdfEncryption);
		}
		// Info updates run before ApplyPdfA or ApplyFacturX, because those copy the dates,
		// producer and other info into the metadata.
		if (options.UpdateDateInformation)
		{
			UpdateDates(true);
		}
		if (options.UpdateProducerInformation)
		{
			UpdateProducer();
		}
		if (options.UpdateId)
		{
			UpdateId();
		}
		if (flag)
		{
			if (facturXInfo.HasValue)
			{
				ApplyFacturX(version, facturXInfo.Value);
			}
			else
			{
				ApplyPdfA(version);
			}
		}

		// Fresh object table: entry 0 has no value and generation 65535, so it is written as the
		// free-list head.
		builder.SetObjectTable(new ObjectTable());
		builder.GetObjectTable().EnsureCapacity(1);
		builder.GetObjectTable()[0] = new ObjectTable.ObjectEntry
		{
			Generation = 65535
		};
		lastObjectNumber = 0;
		// Numbering starts from the document's dictionary, the one later cloned into the trailer,
		// so only objects reachable from it are written.
		NumberObjects(PdfObjectExtensions.GetDictionary(document), NeedsNewNumber);
		// Object streams need at least 1.5. They are packed before the encryption dictionary is
		// numbered, so that dictionary never goes into one.
		if (options.CrossReferenceType == PdfCrossReferenceType.Stream)
		{
			RaiseVersion(PdfVersion.PDF_1_5);
			PackObjectStreams();
		}
		if (builder.GetEncryption() != null)
		{
			// The encryption dictionary gets the last number, after all other objects and any
			// object streams.
			RaiseVersion(PdfVersion.PDF_1_1);
			PdfIndirectObject pdfIndirectObject = PdfObjectExtensions.GetDictionary(builder.GetEncryption()).GetIndirectObject();
			lastObjectNumber++;
			pdfIndirectObject.SetId(new PdfIndirectObjectIdentifier(lastObjectNumber, 0));
			pdfIndirectObject.SetCleared(false);
			builder.GetObjectTable().EnsureCapacity(lastObjectNumber + 1);
			builder.GetObjectTable()[lastObjectNumber] = new ObjectTable.ObjectEntry
			{
				Generation = 0,
				Value = pdfIndirectObject
			};
			PdfPasswordEncryption pdfPasswordEncryption3;
			if ((pdfPasswordEncryption3 = (builder.GetEncryption() as PdfPasswordEncryption)) != null)
			{
				// Password encryption seeds its handler from the creation bytes of the file
				// identifier, so an identifier is created here if missing.
				if (document.Id == null)
				{
					document.SetId(new Guid(IdGenerator.GenerateBytes(16)));
				}
				pdfPasswordEncryption3.InitializeHandler(document.Id.CreationBytes);
				// Raises the header version as the encryption level requires: AES_256 to 1.7,
				// AES_128 to 1.6, and RC4_128 to 1.4 with EncryptAll or 1.5 otherwise.
				if (pdfPasswordEncryption3.EncryptionLevel.Equals(PdfEncryptionLevel.AES_256))
				{
					RaiseVersion(PdfVersion.PDF_1_7);
				}
				else if (pdfPasswordEncryption3.EncryptionLevel.Equals(PdfEncryptionLevel.AES_128))
				{
					RaiseVersion(PdfVersion.PDF_1_6);
				}
				else if (pdfPasswordEncryption3.EncryptionLevel.Equals(PdfEncryptionLevel.RC4_128))
				{
					RaiseVersion((pdfPasswordEncryption3.Options == PdfEncryptionOptions.EncryptAll) ? PdfVersion.PDF_1_4 : PdfVersion.PDF_1_5);
				}
			}
		}
		WriteHeader();
		WriteIndirectObjects();
		if (options.CrossReferenceType == PdfCrossReferenceType.Stream)
		{
			// A full save lists entries from 0 with 2-byte generation fields, since entry 0
			// carries 65535.
			WriteCrossReferenceStream(0, 2);
		}
		else
		{
			WriteCrossReferenceTable(0);
		}
		WriteStartXref();
	}

	/// <summary>
	/// Appends an update after the existing bytes instead of rewriting the file; a change of
	/// encryption falls back to a full Save. It writes only objects whose IsCleared reports true,
	/// under their existing numbers and generations, plus any new objects reachable from them. The
	/// new cross-reference section links to the previous one through Prev.
	/// </summary>
	public void SaveIncremental()
	{
		if (options.Encryption != builder.GetEncryption())
		{
			Save();
			return;
		}
		if (options.UpdateDateInformation)
		{
			UpdateDates(false);
		}
		if (options.UpdateProducerInformation)
		{
			UpdateProducer();
		}
		if (options.UpdateId)
		{
			UpdateId();
		}
		if (options.CrossReferenceType == PdfCrossReferenceType.Stream)
		{
			// Object streams need at least 1.5, so the document's version is raised;
			// document.Version must already hold a value.
			document.Version = new PdfVersion?((PdfVersion)Math.Max((int)document.Version.Value, (int)PdfVersion.PDF_1_5));
		}
		// jo keeps the previous table. The builder gets an empty one of the same size that
		// receives only the rewritten objects, which limits the new cross-reference section to
		// those entries.
		ObjectTable jo = builder.GetObjectTable();
		lastObjectNumber = jo.GetLastObjectNumber();
		builder.SetObjectTable(new ObjectTable());
		builder.GetObjectTable().EnsureCapacity(lastObjectNumber + 1);
		int num = 0;
		for (int i = 1; i <= lastObjectNumber; i++)
		{
			if (jo[i] != null)
			{
				PdfIndirectObject pdfIndirectObject = jo[i].Value as PdfIndirectObject;
				if (pdfIndirectObject != null && pdfIndirectObject.IsCleared())
				{
					// num tracks the largest kept generation, which sizes the generation field.
					num = Math.Max(num, jo[i].Generation);
					builder.GetObjectTable()[i] = new ObjectTable.ObjectEntry
					{
						Value = pdfIndirectObject,
						Generation = jo[i].Generation
					};
					pdfIndirectObject.SetCleared(false);
					PdfBasicContainer pdfBasicContainer;
					if ((pdfBasicContainer = (pdfIndirectObject.Value as PdfBasicContainer)) != null)
					{
						// New objects reachable from a rewritten one have undefined identifiers
						// and get numbers after the old highest number.
						NumberObjects(pdfBasicContainer, (PdfIndirectObject indirect) => indirect.Id == PdfIndirectObjectIdentifier.Undefined);
					}
				}
			}
		}
		if (options.CrossReferenceType == PdfCrossReferenceType.Stream)
		{
			PackObjectStreams();
		}
		// Writing resumes at the end of the stream, so the update follows the existing content.
		builder.GetStream().Seek(0L, SeekOrigin.End);
		WriteIndirectObjects();
		if (options.CrossReferenceType == PdfCrossReferenceType.Stream)
		{
			// Subsections start at 1 because entry 0 is not repeated. Generations fit in 1 byte up
			// to 255; a highest generation of 300 gives 2.
			WriteCrossReferenceStream(1, (num > 255) ? 2 : 1);
		}
		else
		{
			WriteCrossReferenceTable(1);
		}
		WriteStartXref();
		// Gaps in the new table are refilled from the old one, so the builder again describes
		// every object for later saves.
		for (int j = 0; j <= lastObjectNumber; j++)
		{
			if (builder.GetObjectTable()[j] == null)
			{
				builder.GetObjectTable()[j] = jo[j];
			}
		}
	}

	/// <summary>
	/// An object needs a number when its identifier is undefined, its slot in the current table is
	/// empty, or that slot holds a different object. In a full save the table starts empty, so the
	/// first reference to an object numbers it, and later references find it registered and get
	/// false.
	/// </summary>
	private bool NeedsNewNumber(PdfIndirectObject indirectObject)
	{
		if (!(indirectObject.Id == PdfIndirectObjectIdentifier.Undefined) && builder.GetObjectTable()[indirectObject.Id.ObjectNumber] != null)
		{
			return builder.GetObjectTable()[indirectObject.Id.ObjectNumber].Value != indirectObject;
		}
		return true;
	}
}
