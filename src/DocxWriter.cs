/*
 * Writes a DocumentModel as a .docx package into a zip archive on the caller's stream. Write runs
 * WriteDocument first, and the other part writers depend on it. While walking sections,
 * paragraphs, tables and drawings, it fills shared lists: relationships, media files, header
 * parts, bookmark ids and a running drawing id. The part writers that run afterwards turn those
 * lists into the header parts, content types, font files and document relationships. The lists are
 * never cleared, so each instance serves a single Write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using SautinSoft.Document;

/// <summary>
/// Writes a DocumentModel as an Office Open XML word-processing package: [Content_Types].xml,
/// the package and document relationships, word/document.xml with its sections, paragraphs,
/// runs, tables and drawings, the headers, the pictures under word/media, styles with the
/// paragraph defaults, settings, the font table and the core properties.
/// </summary>
internal sealed class DocxWriter
{
	/// <summary>
	/// The namespace of each prefix used in the parts. Root elements declare them once so that
	/// nested elements can share the prefixes.
	/// </summary>
	private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
	private const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
	private const string WP = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
	private const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";
	private const string PIC = "http://schemas.openxmlformats.org/drawingml/2006/picture";
	private const string WPS = "http://schemas.microsoft.com/office/word/2010/wordprocessingShape";
	private const string WPG = "http://schemas.microsoft.com/office/word/2010/wordprocessingGroup";
	private const string MC = "http://schemas.openxmlformats.org/markup-compatibility/2006";
	private const string RelBase = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
	private const string PackageRel = "http://schemas.openxmlformats.org/package/2006/relationships";
	/// <summary>
	/// English Metric Units per point. An inch is 914400 EMU and 72 points, so 10 pt becomes
	/// 127000.
	/// </summary>
	private const double Emu = 12700.0;

	private readonly DocumentModel document;
	/// <summary>
	/// Each entry is the id, the full type URI, the target, and "External" or null.
	/// WriteDocumentRelationships writes them into word/_rels/document.xml.rels.
	/// </summary>
	private readonly List<string[]> relationships = new List<string[]>();
	/// <summary>
	/// Picture parts under word/, as part name and raw bytes. WritePicture adds one entry on each
	/// call.
	/// </summary>
	private readonly List<KeyValuePair<string, byte[]>> media = new List<KeyValuePair<string, byte[]>>();
	/// <summary>
	/// Header parts in the order WriteSectionProperties met them. Each header's file name is paired
	/// with the header whose content goes into it.
	/// </summary>
	private readonly List<KeyValuePair<string, KW>> headers = new List<KeyValuePair<string, KW>>();
	/// <summary>
	/// Bookmark name to the numeric id that pairs its start and end.
	/// </summary>
	private readonly Dictionary<string, int> bookmarkIds = new Dictionary<string, int>();
	/// <summary>
	/// Relationships of word/fontTable.xml. They are numbered on their own, so their ids may repeat
	/// ids in the document relationships without clashing.
	/// </summary>
	private readonly List<string[]> fontRelationships = new List<string[]>();
	private readonly List<KeyValuePair<string, byte[]>> fontFiles = new List<KeyValuePair<string, byte[]>>();
	/// <summary>
	/// Counter shared by every drawing and group member, in the body and in headers. It keeps docPr
	/// and cNvPr ids unique across the package.
	/// </summary>
	private int drawingId;

	public DocxWriter(DocumentModel document)
	{
		this.document = document;
	}

	public void Write(Stream stream)
	{
		// leaveOpen is true, so disposing the archive writes its central directory but leaves the
		// caller's stream open.
		using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
		{
			// These three are added before any body content, so styles, settings and the font
			// table always get rId1, rId2 and rId3. Pictures, links and headers start at rId4.
			AddRelationship("styles", "styles.xml", false);
			AddRelationship("settings", "settings.xml", false);
			AddRelationship("fontTable", "fontTable.xml", false);

			// The body is written first: it collects the pictures, links and headers that the
			// other parts list.
			byte[] body = Xml(WriteDocument);
			// The header parts are serialized now and not inside the zip loop, because pictures
			// and links in a header add media and relationships. Those must exist before the
			// relationship and media parts are written.
			List<byte[]> headerParts = new List<byte[]>();
			foreach (KeyValuePair<string, KW> header in headers.ToList())
			{
				// A local per loop pass, so each lambda captures its own header.
				KW part = header.Value;
				headerParts.Add(Xml(w => WriteHeader(w, part)));
			}

			// The font table must be built before settings.xml and the font files are written.
			// WriteFontTable fills fontFiles, and WriteSettings and the block below read it.
			byte[] fontTable = Xml(WriteFontTable);
			// Written only after the body and the headers, so that the Override list names every
			// header part collected by then.
			Entry(zip, "[Content_Types].xml", Xml(WriteContentTypes));
			Entry(zip, "_rels/.rels", Xml(WritePackageRelationships));
			Entry(zip, "docProps/core.xml", Xml(WriteCoreProperties));
			Entry(zip, "word/document.xml", body);
			// headerParts lines up with headers by index. Header content is written with no
			// section end, so it never reaches WriteSectionProperties, and the list cannot grow
			// while the headers are serialized.
			for (int i = 0; i < headers.Count; i++)
			{
				Entry(zip, "word/" + headers[i].Key, headerParts[i]);
			}
			Entry(zip, "word/styles.xml", Xml(WriteStyles));
			Entry(zip, "word/settings.xml", Xml(WriteSettings));
			Entry(zip, "word/fontTable.xml", fontTable);
			// The font relationships part and the font files exist only when at least one face was
			// embedded.
			if (fontFiles.Count > 0)
			{
				Entry(zip, "word/_rels/fontTable.xml.rels", Xml(WriteFontRelationships));
				foreach (KeyValuePair<string, byte[]> font in fontFiles)
				{
					Entry(zip, "word/" + font.Key, font.Value);
				}
			}
			foreach (KeyValuePair<string, byte[]> item in media)
			{
				Entry(zip, "word/" + item.Key, item.Value);
			}
			// Written last, because every earlier part writer, including the headers, may still
			// have added relationships.
			Entry(zip, "word/_rels/document.xml.rels", Xml(WriteDocumentRelationships));
		}
	}

	/// <summary>
	/// Each part is written and its entry stream closed before the next entry is created. A
	/// ZipArchive in Create mode allows only one open entry at a time.
	/// </summary>
	private static void Entry(ZipArchive zip, string name, byte[] data)
	{
		ZipArchiveEntry entry = zip.CreateEntry(name, CompressionLevel.Optimal);
		using (Stream s = entry.Open())
		{
			s.Write(data, 0, data.Length);
		}
	}

	/// <summary>
	/// Runs a part writer into memory and returns the finished bytes.
	/// </summary>
	private static byte[] Xml(Action<XmlWriter> write)
	{
		using (MemoryStream memory = new MemoryStream())
		{
			// UTF-8 without a byte order mark, and no indentation, so text with
			// xml:space="preserve" is not padded.
			XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = false };
			using (XmlWriter writer = XmlWriter.Create(memory, settings))
			{
				// Passing true writes standalone="yes" in the XML declaration.
				writer.WriteStartDocument(true);
				write(writer);
				writer.WriteEndDocument();
			}
			// Read only after the XmlWriter is disposed, so every buffered byte has been flushed
			// into the memory stream.
			return memory.ToArray();
		}
	}

	/// <summary>
	/// Gives the next id from the current count: with five relationships stored, the new one is
	/// rId6. A true external flag adds TargetMode="External", which hyperlinks to outside addresses
	/// need.
	/// </summary>
	private string AddRelationship(string type, string target, bool external)
	{
		string id = "rId" + (relationships.Count + 1).ToString(CultureInfo.InvariantCulture);
		relationships.Add(new[] { id, RelBase + type, target, external ? "External" : null });
		return id;
	}

	/// <summary>
	/// Rounds half away from zero, then formats with the invariant culture, so 2.5 gives "3", -2.5
	/// gives "-3", and decimal separators never depend on the machine culture.
	/// </summary>
	private static string N(double value)
	{
		return ((long)Math.Round(value, MidpointRounding.AwayFromZero)).ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Twentieths of a point, so 12 pt becomes "240".
	/// </summary>
	private static string Twips(double points) { return N(points * 20.0); }

	/// <summary>
	/// 1.5 pt becomes 1.5 × 12700 = "19050".
	/// </summary>
	private static string Emus(double points) { return N(points * Emu); }

	/// <summary>
	/// Writes the common empty form &lt;w:name w:val="value"/&gt;.
	/// </summary>
	private static void Val(XmlWriter w, string name, string value)
	{
		w.WriteStartElement("w", name, W);
		w.WriteAttributeString("w", "val", W, value);
		w.WriteEndElement();
	}

	// ---- package parts -------------------------------------------------------------------

	private void WriteContentTypes(XmlWriter w)
	{
		// Default entries cover parts by extension: relationships, generic XML, the .png and .jpeg
		// pictures WritePicture names and the .odttf fonts. Override entries give the main parts
		// their own types.
		const string ct = "http://schemas.openxmlformats.org/package/2006/content-types";
		const string doc = "application/vnd.openxmlformats-officedocument.wordprocessingml.";
		w.WriteStartElement("Types", ct);
		Default(w, ct, "rels", "application/vnd.openxmlformats-package.relationships+xml");
		Default(w, ct, "xml", "application/xml");
		Default(w, ct, "png", "image/png");
		Default(w, ct, "jpeg", "image/jpeg");
		Default(w, ct, "odttf", "application/vnd.openxmlformats-officedocument.obfuscatedFont");
		Override(w, ct, "/word/document.xml", doc + "document.main+xml");
		Override(w, ct, "/word/styles.xml", doc + "styles+xml");
		Override(w, ct, "/word/settings.xml", doc + "settings+xml");
		Override(w, ct, "/word/fontTable.xml", doc + "fontTable+xml");
		Override(w, ct, "/docProps/core.xml", "application/vnd.openxmlformats-package.core-properties+xml");
		// One Override per header part. The part names match those used in Write and in
		// WriteSectionProperties.
		foreach (KeyValuePair<string, KW> header in headers)
		{
			Override(w, ct, "/word/" + header.Key, doc + "header+xml");
		}
		w.WriteEndElement();
	}

	private static void Default(XmlWriter w, string ns, string extension, string type)
	{
		w.WriteStartElement("Default", ns);
		w.WriteAttributeString("Extension", extension);
		w.WriteAttributeString("ContentType", type);
		w.WriteEndElement();
	}

	private static void Override(XmlWriter w, string ns, string part, string type)
	{
		w.WriteStartElement("Override", ns);
		w.WriteAttributeString("PartName", part);
		w.WriteAttributeString("ContentType", type);
		w.WriteEndElement();
	}

	/// <summary>
	/// The package-level relationships live in their own part with fixed ids. They point to the
	/// main document and to the core properties.
	/// </summary>
	private void WritePackageRelationships(XmlWriter w)
	{
		w.WriteStartElement("Relationships", PackageRel);
		Relationship(w, "rId1", RelBase + "officeDocument", "word/document.xml", null);
		Relationship(w, "rId2", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", "docProps/core.xml", null);
		w.WriteEndElement();
	}

	private void WriteDocumentRelationships(XmlWriter w)
	{
		w.WriteStartElement("Relationships", PackageRel);
		// rel[3] is null for internal targets, so Relationship leaves out TargetMode for them.
		foreach (string[] rel in relationships)
		{
			Relationship(w, rel[0], rel[1], rel[2], rel[3]);
		}
		w.WriteEndElement();
	}

	private static void Relationship(XmlWriter w, string id, string type, string target, string mode)
	{
		w.WriteStartElement("Relationship", PackageRel);
		w.WriteAttributeString("Id", id);
		w.WriteAttributeString("Type", type);
		w.WriteAttributeString("Target", target);
		if (mode != null)
		{
			w.WriteAttributeString("TargetMode", mode);
		}
		w.WriteEndElement();
	}

	private void WriteCoreProperties(XmlWriter w)
	{
		const string cp = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
		const string dc = "http://purl.org/dc/elements/1.1/";
		const string dcterms = "http://purl.org/dc/terms/";
		const string xsi = "http://www.w3.org/2001/XMLSchema-instance";
		// The property table returns null for unset properties, so only the ones that hold text
		// are written.
		DocumentModel.PropertyTable p = document.hqq().Z();
		w.WriteStartElement("cp", "coreProperties", cp);
		w.WriteAttributeString("xmlns", "dc", null, dc);
		w.WriteAttributeString("xmlns", "dcterms", null, dcterms);
		w.WriteAttributeString("xmlns", "xsi", null, xsi);
		// Clean drops characters that XML 1.0 cannot hold, which would otherwise make XmlWriter
		// throw.
		if (p[BuiltInDocumentProperty.Title] != null) w.WriteElementString("dc", "title", dc, Clean(p[BuiltInDocumentProperty.Title]));
		if (p[BuiltInDocumentProperty.Subject] != null) w.WriteElementString("dc", "subject", dc, Clean(p[BuiltInDocumentProperty.Subject]));
		if (p[BuiltInDocumentProperty.Author] != null) w.WriteElementString("dc", "creator", dc, Clean(p[BuiltInDocumentProperty.Author]));
		if (p[BuiltInDocumentProperty.Keywords] != null) w.WriteElementString("cp", "keywords", cp, Clean(p[BuiltInDocumentProperty.Keywords]));
		WriteDate(w, "created", dcterms, xsi, p[BuiltInDocumentProperty.DateContentCreated]);
		WriteDate(w, "modified", dcterms, xsi, p[BuiltInDocumentProperty.DateLastSaved]);
		w.WriteEndElement();
	}

	/// <summary>Dates are written only when they read as a date, in W3CDTF form.</summary>
	private static void WriteDate(XmlWriter w, string name, string dcterms, string xsi, string value)
	{
		DateTimeOffset date;
		// Text that does not parse as a date is skipped. With AssumeUniversal, text without an
		// offset reads as UTC, and text with an offset of +02:00 is written two hours earlier,
		// because the output is always UTC with a trailing Z.
		if (value == null || !DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
		{
			return;
		}
		w.WriteStartElement("dcterms", name, dcterms);
		w.WriteAttributeString("xsi", "type", xsi, "dcterms:W3CDTF");
		w.WriteString(date.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
		w.WriteEndElement();
	}

	private void WriteStyles(XmlWriter w)
	{
		// The document's paragraph defaults; d and O are the spacing before and after in points.
		aQ defaults = document.hql().Z();
		w.WriteStartElement("w", "styles", W);
		w.WriteStartElement("w", "docDefaults", W);
		w.WriteStartElement("w", "pPrDefault", W);
		w.WriteStartElement("w", "pPr", W);
		w.WriteStartElement("w", "spacing", W);
		w.WriteAttributeString("w", "before", W, Twips(defaults.d));
		w.WriteAttributeString("w", "after", W, Twips(defaults.O));
		w.WriteEndElement();
		w.WriteEndElement();
		w.WriteEndElement();
		w.WriteEndElement();
		// Declares Normal as the default paragraph style, which paragraphs without a style of
		// their own follow.
		w.WriteStartElement("w", "style", W);
		w.WriteAttributeString("w", "type", W, "paragraph");
		w.WriteAttributeString("w", "default", W, "1");
		w.WriteAttributeString("w", "styleId", W, "Normal");
		Val(w, "name", "Normal");
		w.WriteEndElement();
		w.WriteEndElement();
	}

	private void WriteSettings(XmlWriter w)
	{
		w.WriteStartElement("w", "settings", W);
		// Asks readers to use the embedded fonts, but only when WriteFontTable actually stored a
		// font file.
		if (fontFiles.Count > 0)
		{
			w.WriteStartElement("w", "embedTrueTypeFonts", W);
			w.WriteEndElement();
		}
		w.WriteStartElement("w", "compat", W);
		w.WriteStartElement("w", "compatSetting", W);
		w.WriteAttributeString("w", "name", W, "compatibilityMode");
		w.WriteAttributeString("w", "uri", W, "http://schemas.microsoft.com/office/word");
		// The compatibility mode from the document settings, which starts at 15 unless set
		// otherwise.
		w.WriteAttributeString("w", "val", W, document.hqr().CompatibilityMode().ToString(CultureInfo.InvariantCulture));
		w.WriteEndElement();
		w.WriteEndElement();
		w.WriteEndElement();
	}

	/// <summary>
	/// Lists the document's fonts. Each face of a family is embedded, obfuscated as the format
	/// requires, in the slot that matches its weight and slant.
	/// </summary>
	private void WriteFontTable(XmlWriter w)
	{
		w.WriteStartElement("w", "fonts", W);
		// Declares the r prefix on the root so the embed elements can use r:id.
		w.WriteAttributeString("xmlns", "r", null, R);
		foreach (IW family in document.hqz().Families())
		{
			w.WriteStartElement("w", "font", W);
			w.WriteAttributeString("w", "name", W, Clean(family.Z()));
			// Slots taken in this family. The first face that claims a slot wins, and later faces
			// with the same slot are skipped.
			HashSet<string> slots = new HashSet<string>();
			foreach (FontDescriptor3 face in family.Faces())
			{
				// jdh picks the bold variants and jdj the italic ones, giving four slots: Regular,
				// Bold, Italic and BoldItalic.
				string slot = face.jdh() ? (face.jdj() ? "embedBoldItalic" : "embedBold") : (face.jdj() ? "embedItalic" : "embedRegular");
				byte[] data;
				// The slot is marked taken before the data is read. A face whose data cannot be
				// read still holds its slot, and a later face for that slot is skipped.
				if (!slots.Add(slot) || (data = FontData(face)) == null)
				{
					continue;
				}
				Guid key = Guid.NewGuid();
				string keyText = key.ToString("B").ToUpperInvariant();
				Obfuscate(data, keyText);
				// Font parts are numbered by how many are stored, giving fonts/font1.odttf,
				// fonts/font2.odttf and so on.
				string part = "fonts/font" + (fontFiles.Count + 1).ToString(CultureInfo.InvariantCulture) + ".odttf";
				fontFiles.Add(new KeyValuePair<string, byte[]>(part, data));
				// These ids belong to fontTable.xml.rels, not to document.xml.rels, so they start
				// again at rId1.
				string id = "rId" + (fontRelationships.Count + 1).ToString(CultureInfo.InvariantCulture);
				fontRelationships.Add(new[] { id, RelBase + "font", part });
				w.WriteStartElement("w", slot, W);
				w.WriteAttributeString("r", "id", R, id);
				w.WriteAttributeString("w", "fontKey", W, keyText);
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}
		w.WriteEndElement();
	}

	private static byte[] FontData(FontDescriptor3 face)
	{
		try
		{
			using (Stream stream = face.OpenStream())
			using (MemoryStream copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				return copy.Length > 32 ? copy.ToArray() : null;
			}
		}
		catch (Exception)
		{
			// A face whose data cannot be read is listed by name only.
			return null;
		}
	}

	/// <summary>
	/// XORs the first 32 bytes of the font with the key: the GUID's 32 hex digits read from the
	/// last pair to the first.
	/// </summary>
	private static void Obfuscate(byte[] data, string key)
	{
		// Removing the braces and dashes leaves the 32 hex digits of the GUID.
		string hex = key.Replace("{", string.Empty).Replace("}", string.Empty).Replace("-", string.Empty);
		byte[] bytes = new byte[16];
		for (int i = 0; i < 16; i++)
		{
			// Byte i takes the two digits starting at 30 − 2i. Byte 0 is the last pair, and byte
			// 15 is the first pair, starting at 0.
			bytes[i] = Convert.ToByte(hex.Substring(30 - i * 2, 2), 16);
		}
		for (int i = 0; i < 32; i++)
		{
			// The 16 key bytes are used twice: byte i and byte i + 16 are both XORed with key byte
			// i.
			data[i] ^= bytes[i % 16];
		}
	}

	private void WriteFontRelationships(XmlWriter w)
	{
		w.WriteStartElement("Relationships", PackageRel);
		foreach (string[] rel in fontRelationships)
		{
			Relationship(w, rel[0], rel[1], rel[2], null);
		}
		w.WriteEndElement();
	}

	// ---- body ----------------------------------------------------------------------------

	private void WriteDocument(XmlWriter w)
	{
		w.WriteStartElement("w", "document", W);
		// All drawing namespaces are declared here, once, so the runs, drawings and shapes below
		// share the prefixes.
		w.WriteAttributeString("xmlns", "r", null, R);
		w.WriteAttributeString("xmlns", "wp", null, WP);
		w.WriteAttributeString("xmlns", "a", null, A);
		w.WriteAttributeString("xmlns", "pic", null, PIC);
		w.WriteAttributeString("xmlns", "wps", null, WPS);
		w.WriteAttributeString("xmlns", "wpg", null, WPG);
		w.WriteAttributeString("xmlns", "mc", null, MC);
		w.WriteStartElement("w", "body", W);
		// A snapshot of the sections, so that the last one can be recognized by its index.
		List<LayoutBlock> sections = document.Z().ToList();
		for (int s = 0; s < sections.Count; s++)
		{
			LayoutBlock section = sections[s];
			bool last = s == sections.Count - 1;
			List<ContainerNode2> blocks = section.ibu().ToList();
			// A section's properties end it: they go into its last paragraph, or into an empty
			// one when it ends with a table or holds nothing. The last section's go into the body.
			NodeChain carrier = null;
			if (!last)
			{
				// Only a paragraph can carry the section properties. A table at the end, or an
				// empty section, leaves carrier null, so the empty paragraph below is added.
				carrier = blocks.LastOrDefault() as NodeChain;
			}
			foreach (ContainerNode2 block in blocks)
			{
				// Only the carrier gets its section, and WriteParagraph puts the sectPr inside
				// that paragraph's pPr.
				WriteBlock(w, block, block == carrier ? section : null);
			}
			// A section that is neither last nor ends in a paragraph gets an empty paragraph
			// holding only its sectPr.
			if (!last && carrier == null)
			{
				w.WriteStartElement("w", "p", W);
				w.WriteStartElement("w", "pPr", W);
				WriteSectionProperties(w, section);
				w.WriteEndElement();
				w.WriteEndElement();
			}
			if (last)
			{
				// The last section's properties go directly into the body, after its blocks, and
				// not into a paragraph.
				WriteSectionProperties(w, section);
			}
		}
		// A document with no sections still gets one empty paragraph so the body is not empty. In
		// this case no sectPr is written.
		if (sections.Count == 0)
		{
			w.WriteStartElement("w", "p", W);
			w.WriteEndElement();
		}
		w.WriteEndElement();
		w.WriteEndElement();
	}

	private void WriteHeader(XmlWriter w, KW header)
	{
		// A header is a part of its own, so it declares again every namespace the body declared.
		w.WriteStartElement("w", "hdr", W);
		w.WriteAttributeString("xmlns", "r", null, R);
		w.WriteAttributeString("xmlns", "wp", null, WP);
		w.WriteAttributeString("xmlns", "a", null, A);
		w.WriteAttributeString("xmlns", "pic", null, PIC);
		w.WriteAttributeString("xmlns", "wps", null, WPS);
		w.WriteAttributeString("xmlns", "wpg", null, WPG);
		w.WriteAttributeString("xmlns", "mc", null, MC);
		WriteBlocks(w, header.hcd());
		w.WriteEndElement();
	}

	/// <summary>Writes the blocks; a container must end with a paragraph, so one is added if needed.</summary>
	private void WriteBlocks(XmlWriter w, ChildCollection2 blocks)
	{
		foreach (ContainerNode2 block in blocks)
		{
			WriteBlock(w, block, null);
		}
		// Used for headers, table cells and text boxes. For example, a cell that ends in a table
		// gets an empty paragraph after it.
		if (blocks.Count == 0 || !(blocks[blocks.Count - 1] is NodeChain))
		{
			w.WriteStartElement("w", "p", W);
			w.WriteEndElement();
		}
	}

	private void WriteBlock(XmlWriter w, ContainerNode2 block, LayoutBlock sectionEnd)
	{
		// Blocks that are neither paragraphs nor tables are not written.
		NodeChain paragraph = block as NodeChain;
		if (paragraph != null)
		{
			WriteParagraph(w, paragraph, sectionEnd);
			return;
		}
		Fc table = block as Fc;
		if (table != null)
		{
			WriteTable(w, table);
		}
	}

	private void WriteSectionProperties(XmlWriter w, LayoutBlock section)
	{
		// igp holds the page margins, in points.
		aZ setup = section.ibv();
		SZ margins = setup.igp();
		w.WriteStartElement("w", "sectPr", W);
		// Headers are numbered and registered here, while the body is being written. That is why
		// Write can list their parts only after WriteDocument.
		foreach (KW header in section.ibx())
		{
			// The name is built from the current count, but it is only used when the header is
			// added, so the numbers stay gapless when other kinds are skipped.
			string part = "header" + (headers.Count + 1).ToString(CultureInfo.InvariantCulture) + ".xml";
			bool isHeader = header.Kind() == JW.HeaderDefault || header.Kind() == JW.HeaderFirst || header.Kind() == JW.HeaderEven;
			if (!isHeader)
			{
				// Kinds other than the three header kinds get no part and no reference.
				continue;
			}
			headers.Add(new KeyValuePair<string, KW>(part, header));
			string id = AddRelationship("header", part, false);
			w.WriteStartElement("w", "headerReference", W);
			// HeaderFirst maps to first and HeaderEven to even; HeaderDefault falls to default.
			w.WriteAttributeString("w", "type", W, header.Kind() == JW.HeaderFirst ? "first" : header.Kind() == JW.HeaderEven ? "even" : "default");
			w.WriteAttributeString("r", "id", R, id);
			w.WriteEndElement();
		}
		// Only Continuous starts a section on the same page; every other start value is written as
		// nextPage.
		Val(w, "type", setup.Start() == Gc.Continuous ? "continuous" : "nextPage");
		w.WriteStartElement("w", "pgSz", W);
		// C is the page width and igz the height. Only a landscape orientation adds the orient
		// attribute.
		w.WriteAttributeString("w", "w", W, Twips(setup.C()));
		w.WriteAttributeString("w", "h", W, Twips(setup.igz()));
		if (setup.Orientation() == VZ.Landscape)
		{
			w.WriteAttributeString("w", "orient", W, "landscape");
		}
		w.WriteEndElement();
		w.WriteStartElement("w", "pgMar", W);
		// Top and bottom are written as they are, even when negative. The other margins are raised
		// to zero at least.
		w.WriteAttributeString("w", "top", W, Twips(margins.D()));
		w.WriteAttributeString("w", "right", W, Twips(Math.Max(0.0, margins.b())));
		w.WriteAttributeString("w", "bottom", W, Twips(margins.Z()));
		w.WriteAttributeString("w", "left", W, Twips(Math.Max(0.0, margins.U())));
		w.WriteAttributeString("w", "header", W, Twips(Math.Max(0.0, margins.y())));
		w.WriteAttributeString("w", "footer", W, Twips(Math.Max(0.0, margins.C())));
		w.WriteAttributeString("w", "gutter", W, Twips(Math.Max(0.0, margins.u())));
		w.WriteEndElement();
		dj columns = setup.igv();
		w.WriteStartElement("w", "cols", W);
		// At least one column is written, even when the collection is empty.
		w.WriteAttributeString("w", "num", W, Math.Max(1, columns.Count).ToString(CultureInfo.InvariantCulture));
		if (columns.Count > 1)
		{
			// With equal widths, only the spacing of the first column is written, and readers
			// divide the width themselves. For example, three equal columns with 36 pt between
			// them give space="720".
			w.WriteAttributeString("w", "equalWidth", W, columns.EqualWidth() ? "1" : "0");
			if (columns.EqualWidth())
			{
				w.WriteAttributeString("w", "space", W, Twips(columns[0].Z()));
			}
			else
			{
				// Unequal columns each get their own width and the space after them.
				for (int i = 0; i < columns.Count; i++)
				{
					w.WriteStartElement("w", "col", W);
					w.WriteAttributeString("w", "w", W, Twips(columns[i].u()));
					w.WriteAttributeString("w", "space", W, Twips(columns[i].Z()));
					w.WriteEndElement();
				}
			}
		}
		w.WriteEndElement();
		w.WriteEndElement();
	}

	// ---- paragraphs and runs ---------------------------------------------------------------

	private void WriteParagraph(XmlWriter w, NodeChain paragraph, LayoutBlock sectionEnd)
	{
		FormContent properties = paragraph.hdc();
		// aQ holds the paragraph's spacing, indents, line rule and alignment, in points.
		aQ spacing = properties.Z();
		// The pPr children below follow the sequence the schema gives: tabs, snapToGrid, spacing,
		// ind, jc, rPr and sectPr.
		w.WriteStartElement("w", "p", W);
		w.WriteStartElement("w", "pPr", W);
		List<ic> tabs = properties.hpu().u().ToList();
		if (tabs.Count > 0)
		{
			w.WriteStartElement("w", "tabs", W);
			foreach (ic stop in tabs)
			{
				w.WriteStartElement("w", "tab", W);
				// Any alignment other than center, right or decimal becomes left.
				w.WriteAttributeString("w", "val", W, stop.Alignment() == Wc.Center ? "center" : stop.Alignment() == Wc.Right ? "right" : stop.Alignment() == Wc.Decimal ? "decimal" : "left");
				w.WriteAttributeString("w", "pos", W, Twips(stop.ivt()));
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}
		// snapToGrid="0" is written only when v is false, so the reader's default stays in force
		// otherwise.
		if (!spacing.v)
		{
			Val(w, "snapToGrid", "0");
		}
		w.WriteStartElement("w", "spacing", W);
		// Negative spacing before or after is written as zero.
		w.WriteAttributeString("w", "before", W, Twips(Math.Max(0.0, spacing.d)));
		w.WriteAttributeString("w", "after", W, Twips(Math.Max(0.0, spacing.O)));
		switch (spacing.D)
		{
			case vZ.Multiple:
				// For a multiple, the value is in 240ths of a line, so 1.5 becomes line="360" with
				// the auto rule.
				w.WriteAttributeString("w", "line", W, N(spacing.b * 240.0));
				w.WriteAttributeString("w", "lineRule", W, "auto");
				break;
			case vZ.AtLeast:
				w.WriteAttributeString("w", "line", W, Twips(spacing.b));
				w.WriteAttributeString("w", "lineRule", W, "atLeast");
				break;
			default:
				// Any rule that is neither multiple nor at-least is written as an exact height in
				// twips.
				w.WriteAttributeString("w", "line", W, Twips(spacing.b));
				w.WriteAttributeString("w", "lineRule", W, "exact");
				break;
		}
		w.WriteEndElement();
		w.WriteStartElement("w", "ind", W);
		w.WriteAttributeString("w", "left", W, Twips(spacing.U));
		w.WriteAttributeString("w", "right", W, Twips(spacing.k));
		// A negative first-line indent is written as a positive hanging indent. For example, E =
		// -18 gives hanging="360".
		if (spacing.E >= 0.0)
		{
			w.WriteAttributeString("w", "firstLine", W, Twips(spacing.E));
		}
		else
		{
			w.WriteAttributeString("w", "hanging", W, Twips(-spacing.E));
		}
		w.WriteEndElement();
		// Justify maps to "both"; any value that is not center, right or justify is written as
		// left.
		Val(w, "jc", spacing.egg == nW.Center ? "center" : spacing.egg == nW.Right ? "right" : spacing.egg == nW.Justify ? "both" : "left");
		// These run properties belong to the paragraph mark itself, not to any run.
		WriteRunProperties(w, paragraph.hdd());
		if (sectionEnd != null)
		{
			WriteSectionProperties(w, sectionEnd);
		}
		w.WriteEndElement();
		// The inline content follows the closed pPr, as siblings inside w:p.
		WriteInlines(w, paragraph.Z());
		w.WriteEndElement();
	}

	private void WriteInlines(XmlWriter w, IEnumerable<NavigableNode> inlines)
	{
		foreach (NavigableNode node in inlines)
		{
			WriteInline(w, node);
		}
	}

	private void WriteInline(XmlWriter w, NavigableNode node)
	{
		Ac run = node as Ac;
		if (run != null)
		{
			w.WriteStartElement("w", "r", W);
			WriteRunProperties(w, run.gpi());
			w.WriteStartElement("w", "t", W);
			// Preserve keeps leading, trailing and repeated spaces in the run text.
			w.WriteAttributeString("xml", "space", null, "preserve");
			w.WriteString(Clean(run.Text()));
			w.WriteEndElement();
			w.WriteEndElement();
			return;
		}
		N8 special = node as N8;
		if (special != null)
		{
			w.WriteStartElement("w", "r", W);
			WriteRunProperties(w, special.hhp());
			// Tab and the three breaks each write their element. Any other kind leaves a run that
			// holds only its properties.
			switch (special.Kind())
			{
				case Tc.Tab:
					w.WriteStartElement("w", "tab", W);
					w.WriteEndElement();
					break;
				case Tc.LineBreak:
					w.WriteStartElement("w", "br", W);
					w.WriteEndElement();
					break;
				case Tc.ColumnBreak:
					w.WriteStartElement("w", "br", W);
					w.WriteAttributeString("w", "type", W, "column");
					w.WriteEndElement();
					break;
				case Tc.PageBreak:
					w.WriteStartElement("w", "br", W);
					w.WriteAttributeString("w", "type", W, "page");
					w.WriteEndElement();
					break;
			}
			w.WriteEndElement();
			return;
		}
		NamedReference start = node as NamedReference;
		// Of several bookmarks with one name, only the one the document's bookmark table holds
		// is written, so names and ids stay unique.
		if (start != null && !ReferenceEquals(document.hqo().Z(start.GetName())?.hlp(), start))
		{
			return;
		}
		if (start != null)
		{
			w.WriteStartElement("w", "bookmarkStart", W);
			// The start and the end ask BookmarkId for the same name, so both get the same id.
			w.WriteAttributeString("w", "id", W, BookmarkId(start.GetName()));
			w.WriteAttributeString("w", "name", W, Clean(start.GetName()));
			w.WriteEndElement();
			return;
		}
		IndexReference end = node as IndexReference;
		// Ends are filtered in the same way, against the end the table holds for that name.
		if (end != null && !ReferenceEquals(document.hqo().Z(end.Z())?.hlq(), end))
		{
			return;
		}
		if (end != null)
		{
			w.WriteStartElement("w", "bookmarkEnd", W);
			w.WriteAttributeString("w", "id", W, BookmarkId(end.Z()));
			w.WriteEndElement();
			return;
		}
		ShapeGroup link = node as ShapeGroup;
		if (link != null)
		{
			w.WriteStartElement("w", "hyperlink", W);
			string target = link.Name();
			// A target starting with # points to a bookmark in this document. A bare # writes a
			// hyperlink without any target.
			if (target.StartsWith("#", StringComparison.Ordinal))
			{
				if (target.Length > 1)
				{
					w.WriteAttributeString("w", "anchor", W, Clean(target.Substring(1)));
				}
			}
			else
			{
				// Any other target becomes an external relationship. Each link adds a new one,
				// even if its target repeats.
				w.WriteAttributeString("r", "id", R, AddRelationship("hyperlink", LinkTarget(target), true));
			}
			if (!string.IsNullOrEmpty(link.Tooltip()))
			{
				w.WriteAttributeString("w", "tooltip", W, Clean(link.Tooltip()));
			}
			// The link's children are written inside the hyperlink element through the same inline
			// path.
			WriteInlines(w, link.Children());
			w.WriteEndElement();
			return;
		}
		DrawableBase shape = node as DrawableBase;
		if (shape != null)
		{
			// A drawing needs a run around it, because w:drawing is only allowed inside w:r.
			w.WriteStartElement("w", "r", W);
			w.WriteStartElement("w", "drawing", W);
			WriteDrawing(w, shape);
			w.WriteEndElement();
			w.WriteEndElement();
		}
	}

	/// <summary>
	/// A relationship target for a link: absolute addresses as URIs, file paths with forward
	/// slashes and escaped characters.
	/// </summary>
	private static string LinkTarget(string target)
	{
		Uri uri;
		// An absolute address goes out in its escaped, normalized form.
		if (Uri.TryCreate(target, UriKind.Absolute, out uri))
		{
			return uri.AbsoluteUri;
		}
		// Otherwise the target is treated as a path: backslashes become slashes and each segment
		// is escaped, so docs\my file.docx becomes docs/my%20file.docx.
		return string.Join("/", target.Replace('\\', '/').Split('/').Select(Uri.EscapeDataString));
	}

	private string BookmarkId(string name)
	{
		int id;
		if (!bookmarkIds.TryGetValue(name, out id))
		{
			// Ids are handed out from 0 in the order names are first asked for, and a name asked
			// for again gets its old id back.
			id = bookmarkIds.Count;
			bookmarkIds.Add(name, id);
		}
		return id.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>Drops the characters that XML 1.0 cannot hold.</summary>
	private static string Clean(string text)
	{
		// The builder is made only on the first character to drop, so text that needs no change is
		// returned as the same string.
		StringBuilder result = null;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			// Allowed: tab, newline, carriage return, the ranges XML 1.0 accepts, and surrogates
			// only as a complete pair. A lone surrogate, U+FFFE and U+FFFF are dropped.
			bool ok = c == '\t' || c == '\n' || c == '\r' || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD)
				|| (char.IsHighSurrogate(c) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
				|| (char.IsLowSurrogate(c) && i > 0 && char.IsHighSurrogate(text[i - 1]));
			if (!ok && result == null)
			{
				// Copies the valid prefix before the first bad character; valid characters after
				// it are appended one by one. For example, "a", U+0001, "b" becomes "ab".
				result = new StringBuilder(text, 0, i, text.Length);
			}
			if (ok && result != null)
			{
				result.Append(c);
			}
		}
		return result == null ? text : result.ToString();
	}

	private static void WriteRunProperties(XmlWriter w, CharFormat holder)
	{
		// The children below follow the rPr order of the schema: rFonts, b, i, strike, vanish,
		// color, spacing, w, position, sz, szCs and u.
		ParagraphFormat f = holder.Z();
		w.WriteStartElement("w", "rPr", W);
		// rFonts is written only when at least one of the four font names is set, and it carries
		// only the names that are set.
		if (f.t != null || f.e != null || f.m != null || f.M != null)
		{
			w.WriteStartElement("w", "rFonts", W);
			if (f.t != null) w.WriteAttributeString("w", "ascii", W, Clean(f.t));
			if (f.e != null) w.WriteAttributeString("w", "hAnsi", W, Clean(f.e));
			if (f.m != null) w.WriteAttributeString("w", "eastAsia", W, Clean(f.m));
			if (f.M != null) w.WriteAttributeString("w", "cs", W, Clean(f.M));
			w.WriteEndElement();
		}
		// Bold and italic are nullable: unset leaves them out, and false writes an explicit 0 that
		// turns off an inherited value.
		if (f.y.HasValue) Val(w, "b", f.y.Value ? "1" : "0");
		if (f.I.HasValue) Val(w, "i", f.I.Value ? "1" : "0");
		if (f.G) Val(w, "strike", "1");
		if (f.H) Val(w, "vanish", "1");
		if (!f.D.IsEmpty) Val(w, "color", f.D.ToHex());
		// Character spacing goes out in twips.
		if (f.P != 0.0) Val(w, "spacing", Twips(f.P));
		// Horizontal scaling in percent is written only when it is not 100 and is positive, and is
		// capped at 600.
		if (f.c != 100 && f.c > 0) Val(w, "w", Math.Min(600, f.c).ToString(CultureInfo.InvariantCulture));
		// The vertical position is in half-points, so a rise of 3 pt gives "6".
		if (f.N != 0.0) Val(w, "position", N(f.N * 2.0));
		if (f.A > 0.0)
		{
			// The size is in half-points for both the normal and the complex-script size, so 11 pt
			// gives "22".
			Val(w, "sz", N(f.A * 2.0));
			Val(w, "szCs", N(f.A * 2.0));
		}
		// Only the Underline value is written, always as a single line, with its own colour when
		// one is set.
		if (f.g == Aj.Underline)
		{
			w.WriteStartElement("w", "u", W);
			w.WriteAttributeString("w", "val", W, "single");
			if (!holder.UnderlineColor().IsEmpty)
			{
				w.WriteAttributeString("w", "color", W, holder.UnderlineColor().ToHex());
			}
			w.WriteEndElement();
		}
		w.WriteEndElement();
	}

	// ---- tables --------------------------------------------------------------------------

	private void WriteTable(XmlWriter w, Fc table)
	{
		TableFormat format = table.gvz();
		List<PathElement> rows = table.gvy().ToList();
		// The grid has as many columns as the widest row, counting each cell's span as at least 1.
		// A table with no rows gets one column.
		int columns = rows.Count == 0 ? 1 : rows.Max(r => r.Z().Sum(c => Math.Max(1, c.ColumnSpan())));
		// Each grid column takes its width from the first cell that covers it. A cell spans its
		// width evenly, so a 200 pt cell over two columns gives 100 pt to each.
		double[] widths = new double[columns];
		foreach (PathElement row in rows)
		{
			int column = 0;
			foreach (ImageElement cell in row.Z())
			{
				int span = Math.Max(1, cell.ColumnSpan());
				for (int k = column; k < column + span && k < columns; k++)
				{
					if (widths[k] == 0.0)
					{
						widths[k] = cell.hzy().Width().Value / span;
					}
				}
				column += span;
			}
		}

		w.WriteStartElement("w", "tbl", W);
		w.WriteStartElement("w", "tblPr", W);
		w.WriteStartElement("w", "tblW", W);
		// The table width is left to the reader through the auto type; the column widths come from
		// the grid below.
		w.WriteAttributeString("w", "w", W, "0");
		w.WriteAttributeString("w", "type", W, "auto");
		w.WriteEndElement();
		// Any alignment other than center or right, justify included, is written as left.
		Val(w, "jc", format.Alignment() == nW.Center ? "center" : format.Alignment() == nW.Right ? "right" : "left");
		w.WriteStartElement("w", "tblInd", W);
		w.WriteAttributeString("w", "w", W, Twips(format.Indent()));
		w.WriteAttributeString("w", "type", W, "dxa");
		w.WriteEndElement();
		w.WriteStartElement("w", "tblLayout", W);
		w.WriteAttributeString("w", "type", W, format.AutoFit() ? "autofit" : "fixed");
		w.WriteEndElement();
		WriteMargins(w, "tblCellMar", format.CellMargins());
		w.WriteEndElement();
		w.WriteStartElement("w", "tblGrid", W);
		foreach (double width in widths)
		{
			w.WriteStartElement("w", "gridCol", W);
			w.WriteAttributeString("w", "w", W, Twips(width));
			w.WriteEndElement();
		}
		w.WriteEndElement();

		// Rows still covered by a cell above, per grid column.
		int[] covered = new int[columns];
		foreach (PathElement row in rows)
		{
			w.WriteStartElement("w", "tr", W);
			RowFormat rowFormat = row.ieu();
			w.WriteStartElement("w", "trPr", W);
			// cantSplit keeps a row on one page when the row does not allow breaking.
			if (!rowFormat.AllowBreak())
			{
				w.WriteStartElement("w", "cantSplit", W);
				w.WriteEndElement();
			}
			// Rows with no positive height get no trHeight. Exact and at-least rules map to their
			// names, and anything else maps to auto.
			if (rowFormat.Height().Height > 0.0)
			{
				w.WriteStartElement("w", "trHeight", W);
				w.WriteAttributeString("w", "val", W, Twips(rowFormat.Height().Height));
				w.WriteAttributeString("w", "hRule", W, rowFormat.Height().Rule == ParagraphAlignment.Exact ? "exact" : rowFormat.Height().Rule == ParagraphAlignment.AtLeast ? "atLeast" : "auto");
				w.WriteEndElement();
			}
			// tblHeader marks a row that readers repeat at the top of each page.
			if (rowFormat.Header())
			{
				w.WriteStartElement("w", "tblHeader", W);
				w.WriteEndElement();
			}
			w.WriteEndElement();
			int column = 0;
			foreach (ImageElement cell in row.Z())
			{
				int span = Math.Max(1, cell.ColumnSpan());
				string merge = null;
				// A cell that starts on a covered column becomes a continuation and uses up one
				// row of cover for each column it spans. The model must still hold a cell there
				// for the merge to line up.
				if (column < columns && covered[column] > 0)
				{
					merge = "continue";
					for (int k = column; k < column + span && k < columns; k++)
					{
						covered[k]--;
					}
				}
				else if (cell.RowSpan() > 1)
				{
					merge = "restart";
					for (int k = column; k < column + span && k < columns; k++)
					{
						covered[k] = cell.RowSpan() - 1;
					}
				}
				WriteCell(w, cell, span, merge);
				column += span;
			}
			w.WriteEndElement();
		}
		w.WriteEndElement();
	}

	private void WriteCell(XmlWriter w, ImageElement cell, int span, string merge)
	{
		CellFormat format = cell.hzy();
		w.WriteStartElement("w", "tc", W);
		w.WriteStartElement("w", "tcPr", W);
		w.WriteStartElement("w", "tcW", W);
		// Percent widths are in fiftieths of a percent, so 25 becomes 1250 with the pct type. All
		// other widths are in twips.
		w.WriteAttributeString("w", "w", W, format.Width().Unit == pj.Percent ? N(format.Width().Value * 50.0) : Twips(format.Width().Value));
		w.WriteAttributeString("w", "type", W, format.Width().Unit == pj.Percent ? "pct" : "dxa");
		w.WriteEndElement();
		if (span > 1)
		{
			Val(w, "gridSpan", span.ToString(CultureInfo.InvariantCulture));
		}
		if (merge != null)
		{
			Val(w, "vMerge", merge);
		}
		// The sides are written in the order top, left, bottom, right. A side without a border is
		// written as nil so that no table border shows through.
		rZ borders = format.hex();
		w.WriteStartElement("w", "tcBorders", W);
		WriteBorder(w, "top", borders.Get(QZ.Top));
		WriteBorder(w, "left", borders.Get(QZ.Left));
		WriteBorder(w, "bottom", borders.Get(QZ.Bottom));
		WriteBorder(w, "right", borders.Get(QZ.Right));
		w.WriteEndElement();
		// Shading is a clear pattern with the colour as fill; empty shading writes nothing.
		if (!format.Shading().IsEmpty)
		{
			w.WriteStartElement("w", "shd", W);
			w.WriteAttributeString("w", "val", W, "clear");
			w.WriteAttributeString("w", "color", W, "auto");
			w.WriteAttributeString("w", "fill", W, format.Shading().ToHex());
			w.WriteEndElement();
		}
		if (format.Margins().HasValue)
		{
			WriteMargins(w, "tcMar", format.Margins().Value);
		}
		if (format.Direction() != xj.Horizontal)
		{
			// TopToBottom maps to tbRl; every other non-horizontal direction maps to btLr.
			Val(w, "textDirection", format.Direction() == xj.TopToBottom ? "tbRl" : "btLr");
		}
		w.WriteEndElement();
		// The cell content goes through WriteBlocks, so every cell ends with a paragraph.
		WriteBlocks(w, cell.hzx());
		w.WriteEndElement();
	}

	private static void WriteBorder(XmlWriter w, string side, rZ.Border border)
	{
		w.WriteStartElement("w", side, W);
		if (border == null)
		{
			w.WriteAttributeString("w", "val", W, "nil");
		}
		else
		{
			w.WriteAttributeString("w", "val", W, border.Style == J8.Dashed ? "dashed" : "single");
			// The width is in eighths of a point and kept within 2 to 96. For example, 0.5 pt
			// gives 4, 0.1 pt rounds up to 2, and 20 pt is held at 96.
			w.WriteAttributeString("w", "sz", W, N(Math.Max(2.0, Math.Min(96.0, border.Width * 8.0))));
			w.WriteAttributeString("w", "space", W, "0");
			// A border without a colour takes the automatic colour.
			w.WriteAttributeString("w", "color", W, border.Color.IsEmpty ? "auto" : border.Color.ToHex());
		}
		w.WriteEndElement();
	}

	private static void WriteMargins(XmlWriter w, string name, PageDirection margins)
	{
		w.WriteStartElement("w", name, W);
		WriteWidth(w, "top", margins.Top);
		WriteWidth(w, "left", margins.Left);
		WriteWidth(w, "bottom", margins.Bottom);
		WriteWidth(w, "right", margins.Right);
		w.WriteEndElement();
	}

	private static void WriteWidth(XmlWriter w, string name, double points)
	{
		w.WriteStartElement("w", name, W);
		w.WriteAttributeString("w", "w", W, Twips(points));
		// Every margin side uses the dxa type, so the value is in twips.
		w.WriteAttributeString("w", "type", W, "dxa");
		w.WriteEndElement();
	}

	// ---- drawings ------------------------------------------------------------------------

	private void WriteDrawing(XmlWriter w, DrawableBase shape)
	{
		// The shape's placement gives its size. Only an Ik placement floats; every other placement
		// is written inline.
		IShapeCommand placement = shape.Container();
		Dimensions size = placement.hll();
		// Taken before the body is written, so the anchor or inline frame and the shape inside
		// share this id.
		int id = ++drawingId;
		Ik floating = placement as Ik;
		if (floating != null)
		{
			w.WriteStartElement("wp", "anchor", WP);
			w.WriteAttributeString("distT", "0");
			w.WriteAttributeString("distB", "0");
			w.WriteAttributeString("distL", "0");
			w.WriteAttributeString("distR", "0");
			w.WriteAttributeString("simplePos", "0");
			// Stacking order above a fixed base. A negative Order counts as zero.
			w.WriteAttributeString("relativeHeight", (251658240L + Math.Max(0, floating.Order())).ToString(CultureInfo.InvariantCulture));
			// The BehindText wrap kind sets behindDoc; any other wrap is written in front of the
			// text.
			w.WriteAttributeString("behindDoc", floating.gzk() == yW.BehindText ? "1" : "0");
			w.WriteAttributeString("locked", "0");
			w.WriteAttributeString("layoutInCell", floating.LayoutInCell() ? "1" : "0");
			w.WriteAttributeString("allowOverlap", floating.AllowOverlap() ? "1" : "0");
			w.WriteStartElement("wp", "simplePos", WP);
			w.WriteAttributeString("x", "0");
			w.WriteAttributeString("y", "0");
			w.WriteEndElement();
			w.WriteStartElement("wp", "positionH", WP);
			// Origins other than margin, column and character are written as page. The offset is
			// turned into EMUs.
			w.WriteAttributeString("relativeFrom", floating.Horizontal().Origin == rW.Margin ? "margin" : floating.Horizontal().Origin == rW.Column ? "column" : floating.Horizontal().Origin == rW.Character ? "character" : "page");
			w.WriteElementString("wp", "posOffset", WP, Emus(floating.Horizontal().Value));
			w.WriteEndElement();
			w.WriteStartElement("wp", "positionV", WP);
			// Vertical origins other than margin, paragraph and line are written as page.
			w.WriteAttributeString("relativeFrom", floating.Vertical().Origin == sj.Margin ? "margin" : floating.Vertical().Origin == sj.Paragraph ? "paragraph" : floating.Vertical().Origin == sj.Line ? "line" : "page");
			w.WriteElementString("wp", "posOffset", WP, Emus(floating.Vertical().Value));
			w.WriteEndElement();
			WriteExtent(w, size);
			// The children follow the order the anchor needs: simplePos, positions, extent,
			// effectExtent, wrap, then docPr. BehindText and any other kind not listed fall to
			// wrapNone.
			switch (floating.gzk())
			{
				case yW.Square:
					w.WriteStartElement("wp", "wrapSquare", WP);
					w.WriteAttributeString("wrapText", "bothSides");
					w.WriteEndElement();
					break;
				case yW.TopAndBottom:
					w.WriteStartElement("wp", "wrapTopAndBottom", WP);
					w.WriteEndElement();
					break;
				default:
					w.WriteStartElement("wp", "wrapNone", WP);
					w.WriteEndElement();
					break;
			}
		}
		else
		{
			w.WriteStartElement("wp", "inline", WP);
			WriteExtent(w, size);
		}
		w.WriteStartElement("wp", "docPr", WP);
		w.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));
		w.WriteAttributeString("name", "Shape " + id.ToString(CultureInfo.InvariantCulture));
		w.WriteEndElement();
		w.WriteStartElement("wp", "cNvGraphicFramePr", WP);
		w.WriteEndElement();
		w.WriteStartElement("a", "graphic", A);
		w.WriteStartElement("a", "graphicData", A);
		// The graphicData URI names the kind of content. Any drawable that is neither Yk nor Sk is
		// cast to Wk, so it must be one.
		if (shape is Yk)
		{
			w.WriteAttributeString("uri", PIC);
			// The top-level shape sits at offset zero, with the placement's size.
			WritePicture(w, (Yk)shape, new PointPosition(0.0, 0.0), size, id);
		}
		else if (shape is Sk)
		{
			w.WriteAttributeString("uri", WPG);
			WriteGroup(w, (Sk)shape, new PointPosition(0.0, 0.0), size, true, id);
		}
		else
		{
			w.WriteAttributeString("uri", WPS);
			WriteShape(w, (Wk)shape, new PointPosition(0.0, 0.0), size, id);
		}
		w.WriteEndElement();
		w.WriteEndElement();
		w.WriteEndElement();
	}

	private static void WriteExtent(XmlWriter w, Dimensions size)
	{
		w.WriteStartElement("wp", "extent", WP);
		// A negative width or height is written as zero.
		w.WriteAttributeString("cx", Emus(Math.Max(0.0, size.u())));
		w.WriteAttributeString("cy", Emus(Math.Max(0.0, size.Z())));
		w.WriteEndElement();
		w.WriteStartElement("wp", "effectExtent", WP);
		w.WriteAttributeString("l", "0");
		w.WriteAttributeString("t", "0");
		w.WriteAttributeString("r", "0");
		w.WriteAttributeString("b", "0");
		w.WriteEndElement();
	}

	private static void WriteTransform(XmlWriter w, DrawableBase shape, PointPosition offset, Dimensions size)
	{
		w.WriteStartElement("a", "xfrm", A);
		if (shape.Rotation() != 0.0)
		{
			// Rotation is in 60000ths of a degree, so 90 degrees gives 5400000.
			w.WriteAttributeString("rot", N(shape.Rotation() * 60000.0));
		}
		// Both sets both flips; the other two set only their own.
		if (shape.Flip() == pk.Horizontal || shape.Flip() == pk.Both)
		{
			w.WriteAttributeString("flipH", "1");
		}
		if (shape.Flip() == pk.Vertical || shape.Flip() == pk.Both)
		{
			w.WriteAttributeString("flipV", "1");
		}
		w.WriteStartElement("a", "off", A);
		w.WriteAttributeString("x", Emus(offset.X));
		w.WriteAttributeString("y", Emus(offset.Y));
		w.WriteEndElement();
		w.WriteStartElement("a", "ext", A);
		w.WriteAttributeString("cx", Emus(Math.Max(0.0, size.u())));
		w.WriteAttributeString("cy", Emus(Math.Max(0.0, size.Z())));
		w.WriteEndElement();
		w.WriteEndElement();
	}

	private static void WriteFill(XmlWriter w, tk fill)
	{
		// An unset fill writes nothing, which leaves the reader's default. A set fill with an
		// empty colour writes noFill, which removes the fill.
		if (!fill.IsSet())
		{
			return;
		}
		if (fill.Color().IsEmpty)
		{
			w.WriteStartElement("a", "noFill", A);
			w.WriteEndElement();
			return;
		}
		w.WriteStartElement("a", "solidFill", A);
		WriteColor(w, fill.Color());
		w.WriteEndElement();
	}

	private static void WriteColor(XmlWriter w, ColorValue color)
	{
		w.WriteStartElement("a", "srgbClr", A);
		w.WriteAttributeString("val", color.ToHex());
		// Alpha is written only below 255, in thousandths of a percent. For example, 128 gives 128
		// × 100000 / 255 ≈ 50196.
		if (color.A < 255)
		{
			w.WriteStartElement("a", "alpha", A);
			w.WriteAttributeString("val", N(color.A * 100000.0 / 255.0));
			w.WriteEndElement();
		}
		w.WriteEndElement();
	}

	private static void WriteOutline(XmlWriter w, hk outline)
	{
		w.WriteStartElement("a", "ln", A);
		w.WriteAttributeString("w", Emus(outline.Width()));
		// Round maps to rnd and Square to sq; any other cap is flat.
		w.WriteAttributeString("cap", outline.Cap() == Nk.Round ? "rnd" : outline.Cap() == Nk.Square ? "sq" : "flat");
		// The line's fill follows the same three cases as WriteFill: unset writes nothing, set but
		// empty writes noFill, and otherwise a solid fill.
		if (outline.Z().IsSet() && outline.Z().Color().IsEmpty)
		{
			w.WriteStartElement("a", "noFill", A);
			w.WriteEndElement();
		}
		else
		{
			WriteFill(w, outline.Z());
		}
		w.WriteStartElement("a", "prstDash", A);
		w.WriteAttributeString("val", outline.Dash() == Hk.Dash ? "dash" : "solid");
		w.WriteEndElement();
		// The children follow the ln order: fill, prstDash, then the join.
		switch (outline.Join())
		{
			case Ak.Round:
				w.WriteStartElement("a", "round", A);
				w.WriteEndElement();
				break;
			case Ak.Bevel:
				w.WriteStartElement("a", "bevel", A);
				w.WriteEndElement();
				break;
			default:
				w.WriteStartElement("a", "miter", A);
				// The miter limit is in thousandths of a percent, so 800000 means 800 percent.
				w.WriteAttributeString("lim", "800000");
				w.WriteEndElement();
				break;
		}
		w.WriteEndElement();
	}

	private static void WriteGeometry(XmlWriter w, Wk shape)
	{
		IReadOnlyList<mk> figures = shape.Resources().Figures();
		// A shape without figures is drawn as a plain rectangle preset.
		if (figures.Count == 0)
		{
			w.WriteStartElement("a", "prstGeom", A);
			w.WriteAttributeString("prst", "rect");
			w.WriteStartElement("a", "avLst", A);
			w.WriteEndElement();
			w.WriteEndElement();
			return;
		}
		w.WriteStartElement("a", "custGeom", A);
		foreach (string name in new[] { "avLst", "gdLst", "ahLst", "cxnLst" })
		{
			w.WriteStartElement("a", name, A);
			w.WriteEndElement();
		}
		// The text area spans the whole shape: r and b name the shape's right and bottom edges.
		w.WriteStartElement("a", "rect", A);
		w.WriteAttributeString("l", "0");
		w.WriteAttributeString("t", "0");
		w.WriteAttributeString("r", "r");
		w.WriteAttributeString("b", "b");
		w.WriteEndElement();
		w.WriteStartElement("a", "pathLst", A);
		foreach (mk figure in figures)
		{
			w.WriteStartElement("a", "path", A);
			// Each path has its own coordinate space of this size, which is stretched to the
			// shape's extent.
			w.WriteAttributeString("w", Emus(Math.Max(0.0, figure.Size().u())));
			w.WriteAttributeString("h", Emus(Math.Max(0.0, figure.Size().Z())));
			for (int i = 0; i < figure.Points().Count; i++)
			{
				// Starts and Points are read in parallel, so Starts must hold at least as many
				// entries as Points. A true entry starts a new subpath at that point.
				w.WriteStartElement("a", figure.Starts()[i] ? "moveTo" : "lnTo", A);
				w.WriteStartElement("a", "pt", A);
				w.WriteAttributeString("x", Emus(figure.Points()[i].X));
				w.WriteAttributeString("y", Emus(figure.Points()[i].Y));
				w.WriteEndElement();
				w.WriteEndElement();
			}
			if (figure.IsClosed())
			{
				w.WriteStartElement("a", "close", A);
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}
		w.WriteEndElement();
		w.WriteEndElement();
	}

	private void WritePicture(XmlWriter w, Yk picture, PointPosition offset, Dimensions size, int id)
	{
		// Each picture gets a new media part, even if its data repeats. The extension, .jpeg or
		// .png, matches a Default in the content types.
		string name = "media/image" + (media.Count + 1).ToString(CultureInfo.InvariantCulture) + (picture.IsJpeg() ? ".jpeg" : ".png");
		media.Add(new KeyValuePair<string, byte[]>(name, picture.Data()));
		string rel = AddRelationship("image", name, false);
		w.WriteStartElement("pic", "pic", PIC);
		w.WriteStartElement("pic", "nvPicPr", PIC);
		w.WriteStartElement("pic", "cNvPr", PIC);
		w.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));
		w.WriteAttributeString("name", "Picture " + id.ToString(CultureInfo.InvariantCulture));
		w.WriteEndElement();
		w.WriteStartElement("pic", "cNvPicPr", PIC);
		w.WriteEndElement();
		w.WriteEndElement();
		w.WriteStartElement("pic", "blipFill", PIC);
		w.WriteStartElement("a", "blip", A);
		w.WriteAttributeString("r", "embed", R, rel);
		w.WriteEndElement();
		w.WriteStartElement("a", "stretch", A);
		w.WriteStartElement("a", "fillRect", A);
		w.WriteEndElement();
		w.WriteEndElement();
		w.WriteEndElement();
		w.WriteStartElement("pic", "spPr", PIC);
		WriteTransform(w, picture, offset, size);
		w.WriteStartElement("a", "prstGeom", A);
		w.WriteAttributeString("prst", "rect");
		w.WriteStartElement("a", "avLst", A);
		w.WriteEndElement();
		w.WriteEndElement();
		// The outline is written only when its fill is set. Otherwise readers draw no line and use
		// their default.
		if (picture.ibd().Z().IsSet())
		{
			WriteOutline(w, picture.ibd());
		}
		w.WriteEndElement();
		w.WriteEndElement();
	}

	private void WriteShape(XmlWriter w, Wk shape, PointPosition offset, Dimensions size, int id)
	{
		ak body = shape.ibe();
		// A shape with blocks in its body is written as a text box.
		bool hasText = body.ihg().Count > 0;
		w.WriteStartElement("wps", "wsp", WPS);
		// A shape at the root of the drawing has its id on docPr. Shapes inside a group,
		// recognized by a non-zero offset or a group parent, get their own cNvPr.
		if (offset.X != 0.0 || offset.Y != 0.0 || shape.gti() is Sk)
		{
			w.WriteStartElement("wps", "cNvPr", WPS);
			w.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("name", "Shape " + id.ToString(CultureInfo.InvariantCulture));
			w.WriteEndElement();
		}
		w.WriteStartElement("wps", "cNvSpPr", WPS);
		if (hasText)
		{
			w.WriteAttributeString("txBox", "1");
		}
		w.WriteEndElement();
		w.WriteStartElement("wps", "spPr", WPS);
		WriteTransform(w, shape, offset, size);
		WriteGeometry(w, shape);
		WriteFill(w, shape.State());
		WriteOutline(w, shape.ibd());
		w.WriteEndElement();
		if (hasText)
		{
			// The text box holds ordinary blocks, written through WriteBlocks so that the content
			// ends with a paragraph.
			w.WriteStartElement("wps", "txbx", WPS);
			w.WriteStartElement("w", "txbxContent", W);
			WriteBlocks(w, body.ihg());
			w.WriteEndElement();
			w.WriteEndElement();
		}
		w.WriteStartElement("wps", "bodyPr", WPS);
		w.WriteAttributeString("rot", "0");
		if (body.Direction() != xj.Horizontal)
		{
			// TopToBottom maps to vert and any other non-horizontal direction maps to vert270.
			w.WriteAttributeString("vert", body.Direction() == xj.TopToBottom ? "vert" : "vert270");
		}
		w.WriteAttributeString("wrap", body.Wrap() ? "square" : "none");
		// The insets go out in EMUs, and the text is always anchored at the top.
		w.WriteAttributeString("lIns", Emus(body.Insets().Left));
		w.WriteAttributeString("tIns", Emus(body.Insets().Top));
		w.WriteAttributeString("rIns", Emus(body.Insets().Right));
		w.WriteAttributeString("bIns", Emus(body.Insets().Bottom));
		w.WriteAttributeString("anchor", "t");
		w.WriteAttributeString("anchorCtr", "0");
		// ResizeShapeToFitText grows the shape and ShrinkTextOnOverflow shrinks the text. Any
		// other value turns autofit off.
		if (body.Fit() == fk.ResizeShapeToFitText)
		{
			w.WriteStartElement("a", "spAutoFit", A);
			w.WriteEndElement();
		}
		else if (body.Fit() == fk.ShrinkTextOnOverflow)
		{
			w.WriteStartElement("a", "normAutofit", A);
			w.WriteEndElement();
		}
		else
		{
			w.WriteStartElement("a", "noAutofit", A);
			w.WriteEndElement();
		}
		w.WriteEndElement();
		w.WriteEndElement();
	}

	private void WriteGroup(XmlWriter w, Sk group, PointPosition offset, Dimensions size, bool root, int id)
	{
		// The top-level group uses wgp without cNvPr, because its id is on docPr. A nested group
		// uses grpSp with its own cNvPr.
		w.WriteStartElement("wpg", root ? "wgp" : "grpSp", WPG);
		if (!root)
		{
			w.WriteStartElement("wpg", "cNvPr", WPG);
			w.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("name", "Group " + id.ToString(CultureInfo.InvariantCulture));
			w.WriteEndElement();
		}
		w.WriteStartElement("wpg", "cNvGrpSpPr", WPG);
		w.WriteEndElement();
		w.WriteStartElement("wpg", "grpSpPr", WPG);
		w.WriteStartElement("a", "xfrm", A);
		if (group.Rotation() != 0.0)
		{
			w.WriteAttributeString("rot", N(group.Rotation() * 60000.0));
		}
		w.WriteStartElement("a", "off", A);
		w.WriteAttributeString("x", Emus(offset.X));
		w.WriteAttributeString("y", Emus(offset.Y));
		w.WriteEndElement();
		w.WriteStartElement("a", "ext", A);
		w.WriteAttributeString("cx", Emus(Math.Max(0.0, size.u())));
		w.WriteAttributeString("cy", Emus(Math.Max(0.0, size.Z())));
		w.WriteEndElement();
		// Children are placed in a space from 0 to Extent, which is stretched onto the group's own
		// size. For example, a group 100 × 50 pt with an Extent of 200 × 100 draws its members at
		// half scale.
		w.WriteStartElement("a", "chOff", A);
		w.WriteAttributeString("x", "0");
		w.WriteAttributeString("y", "0");
		w.WriteEndElement();
		w.WriteStartElement("a", "chExt", A);
		w.WriteAttributeString("cx", Emus(Math.Max(0.0, group.Extent().u())));
		w.WriteAttributeString("cy", Emus(Math.Max(0.0, group.Extent().Z())));
		w.WriteEndElement();
		w.WriteEndElement();
		w.WriteEndElement();
		foreach (DrawableBase member in group.hwx())
		{
			// A member placed by DeferredKind takes its offset inside the group; any other
			// placement puts the member at the origin.
			DeferredKind place = member.Container() as DeferredKind;
			PointPosition at = place != null ? place.Position() : new PointPosition(0.0, 0.0);
			Dimensions memberSize = member.Container().hll();
			// Each member, nested groups included, takes the next drawing id, so ids stay unique
			// throughout the drawing.
			int memberId = ++drawingId;
			if (member is Yk)
			{
				WritePicture(w, (Yk)member, at, memberSize, memberId);
			}
			else if (member is Sk)
			{
				// Nested groups recurse with root set to false, so they are written as grpSp.
				WriteGroup(w, (Sk)member, at, memberSize, false, memberId);
			}
			else
			{
				// As at the top level, any member that is neither Yk nor Sk is cast to Wk.
				WriteShape(w, (Wk)member, at, memberSize, memberId);
			}
		}
		w.WriteEndElement();
	}
}
