/// <summary>A commented range: its start (hnd) and end (hne) marks.</summary>
internal sealed class ResourceReference
{
	private ParentLink start;
	private ResourceTarget end;

	public ParentLink hnd() { return start; }
	public void Z(ParentLink value) { start = value; }
	public ResourceTarget hne() { return end; }
	public void Z(ResourceTarget value) { end = value; }
}
