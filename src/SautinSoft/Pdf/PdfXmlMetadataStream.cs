using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// Represents a /Metadata XMP stream of a document catalog (/Type /Catalog dictionary) or a PDF page (/Type /Page dictionary).
	/// This class is a /Type /Metadata PDF stream that has /Subype /XML and contains document-level or page-level XML metadata. XML schema of the document is the Extensible Metadata Platform (XMP).
	/// </summary>
	public sealed class PdfXmlMetadataStream : PdfObject, IEnumerable<XElement>
	{
		private const string RdfNamespace = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";

		private readonly Func<PdfDictionary> root_provider;

		internal PdfXmlMetadataStream(Func<PdfDictionary> object_root) { root_provider = object_root; }

		private PdfStream Stream
		{
			get
			{
				// The root is fetched on every access and never cached. Without a root, there is
				// no stream.
				var root = root_provider();
				if (root == null)
					return null;

				return DictionaryChain.GetEntryResolved(root, PdfName.Metadata, true, PdfBasicObjectType.Stream) as PdfStream;
			}
		}

		internal override PdfBasicCollection GetCollection()
		{
			var stream = Stream;
			return stream == null ? null : stream.Dictionary;
		}

		internal override PdfBasicCollection GetBasicCollection()
		{
			var root = root_provider();
			if (root == null)
				return null;

			// add the metadata stream dictionary
			var stream = PdfStream.Create();
			var stream_trailer = stream.Dictionary;
			stream_trailer[PdfName.Type] = PdfName.Metadata;
			stream_trailer[PdfName.Subtype] = PdfName.XML;
			// The root refers to the new stream indirectly. Callers get the stream dictionary and
			// reach the stream through its Stream property.
			root[PdfName.Metadata] = stream.GetIndirectReference(assign_number: true);
			return stream_trailer;
		}

		/// <summary>
		/// Gets the metadata of this object. A /Metadata XMP stream has no metadata of its own.
		/// </summary>
		public override PdfXmlMetadataStream Metadata
		{
			get { return null; }
		}

		/// <summary>
		/// Clears the content of this /Metadata XMP stream and frees all resources.
		/// </summary>
		public void Clear()
		{
			var root = root_provider();
			if (root != null)
				root.Remove(PdfName.Metadata);
		}

		/// <summary>
		/// Determines whether this /Metadata XMP contains a valid XMP document.
		/// </summary>
		/// <returns>true if this /Metadata XMP contains a valid XMP document, otherwise false.</returns>
		public bool IsValid
		{
			get { return TryLoad(Stream) != null; }
		}

		private XElement TryLoad(PdfStream stream)
		{
			// Any load or parse error yields null. IsValid, enumeration and Add all treat that as
			// "no metadata".
			if (stream != null)
				using (var stream_data = stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
					try { return XDocument.Load(stream_data).Root.Descendants(XName.Get("Description", RdfNamespace)).FirstOrDefault(); } catch { }

			return null;
		}

		/// <summary>
		/// Gets the first metadata property with the specified name, or null if no such property is found.
		/// </summary>
		/// <param name="name">The name of the metadata property.</param>
		public XElement this[XName name]
		{
			get { return this.FirstOrDefault(e => e.Name.Equals(name)); }
		}

		/// <summary>
		/// Writes the specified property that uses XMP, see ISO 32000:2018: Part 1 - 14.3.2 "XMP properties".
		/// </summary>
		/// <param name="property">
		/// The "XML element" of the XMP standard containing a property name and its value.
		/// </param>
		/// <exception cref="System.ArgumentNullException"><paramref name="property"/> is null.</exception>
		public void Add(XElement property)
		{
			if (property == null)
				throw new ArgumentNullException("property");

			// open the metadata stream dictionary
			var stream = Stream;
			var rdf_xml_element = TryLoad(stream);
			// When the stream is missing or cannot be parsed, a fresh XMP template replaces it, so
			// any unparsable data already in the stream is overwritten on save.
			if (rdf_xml_element == null)
			{
				// add the metadata stream dictionary
				if (stream == null)
					stream = (GetBasicCollection() as PdfDictionary).Stream;

				// get an XMP template
				var xmp_document = XDocument.Parse(
					"<x:xmpmeta xmlns:x=\"adobe:ns:meta/\" x:xmptk=\"Sautinsoft PDF Editor\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"><rdf:Description rdf:about=\"\" xmlns:pdf=\"http://ns.adobe.com/pdf/1.3/\"></rdf:Description></rdf:RDF></x:xmpmeta>");
				// No XML declaration is kept, which matches OmitXmlDeclaration in the writer
				// settings.
				xmp_document.Declaration = null;
				rdf_xml_element = xmp_document.Root.Descendants(XName.Get("Description", RdfNamespace)).FirstOrDefault();
			}

			// add a new property
			var property_collection = new XElement(XName.Get("Seq", RdfNamespace));
			// Each property gets its own rdf:Seq with an empty rdf:about, because enumeration,
			// lookup and Remove only see children of Seq elements under the Description.
			property_collection.SetAttributeValue(XName.Get("about", RdfNamespace), string.Empty);
			property_collection.Add(property);
			// The whole loaded document is written back below, not just the new property.
			rdf_xml_element.Add(property_collection);

			// save change to a stream
			using (var stream_data = stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
			{
				var xml_settings = new XmlWriterSettings() {
					OmitXmlDeclaration = true,
					Indent = true,
					Encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false) };
				using (var xml_writer = XmlWriter.Create(stream_data, xml_settings))
					rdf_xml_element.Document.Save(xml_writer);

				stream_data.WriteByte((byte)'\n'); // preserve a non-significant delimiter at the end of the data per PDF spec
			}
		}

		/// <summary>
		/// Removes the specified metadata property from the /Metadata XMP stream. This method also removes an empty XMP "Seq" element from the collection.
		/// </summary>
		/// <returns>true is the specified element is removed; false if <paramref name="name"/> is null or no XMP metadata corresponding to the specified element found in the metadata stream.</returns>
		public bool Remove(XName name)
		{
			// get element
			if (name == null)
				return false;
			// Only the first match is removed; duplicates added by repeated Add calls stay until
			// Remove is called again.
			var element_to_remove = this.FirstOrDefault(e => e.Name.Equals(name));
			if (element_to_remove == null)
				return false;

			// remove
			var xml_document = element_to_remove.Document;
			var xml_parent = element_to_remove.Parent;
			element_to_remove.Remove();
			// This drops a Seq left without children, so it keeps the one-property-per-Seq layout
			// that Add builds.
			if (!xml_parent.HasElements)
				xml_parent.Remove();

			// save change to a stream
			var stream = Stream;
			// Saves the document the element was loaded from, so every remaining property is
			// rewritten.
			using (var stream_data = stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
			{
				var xml_settings = new XmlWriterSettings()
				{
					OmitXmlDeclaration = true,
					Indent = true,
					Encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false)
				};
				using (var xml_writer = XmlWriter.Create(stream_data, xml_settings))
					xml_document.Save(xml_writer);

				stream_data.WriteByte((byte)'\n'); // preserve a non-significant delimiter at the end of the data per PDF spec
			}

			return true;
		}

		/// <summary>
		/// Gets the number of metadata properties found in the /Metadata XMP stream.
		/// </summary>
		public int Count
		{
			// Every call parses the stream again.
			get { return Enumerable.Count(this); }
		}

		IEnumerator<XElement> IEnumerable<XElement>.GetEnumerator()
		{
			// Each enumeration reparses the stream, so the yielded elements belong to a new
			// document every time. Editing them never changes the stored data unless Add or Remove
			// saves it.
			var rdf_xml_element = TryLoad(Stream);
			if (rdf_xml_element != null)
				foreach (var element in rdf_xml_element.Elements(XName.Get("Seq", RdfNamespace)).SelectMany(seq => seq.Elements()))
					yield return element;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return (this as IEnumerable<XElement>).GetEnumerator();
		}

		/// <summary>
		/// Allows to read or change a string value that this /Metadata XMP stream contains. This is to read, write or clear a raw XMP data. For help on XMP, see https://helpx.adobe.com/enterprise/using/extensible-metadata-pages.html
		/// </summary>
		public string Value
		{
			get
			{
				var stream = Stream;
				byte[] data;
				string result;
				if (stream != null)
					using (var stream_data = stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
					{
						data = new byte[stream_data.Length];
						stream_data.Read(data, 0, data.Length);
						// Invalid UTF-8 bytes are replaced instead of throwing.
						result = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: false).GetString(data);
					}
				else
					return null;

				return result;
			}

			set
			{
				// Null or empty text removes the /Metadata entry instead of leaving an empty
				// stream.
				if (string.IsNullOrEmpty(value))
				{
					Clear();
					return;
				}

				var metadata_stream = Stream;
				if (metadata_stream == null)
					metadata_stream = (GetBasicCollection() as PdfDictionary).Stream; // add the metadata stream if it is missing

				using (var stream_data = metadata_stream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
				{
					var value_buffer = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false).GetBytes(value);
					stream_data.Write(value_buffer, 0, value_buffer.Length);
				}
			}
		}
	}
}
