using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SautinSoft.Document;

/// <summary>
/// A word-processing document: sections (Z), document properties (hqq), default paragraph
/// properties (hql), settings (hqr), the fonts it names (hqz), its bookmarks (hqo), commented
/// ranges (hqp) and node attachments (hqv). Save writes it as an Office Open XML package.
/// </summary>
internal sealed class DocumentModel : Document2
{
	/// <summary>The licence text handed to PdfDocument.SetLicense, shared by all documents.</summary>
	internal static string U { get; set; }

	private readonly Sections sections;
	private readonly Properties properties = new Properties();
	private readonly FormContent paragraphDefaults = new FormContent();
	private readonly Settings settings = new Settings();
	private readonly FontTable fonts = new FontTable();
	private readonly Bookmarks bookmarks = new Bookmarks();
	private readonly List<ResourceReference> ranges = new List<ResourceReference>();
	private readonly Attachments attachments = new Attachments();
	private readonly ElementStyle defaults = new ElementStyle();

	public DocumentModel()
		: base(null)
	{
		SetDocument(this);
		sections = new Sections(this);
	}

	public new Sections Z() { return sections; }
	public Properties hqq() { return properties; }
	public FormContent hql() { return paragraphDefaults; }
	public Settings hqr() { return settings; }
	public FontTable hqz() { return fonts; }
	public Bookmarks hqo() { return bookmarks; }
	public List<ResourceReference> hqp() { return ranges; }
	public Attachments hqv() { return attachments; }
	public ElementStyle hqk() { return defaults; }

	/// <summary>The document-level value of a style property, or the type's default.</summary>
	public T y<T>(NodeBase2 style, ResolveFunc<T> resolver, object[] args)
	{
		T value;
		return defaults.W8Fgu(style, resolver, out value, args) ? value : default(T);
	}

	/// <summary>Writes the document to the stream as a .docx package.</summary>
	public void Save(Stream stream, FileSaveOptions options)
	{
		if (stream == null)
		{
			throw new ArgumentNullException(nameof(stream));
		}
		new DocxWriter(this).Write(stream);
	}

	public override Category GetElementKind() { return Category.Document; }

	protected override Document2 CloneElement(bool deep)
	{
		DocumentModel copy = new DocumentModel();
		foreach (KeyValuePair<BuiltInDocumentProperty, string> entry in properties.Z().Entries())
		{
			copy.properties.Z()[entry.Key] = entry.Value;
		}
		copy.paragraphDefaults.Z(paragraphDefaults.Z());
		copy.settings.u(settings.CompatibilityMode());
		if (deep)
		{
			CloneContext context = new CloneContext(copy);
			foreach (LayoutBlock section in sections)
			{
				copy.sections.Add((LayoutBlock)section.CloneWithContext(context, true));
			}
		}
		return copy;
	}

	internal sealed class Sections : ItemCollection<LayoutBlock>
	{
		internal Sections(Document2 owner)
			: base(owner, Category.Section)
		{
		}
	}

	/// <summary>The built-in properties (Z), read as null when unset.</summary>
	internal sealed class Properties
	{
		private readonly PropertyTable table = new PropertyTable();

		public PropertyTable Z() { return table; }
	}

	internal sealed class PropertyTable
	{
		private readonly Dictionary<BuiltInDocumentProperty, string> values = new Dictionary<BuiltInDocumentProperty, string>();

		public string this[BuiltInDocumentProperty key]
		{
			get
			{
				string value;
				return values.TryGetValue(key, out value) ? value : null;
			}
			set
			{
				if (value == null)
				{
					values.Remove(key);
				}
				else
				{
					values[key] = value;
				}
			}
		}

		public IEnumerable<KeyValuePair<BuiltInDocumentProperty, string>> Entries() { return values.ToList(); }
	}

	/// <summary>Document settings: the compatibility mode the document asks for (u).</summary>
	internal sealed class Settings
	{
		private int compatibilityMode = 15;

		public int CompatibilityMode() { return compatibilityMode; }
		public void u(int value) { compatibilityMode = value; }
	}

	/// <summary>The font families the document uses or embeds, by name.</summary>
	internal sealed class FontTable
	{
		private readonly Dictionary<string, IW> families = new Dictionary<string, IW>(StringComparer.OrdinalIgnoreCase);

		public bool ins(string name) { return name != null && families.ContainsKey(name); }

		public IW this[string name]
		{
			get
			{
				IW family;
				return families.TryGetValue(name, out family) ? family : null;
			}
			set { families[name] = value; }
		}

		public IEnumerable<IW> Families() { return families.Values; }
	}

	/// <summary>The bookmarks of the document.</summary>
	internal sealed class Bookmarks : Collection<ResourceEntry2>
	{
		/// <summary>The bookmark of that name, or null.</summary>
		public ResourceEntry2 Z(string name)
		{
			return this.FirstOrDefault(b => b.Name() == name);
		}

		/// <summary>A name like the given one that no bookmark uses yet.</summary>
		public string gwi(string name)
		{
			if (Z(name) == null)
			{
				return name;
			}
			int index = 1;
			while (Z(name + "_" + index) != null)
			{
				index++;
			}
			return name + "_" + index;
		}
	}

	/// <summary>The attachments of the document's inline nodes.</summary>
	internal sealed class Attachments
	{
		private readonly List<Attachment2> items = new List<Attachment2>();

		public void Z(Attachment2 item) { items.Add(item); }
		public void u(Attachment2 item) { items.Remove(item); }
		public int Count => items.Count;
	}
}
