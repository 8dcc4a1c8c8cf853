/// <summary>A bookmark of the document: its name, start (hlp) and end (hlq).</summary>
internal sealed class ResourceEntry2
{
	private readonly string name;
	private NamedReference start;
	private IndexReference end;

	public ResourceEntry2(string name)
	{
		this.name = name;
	}

	public string Name() { return name; }
	public NamedReference hlp() { return start; }
	public void Z(NamedReference value) { start = value; }
	public IndexReference hlq() { return end; }
	public void Z(IndexReference value) { end = value; }
}
