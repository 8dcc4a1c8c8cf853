using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

/// <summary>
/// A TrueType or OpenType font program, read from a file, a resource or a PDF stream. Names and
/// metrics are read from the sfnt tables when the font is created; the program bytes are read
/// again on the first request for glyphs, widths or the data, and then kept. Metrics are fractions
/// of the em square.
/// </summary>
internal sealed class FontDescriptor3
{
	private readonly Func<Stream> opener;
	private readonly Uri location;
	private byte[] data;
	private Dictionary<string, (int Offset, int Length)> tables;
	private bool builtIn;

	private string familyName = string.Empty, fullName = string.Empty, postScriptName = string.Empty, uniqueName = string.Empty;
	private int unitsPerEm = 1000, weightClass = 400, widthClass = 5, styleClass, fsType;
	private double ascent = 0.8, descent = -0.2, lineGap, capHeight, italicAngle;
	private double[] bbox = new double[4];
	private bool fixedPitch, serif, cff, glyphNames;
	private readonly Dictionary<(int, int), ItemSource> cmaps = new Dictionary<(int, int), ItemSource>();
	private readonly HashSet<(int, int)> cmapIds = new HashSet<(int, int)>();
	private double[] advances;

	private FontDescriptor3(Func<Stream> opener, Uri location, byte[] data)
	{
		this.opener = opener;
		this.location = location;
		this.data = data;
		this.ReadTables();
	}

	#region Creation

	/// <summary>
	/// Reads a program through a stream factory. Returns null when the factory gives no stream or
	/// the data is not a readable sfnt font. With keepData the bytes stay loaded.
	/// </summary>
	public static FontDescriptor3 Create(Func<Stream> opener, Uri location, bool keepData)
	{
		byte[] bytes;
		using (Stream stream = opener())
		{
			if (stream == null)
				return null;
			bytes = ReadAll(stream);
		}
		if (!IsSfnt(bytes))
			return null;
		FontDescriptor3 font;
		try
		{
			font = new FontDescriptor3(opener, location, bytes);
		}
		catch (IndexOutOfRangeException)
		{
			return null;
		}
		if (!keepData)
			font.data = null;
		return font;
	}

	public static FontDescriptor3 Z(Func<Stream> opener, Uri location, bool keepData)
	{
		return Create(opener, location, keepData);
	}

	public static FontDescriptor3 Z(Stream stream, Uri location, bool keepData)
	{
		byte[] bytes = stream == null ? null : ReadAll(stream);
		return bytes == null ? null : Create(() => new MemoryStream(bytes, false), location, keepData);
	}

