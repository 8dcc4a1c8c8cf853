using System.Linq;

/// <summary>A font family by name (Z) with its faces.</summary>
internal sealed class IW
{
	private readonly string name;
	private readonly FontDescriptor3[] faces;

	public IW(string name, FontDescriptor3[] faces)
	{
		this.name = name;
		this.faces = faces ?? new FontDescriptor3[0];
	}

	public string Z() { return name; }
	public FontDescriptor3[] Faces() { return faces; }

	/// <summary>The face with the given weight and slant, or null.</summary>
	public FontDescriptor3 Z(bool bold, bool italic)
	{
		return faces.FirstOrDefault(f => f.jdh() == bold && f.jdj() == italic);
	}

	/// <summary>
	/// The regular face, else the first face; a family without faces gives the first installed
	/// font.
	/// </summary>
	public FontDescriptor3 gza()
	{
		return Z(false, false) ?? faces.FirstOrDefault() ?? FontCatalog.GetFonts().FirstOrDefault();
	}
}
