using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>The installed font families, by family name (case-insensitive).</summary>
internal sealed class OW
{
	private static readonly Lazy<OW> installed = new Lazy<OW>(() => new OW(FontCatalog.GetFonts()));

	private readonly Dictionary<string, FontDescriptor3[]> families;

	private OW(IEnumerable<FontDescriptor3> fonts)
	{
		families = fonts.Where(f => !string.IsNullOrEmpty(f.u()))
			.GroupBy(f => f.u(), StringComparer.OrdinalIgnoreCase)
			.ToDictionary(g => g.Key, g => g.ToArray(), StringComparer.OrdinalIgnoreCase);
	}

	public static OW Z() { return installed.Value; }

	/// <summary>
	/// The family of that name. A name that is not installed gives a family without faces, which
	/// falls back to the first installed font.
	/// </summary>
	public IW this[string name]
	{
		get
		{
			if (name == null)
			{
				return null;
			}
			FontDescriptor3[] faces;
			return new IW(name, families.TryGetValue(name, out faces) ? faces : new FontDescriptor3[0]);
		}
	}
}