	/// <summary>
	/// Every font file in a directory (and, when recursive, its subdirectories), in a zip archive,
	/// or a single font file. Files that cannot be read are skipped.
	/// </summary>
	public static IEnumerable<FontDescriptor3> Create(string path, bool recursive)
	{
		if (File.Exists(path) && string.Equals(Path.GetExtension(path), ".zip", StringComparison.OrdinalIgnoreCase))
		{
			foreach (FontDescriptor3 font in FromArchive(path))
				yield return font;
			yield break;
		}
		IEnumerable<string> files;
		if (File.Exists(path))
			files = new[] { path };
		else if (Directory.Exists(path))
			files = SafeEnumerate(path, recursive);
		else
			files = Enumerable.Empty<string>();
		foreach (string file in files)
		{
			if (!IsFontFile(file))
				continue;
			FontDescriptor3 font = null;
			try
			{
				string f = file;
				font = Create(() => File.OpenRead(f), new Uri(Path.GetFullPath(f)), false);
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
			catch (ArgumentException) { }
			if (font != null)
				yield return font;
		}
	}

	public static IEnumerable<FontDescriptor3> FromFileSystem(string path, bool recursive)
	{
		return Create(path, recursive);
	}

	private static bool IsFontFile(string name)
	{
		string ext = Path.GetExtension(name).ToLowerInvariant();
		return ext == ".ttf" || ext == ".otf";
	}

	private static IEnumerable<FontDescriptor3> FromArchive(string path)
	{
		List<string> names;
		using (ZipArchive archive = ZipFile.OpenRead(path))
			names = archive.Entries.Where(e => IsFontFile(e.FullName)).Select(e => e.FullName).ToList();
		foreach (string name in names)
		{
			FontDescriptor3 font = Create(() =>
			{
				using (ZipArchive archive = ZipFile.OpenRead(path))
				using (Stream entry = archive.GetEntry(name).Open())
					return new MemoryStream(ReadAll(entry), false);
			}, null, false);
			if (font != null)
				yield return font;
		}
	}

	/// <summary>
	/// Font programs stored as manifest resources of an assembly, under the given location.
	/// </summary>
	public static IEnumerable<FontDescriptor3> FromDotNet(string assemblyName, string location)
	{
		Assembly assembly = Assembly.Load(new AssemblyName(assemblyName));
		string prefix = (location ?? string.Empty).Replace('/', '.').Replace('\\', '.').Trim('.');
		foreach (string name in assembly.GetManifestResourceNames())
		{
			if (prefix.Length != 0 && name.IndexOf(prefix, StringComparison.OrdinalIgnoreCase) < 0)
				continue;
			if (!IsFontFile(name))
				continue;
			string n = name;
			FontDescriptor3 font = Create(() => assembly.GetManifestResourceStream(n), null, false);
			if (font != null)
				yield return font;
		}
	}

	private static IEnumerable<string> SafeEnumerate(string dir, bool recursive)
	{
		string[] files;
		string[] dirs;
		try
		{
			files = Directory.GetFiles(dir);
			dirs = recursive ? Directory.GetDirectories(dir) : Array.Empty<string>();
		}
		catch (IOException) { yield break; }
		catch (UnauthorizedAccessException) { yield break; }
		foreach (string f in files)
			yield return f;
		foreach (string d in dirs)
			foreach (string f in SafeEnumerate(d, true))
				yield return f;
	}

	private static byte[] ReadAll(Stream stream)
	{
		using (var ms = new MemoryStream())
		{
			stream.CopyTo(ms);
			return ms.ToArray();
		}
	}

	private static bool IsSfnt(byte[] b)
	{
		if (b.Length < 12)
			return false;
		uint tag = (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
		return tag == 0x00010000 || tag == 0x4F54544F || tag == 0x74727565;
	}

	#endregion

	#region Table reading

	private byte[] Data()
	{
		if (this.data == null)
		{
			using (Stream stream = this.opener())
				this.data = ReadAll(stream);
		}
		return this.data;
	}

	private int U16(int o) => this.Data()[o] << 8 | this.Data()[o + 1];
	private int S16(int o) => (short)this.U16(o);
	private int S32(int o) => this.U16(o) << 16 | this.U16(o + 2);

	private int Table(string tag, out int length)
	{
		if (this.tables.TryGetValue(tag, out var t))
		{
			length = t.Length;
			return t.Offset;
		}
		length = 0;
		return -1;
	}

	private void ReadTables()
	{
		byte[] b = this.Data();
		this.tables = new Dictionary<string, (int, int)>();
		int count = this.U16(4);
		for (int i = 0; i < count; i++)
		{
			int rec = 12 + i * 16;
			string tag = Encoding.ASCII.GetString(b, rec, 4);
			int offset = this.S32(rec + 8), length = this.S32(rec + 12);
			if (offset >= 0 && length >= 0 && offset + length <= b.Length)
				this.tables[tag] = (offset, length);
		}
		this.cff = this.tables.ContainsKey("CFF ") || this.tables.ContainsKey("CFF2");
		int o = this.Table("head", out _);
		if (o >= 0)
		{
			this.unitsPerEm = Math.Max(16, this.U16(o + 18));
			this.bbox = new double[] { this.Em(this.S16(o + 36)), this.Em(this.S16(o + 38)), this.Em(this.S16(o + 40)), this.Em(this.S16(o + 42)) };
			int macStyle = this.U16(o + 44);
			if ((macStyle & 2) != 0)
				this.styleClass = 1;
			if ((macStyle & 1) != 0)
				this.weightClass = 700;
		}
		o = this.Table("hhea", out _);
		if (o >= 0)
		{
			this.ascent = this.Em(this.S16(o + 4));
			this.descent = this.Em(this.S16(o + 6));
			this.lineGap = this.Em(this.S16(o + 8));
		}
		o = this.Table("OS/2", out int osLength);
		if (o >= 0 && osLength >= 68)
		{
			this.weightClass = this.U16(o + 4);
			this.widthClass = this.U16(o + 6);
			this.fsType = this.U16(o + 8);
			int familyType = b[o + 32], serifStyle = b[o + 33];
			this.serif = familyType == 2 && serifStyle != 0 && serifStyle != 1 && serifStyle < 11;
			int fsSelection = this.U16(o + 62);
			this.styleClass = (fsSelection & 0x200) != 0 ? 2 : (fsSelection & 1) != 0 ? 1 : 0;
			if (osLength >= 90)
				this.capHeight = this.Em(this.S16(o + 88));
		}
		if (this.capHeight == 0)
			this.capHeight = this.ascent;
		o = this.Table("post", out _);
		if (o >= 0)
		{
			this.italicAngle = this.S32(o + 4) / 65536.0;
			this.fixedPitch = this.S32(o + 12) != 0;
			this.glyphNames = this.S32(o) == 0x00020000;
		}
		this.ReadNames();
		o = this.Table("cmap", out _);
		if (o >= 0)
		{
			for (int i = 0, count2 = this.U16(o + 2); i < count2; i++)
				this.cmapIds.Add((this.U16(o + 4 + i * 8), this.U16(o + 6 + i * 8)));
		}
	}

	private double Em(int value) => value / (double)this.unitsPerEm;

	private void ReadNames()
	{
		int o = this.Table("name", out _);
		if (o < 0)
			return;
		int count = this.U16(o + 2), strings = o + this.U16(o + 4);
		var found = new Dictionary<int, (int Rank, string Value)>();
		for (int i = 0; i < count; i++)
		{
			int r = o + 6 + i * 12;
			int platform = this.U16(r), encoding = this.U16(r + 2), language = this.U16(r + 4), id = this.U16(r + 6);
			if (id != 1 && id != 3 && id != 4 && id != 6 && id != 16)
				continue;
			int length = this.U16(r + 8), offset = strings + this.U16(r + 10);
			if (offset + length > this.data.Length)
				continue;
			string value;
			int rank;
			if (platform == 3 || platform == 0)
			{
				value = Encoding.BigEndianUnicode.GetString(this.data, offset, length);
				rank = platform == 3 && language == 0x409 ? 3 : 2;
			}
			else if (platform == 1 && encoding == 0)
			{
				value = Encoding.Latin1.GetString(this.data, offset, length);
				rank = 1;
			}
			else
				continue;
			if (!found.TryGetValue(id, out var current) || current.Rank < rank)
				found[id] = (rank, value.Trim('\0', ' '));
		}
		string Get(int id) => found.TryGetValue(id, out var v) ? v.Value : string.Empty;
		this.familyName = Get(16).Length != 0 ? Get(16) : Get(1);
		this.fullName = Get(4);
		this.postScriptName = Get(6).Replace(" ", string.Empty);
		this.uniqueName = Get(3);
		if (this.postScriptName.Length == 0)
			this.postScriptName = this.fullName.Replace(" ", string.Empty);
	}

	/// <summary>
	/// Reads a cmap subtable (formats 0, 4, 6 and 12) into a code to glyph map.
	/// </summary>
	private ItemSource ReadCmap(int platform, int encoding)
	{
		int o = this.Table("cmap", out _);
		if (o < 0)
			return null;
		int count = this.U16(o + 2);
		for (int i = 0; i < count; i++)
		{
			int r = o + 4 + i * 8;
			if (this.U16(r) != platform || this.U16(r + 2) != encoding)
				continue;
			int s = o + this.S32(r + 4);
			var map = new ItemSource();
			switch (this.U16(s))
			{
				case 0:
					for (int c = 0; c < 256; c++)
						if (this.data[s + 6 + c] != 0)
							map[c] = this.data[s + 6 + c];
					break;
				case 4:
				{
					int segX2 = this.U16(s + 6);
					int ends = s + 14, starts = ends + segX2 + 2, deltas = starts + segX2, ranges = deltas + segX2;
					for (int g = 0; g < segX2; g += 2)
					{
						int end = this.U16(ends + g), start = this.U16(starts + g), delta = this.S16(deltas + g), range = this.U16(ranges + g);
						for (int c = start; c <= end && c != 0xFFFF; c++)
						{
							int glyph;
							if (range == 0)
								glyph = (c + delta) & 0xFFFF;
							else
							{
								int at = ranges + g + range + (c - start) * 2;
								glyph = at + 1 < this.data.Length ? this.U16(at) : 0;
								if (glyph != 0)
									glyph = (glyph + delta) & 0xFFFF;
							}
							if (glyph != 0)
								map[c] = glyph;
						}
					}
					break;
				}
				case 6:
				{
					int first = this.U16(s + 6), n = this.U16(s + 8);
					for (int c = 0; c < n; c++)
						if (this.U16(s + 10 + c * 2) != 0)
							map[first + c] = this.U16(s + 10 + c * 2);
					break;
				}
				case 12:
				{
					int groups = this.S32(s + 12);
					for (int g = 0; g < groups; g++)
					{
						int start = this.S32(s + 16 + g * 12), end = this.S32(s + 20 + g * 12), glyph = this.S32(s + 24 + g * 12);
						for (int c = start; c <= end && c <= 0x10FFFF; c++)
							map[c] = glyph + (c - start);
					}
					break;
				}
				default:
					return null;
			}
			return map;
		}
		return null;
	}

	private double[] Advances()
	{
		if (this.advances == null)
		{
			int hhea = this.Table("hhea", out _), hmtx = this.Table("hmtx", out int hmtxLength), maxp = this.Table("maxp", out _);
			int glyphs = maxp >= 0 ? this.U16(maxp + 4) : 0;
			int metrics = hhea >= 0 ? this.U16(hhea + 34) : 0;
			var result = new double[Math.Max(glyphs, metrics)];
			double last = 0;
			for (int i = 0; i < result.Length; i++)
			{
				if (i < metrics && hmtx >= 0 && i * 4 + 2 <= hmtxLength)
					last = this.Em(this.U16(hmtx + i * 4));
				result[i] = last;
			}
			this.advances = result;
		}
		return this.advances;
	}

	#endregion

	#region Names and classes

	public string GetFamilyName() => this.familyName;
	public string GetFamily() => this.familyName;
	public string GetFullName() => this.fullName;
	public string GetPostScriptName() => this.postScriptName;
	public string y() => this.postScriptName;
	public string GetUniqueName() => this.uniqueName;
	public int GetWeightClass() => this.weightClass;
	public int GetWidthClass() => this.widthClass;

	/// <summary>0 upright, 1 italic, 2 oblique.</summary>
	public int GetStyleClass() => this.styleClass;

	public bool IsFixedPitch() => this.fixedPitch;
	public bool IsSerif() => this.serif;

	/// <summary>A font whose only character map is the (3,0) symbol map.</summary>
	public bool IsSymbolic() => this.cmapIds.Contains((3, 0)) && !this.cmapIds.Contains((3, 1)) && !this.cmapIds.Contains((3, 10));

	public bool HasGlyphNames() => this.glyphNames;

	/// <summary>The outlines are CFF, so the program is stored as OpenType (FontFile3).</summary>
	public bool IsOpenType() => this.cff;
	public bool jdf() => this.cff;

	/// <summary>Embedding is allowed unless the OS/2 fsType says restricted-licence only.</summary>
	public bool CanEmbed() => (this.fsType & 0x000F) != 0x0002;

	public string u() => this.familyName;
	public bool jdh() => this.weightClass >= 600;
	public bool jdj() => this.styleClass != 0;
	public bool jcj() => this.fixedPitch;

	/// <summary>The font has a Unicode character map.</summary>
	public bool jdk() => this.Z() != null;

	public bool IsBuiltIn() => this.builtIn;
	public void SetBuiltIn(bool value) => this.builtIn = value;
	public Uri jci() => this.location;

	#endregion

	#region Metrics

	public double GetAscent() => this.ascent;
	public double GetDescent() => this.descent;
	public double GetCapHeight() => this.capHeight;

	/// <summary>Line spacing: ascent plus descent depth plus line gap.</summary>
	public double X() => this.ascent - this.descent + this.lineGap;
	public double GetItalicAngle() => this.italicAngle;

	/// <summary>Estimated from the weight class: 400 gives 0.088, 700 gives 0.136.</summary>
	public double GetStemV() => (50 + Math.Pow(this.weightClass / 65.0, 2)) / 1000.0;

	/// <summary>xMin, yMin, xMax, yMax.</summary>
	public double[] GetBoundingBox() => (double[])this.bbox.Clone();

	/// <summary>Advance width of a glyph, or null for a glyph the font does not have.</summary>
	public double? GetAdvanceWidth(int glyph)
	{
		double[] a = this.Advances();
		return glyph >= 0 && glyph < a.Length ? a[glyph] : (double?)null;
	}

	/// <summary>Advance width of the glyph of a code point, or null when the font has none.</summary>
	public double? u(int codePoint)
	{
		int? glyph = this.Z(codePoint);
		return glyph.HasValue ? this.GetAdvanceWidth(glyph.Value) : null;
	}

	/// <summary>sfnt glyphs sit on the baseline of the em square, so there is no shift.</summary>
	public double GetBaselineShift() => 0.0;

	public double GetDescentLine() => this.descent;

	public double? jdn(int glyph) => this.GetAdvanceWidth(glyph);
	public double? GetGlyphWidth(int glyph) => this.GetAdvanceWidth(glyph);

	/// <summary>The width of glyph <paramref name="glyph"/>, used as the default width.</summary>
	public double? GetScaleFactor(int glyph) => this.GetAdvanceWidth(glyph);

	#endregion

	#region Character maps

	/// <summary>
	/// The map of a cmap subtable, read on first use and then kept. The lock guards the cache:
	/// one font object is shared by every document that uses it (a standard face, a catalog font),
	/// and documents may be handled on several threads at once.
	/// </summary>
	public ItemSource GetCMap(int platform, int encoding)
	{
		if (!this.cmapIds.Contains((platform, encoding)))
			return null;
		lock (this.cmaps)
		{
			if (!this.cmaps.TryGetValue((platform, encoding), out ItemSource map))
				this.cmaps[(platform, encoding)] = map = this.ReadCmap(platform, encoding);
			return map;
		}
	}

	public ItemSource FindCmap(int platform, int encoding) => this.GetCMap(platform, encoding);
	public ItemSource Z(int platform, int encoding) => this.GetCMap(platform, encoding);

	/// <summary>The Unicode map: (3,10), (3,1), (0,3), then the symbol map.</summary>
	public ItemSource Z()
	{
		return this.GetCMap(3, 10) ?? this.GetCMap(3, 1) ?? this.GetCMap(0, 3) ?? this.GetCMap(0, 4) ?? this.GetCMap(3, 0);
	}

	/// <summary>
	/// The glyph for a code point, or null. Symbol fonts also answer codes in the F000 page.
	/// </summary>
	public int? Z(int codePoint)
	{
		ItemSource map = this.Z();
		if (map == null)
			return null;
		if (map.TryGetGlyph(codePoint, out int glyph) || (codePoint < 0x100 && map.TryGetGlyph(0xF000 + codePoint, out glyph)))
			return glyph;
		return null;
	}

	/// <summary>
	/// The program to embed for the given glyphs: a TrueType program keeps every table and glyph id
	/// but only the outlines of these glyphs, glyph 0 and the parts of composite glyphs. CFF
	/// programs are kept whole.
	/// </summary>
	public FontDescriptor3 Z(HashSet<int> glyphs)
	{
		int head = this.Table("head", out _), maxp = this.Table("maxp", out _);
		int loca = this.Table("loca", out _), glyf = this.Table("glyf", out int glyfLength);
		if (this.cff || head < 0 || maxp < 0 || loca < 0 || glyf < 0)
			return this;
		int count = this.U16(maxp + 4);
		bool longOffsets = this.S16(head + 50) != 0;
		int Offset(int glyph) => longOffsets ? this.S32(loca + glyph * 4) : this.U16(loca + glyph * 2) * 2;
		var keep = new HashSet<int> { 0 };
		var pending = new Stack<int>(glyphs.Where(g => g >= 0 && g < count));
		while (pending.Count != 0)
		{
			int glyph = pending.Pop();
			if (!keep.Add(glyph) && glyph != 0)
				continue;
			int start = glyf + Offset(glyph), end = glyf + Offset(glyph + 1);
			if (end - start < 10 || this.S16(start) >= 0)
				continue;
			// A composite glyph: each component names another glyph.
			int at = start + 10, flags;
			do
			{
				flags = this.U16(at);
				int component = this.U16(at + 2);
				if (component < count && !keep.Contains(component))
					pending.Push(component);
				at += 4 + ((flags & 1) != 0 ? 4 : 2) + ((flags & 8) != 0 ? 2 : (flags & 0x40) != 0 ? 4 : (flags & 0x80) != 0 ? 8 : 0);
			}
			while ((flags & 0x20) != 0 && at + 4 <= end);
		}
		var newGlyf = new MemoryStream();
		var newLoca = new byte[(count + 1) * 4];
		for (int glyph = 0; glyph < count; glyph++)
		{
			WriteU32(newLoca, glyph * 4, (uint)newGlyf.Length);
			int start = Offset(glyph), length = Offset(glyph + 1) - start;
			if (keep.Contains(glyph) && length > 0 && start + length <= glyfLength)
			{
				newGlyf.Write(this.data, glyf + start, length);
				while (newGlyf.Length % 4 != 0)
					newGlyf.WriteByte(0);
			}
		}
		WriteU32(newLoca, count * 4, (uint)newGlyf.Length);
		var replaced = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
		// Only the tables that drawing a glyph needs are kept; layout tables are dropped.
		foreach (var table in this.tables.Where(t => Array.IndexOf(SubsetTables, t.Key) >= 0))
		{
			byte[] bytes = new byte[table.Value.Length];
			Array.Copy(this.data, table.Value.Offset, bytes, 0, bytes.Length);
			replaced[table.Key] = bytes;
		}
		replaced["glyf"] = newGlyf.ToArray();
		replaced["loca"] = newLoca;
		byte[] newHead = replaced["head"];
		newHead[50] = 0;
		newHead[51] = 1;
		WriteU32(newHead, 8, 0);
		byte[] program = WriteSfnt(replaced, this.data);
		return Z(new MemoryStream(program, false), null, true);
	}

	/// <summary>
	/// A copy of the program renamed to <paramref name="name"/> whose character maps are replaced by
	/// <paramref name="map"/> (code to glyph), written once for each requested map id
	/// (platform &lt;&lt; 16 | encoding). The (1,0) map holds the codes below 256; the others hold the
	/// codes of the Basic Multilingual Plane.
	/// </summary>
	public FontDescriptor3 Z(string name, ItemSource map, int[] encodings)
	{
		Data();
		var tables = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
		foreach (var table in this.tables)
		{
			byte[] bytes = new byte[table.Value.Length];
			Array.Copy(this.data, table.Value.Offset, bytes, 0, bytes.Length);
			tables[table.Key] = bytes;
		}
		var entries = new SortedDictionary<int, int>();
		foreach (int code in map.ipj())
			entries[code] = map[code];
		tables["cmap"] = BuildCmap(entries, encodings);
		tables["name"] = BuildNames(name, this.weightClass >= 600 ? (this.styleClass != 0 ? "Bold Italic" : "Bold") : (this.styleClass != 0 ? "Italic" : "Regular"));
		if (tables.TryGetValue("head", out byte[] head))
			WriteU32(head, 8, 0);
		return Z(new MemoryStream(WriteSfnt(tables, this.data), false), null, true);
	}

	private static byte[] BuildCmap(SortedDictionary<int, int> entries, int[] encodings)
	{
		var ids = encodings.Distinct().OrderBy(id => id).ToArray();
		var subtables = new List<byte[]>();
		var output = new MemoryStream();
		void U16(MemoryStream m, int v) { m.WriteByte((byte)(v >> 8)); m.WriteByte((byte)v); }
		foreach (int id in ids)
		{
			var sub = new MemoryStream();
			if (id == 0x10000)
			{
				// Format 0: one glyph byte per code below 256.
				U16(sub, 0); U16(sub, 262); U16(sub, 0);
				for (int c = 0; c < 256; c++)
					sub.WriteByte((byte)(entries.TryGetValue(c, out int g) && g < 256 ? g : 0));
			}
			else
			{
				// Format 4: runs of consecutive codes with a constant glyph delta.
				var segments = new List<(int Start, int End, int Delta)>();
				foreach (var entry in entries.Where(e => e.Key < 0xFFFF))
				{
					int delta = entry.Value - entry.Key;
					if (segments.Count != 0 && segments[segments.Count - 1].End == entry.Key - 1 && segments[segments.Count - 1].Delta == delta)
						segments[segments.Count - 1] = (segments[segments.Count - 1].Start, entry.Key, delta);
					else
						segments.Add((entry.Key, entry.Key, delta));
				}
				segments.Add((0xFFFF, 0xFFFF, 1));
				int n = segments.Count, selector = (int)Math.Floor(Math.Log(n, 2)), range = 2 << selector;
				U16(sub, 4); U16(sub, 16 + n * 8); U16(sub, 0);
				U16(sub, n * 2); U16(sub, range); U16(sub, selector); U16(sub, n * 2 - range);
				foreach (var seg in segments) U16(sub, seg.End);
				U16(sub, 0);
				foreach (var seg in segments) U16(sub, seg.Start);
				foreach (var seg in segments) U16(sub, seg.Delta & 0xFFFF);
				foreach (var seg in segments) U16(sub, 0);
			}
			subtables.Add(sub.ToArray());
		}
		U16(output, 0); U16(output, ids.Length);
		int offset = 4 + ids.Length * 8;
		for (int i = 0; i < ids.Length; i++)
		{
			U16(output, ids[i] >> 16); U16(output, ids[i] & 0xFFFF);
			U16(output, offset >> 16); U16(output, offset & 0xFFFF);
			offset += subtables[i].Length;
		}
		foreach (byte[] sub in subtables)
			output.Write(sub, 0, sub.Length);
		return output.ToArray();
	}

	/// <summary>
	/// A name table with family, subfamily, full and PostScript names, in Windows Unicode and
	/// Macintosh Roman records.
	/// </summary>
	private static byte[] BuildNames(string family, string subfamily)
	{
		string full = subfamily == "Regular" ? family : family + " " + subfamily;
		var names = new (int Id, string Value)[] { (1, family), (2, subfamily), (4, full), (6, full.Replace(" ", "-").Replace("-Regular", string.Empty)) };
		var records = new List<(int Platform, int Encoding, int Language, int Id, byte[] Bytes)>();
		foreach (var n in names)
			records.Add((1, 0, 0, n.Id, Encoding.ASCII.GetBytes(n.Value)));
		foreach (var n in names)
			records.Add((3, 1, 0x409, n.Id, Encoding.BigEndianUnicode.GetBytes(n.Value)));
		var output = new MemoryStream();
		var strings = new MemoryStream();
		void U16(MemoryStream m, int v) { m.WriteByte((byte)(v >> 8)); m.WriteByte((byte)v); }
		U16(output, 0); U16(output, records.Count); U16(output, 6 + records.Count * 12);
		foreach (var r in records)
		{
			U16(output, r.Platform); U16(output, r.Encoding); U16(output, r.Language); U16(output, r.Id);
			U16(output, r.Bytes.Length); U16(output, (int)strings.Length);
			strings.Write(r.Bytes, 0, r.Bytes.Length);
		}
		strings.WriteTo(output);
		return output.ToArray();
	}

	private static readonly string[] SubsetTables = { "head", "hhea", "maxp", "hmtx", "cmap", "name", "OS/2", "post", "cvt ", "fpgm", "prep", "loca", "glyf" };

	private static void WriteU32(byte[] target, int offset, uint value)
	{
		target[offset] = (byte)(value >> 24);
		target[offset + 1] = (byte)(value >> 16);
		target[offset + 2] = (byte)(value >> 8);
		target[offset + 3] = (byte)value;
	}

	private static uint CheckSum(byte[] bytes)
	{
		uint sum = 0;
		for (int i = 0; i < bytes.Length; i += 4)
		{
			uint word = 0;
			for (int j = 0; j < 4; j++)
				word = (word << 8) | (i + j < bytes.Length ? bytes[i + j] : 0u);
			sum += word;
		}
		return sum;
	}

	/// <summary>
	/// Writes an sfnt file from its tables, four-byte aligned, with table checksums and the head
	/// checkSumAdjustment.
	/// </summary>
	private static byte[] WriteSfnt(SortedDictionary<string, byte[]> tables, byte[] original)
	{
		int count = tables.Count;
		int entrySelector = (int)Math.Floor(Math.Log(count, 2));
		int searchRange = (1 << entrySelector) * 16;
		var header = new byte[12 + count * 16];
		Array.Copy(original, 0, header, 0, 4);
		header[4] = (byte)(count >> 8);
		header[5] = (byte)count;
		header[6] = (byte)(searchRange >> 8);
		header[7] = (byte)searchRange;
		header[8] = (byte)(entrySelector >> 8);
		header[9] = (byte)entrySelector;
		header[10] = (byte)((count * 16 - searchRange) >> 8);
		header[11] = (byte)(count * 16 - searchRange);
		var body = new MemoryStream();
		int index = 0, headOffset = -1;
		foreach (var table in tables)
		{
			int offset = header.Length + (int)body.Length;
			if (table.Key == "head")
				headOffset = offset;
			int record = 12 + index++ * 16;
			Encoding.ASCII.GetBytes(table.Key, 0, 4, header, record);
			WriteU32(header, record + 4, CheckSum(table.Value));
			WriteU32(header, record + 8, (uint)offset);
			WriteU32(header, record + 12, (uint)table.Value.Length);
			body.Write(table.Value, 0, table.Value.Length);
			while (body.Length % 4 != 0)
				body.WriteByte(0);
		}
		byte[] result = new byte[header.Length + body.Length];
		header.CopyTo(result, 0);
		body.ToArray().CopyTo(result, header.Length);
		if (headOffset >= 0)
			WriteU32(result, headOffset + 8, 0xB1B0AFBA - CheckSum(result));
		return result;
	}

	#endregion

	/// <summary>
	/// The post table (format 2) name index of every glyph, and the names it adds after the 258
	/// standard ones. Both are empty for other formats.
	/// </summary>
	public int[] GetPostNameIndexes(out string[] customNames)
	{
		customNames = Array.Empty<string>();
		int o = this.Table("post", out int length);
		if (o < 0 || !this.glyphNames || length < 34)
			return Array.Empty<int>();
		int count = this.U16(o + 32);
		var indexes = new int[count];
		for (int i = 0; i < count; i++)
			indexes[i] = this.U16(o + 34 + i * 2);
		var names = new List<string>();
		int at = o + 34 + count * 2, end = o + length;
		while (at < end)
		{
			int n = this.data[at];
			if (at + 1 + n > end)
				break;
			names.Add(Encoding.ASCII.GetString(this.data, at + 1, n));
			at += 1 + n;
		}
		customNames = names.ToArray();
		return indexes;
	}

	public Stream OpenStream()
	{
		return new MemoryStream(this.Data(), false);
	}

	public override string ToString() => this.fullName;
}
