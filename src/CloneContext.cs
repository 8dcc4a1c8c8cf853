using System.Collections.Generic;

/// <summary>
/// A copy operation into a target document (u), with the bookmark names already mapped (hlj).
/// </summary>
internal sealed class CloneContext
{
	private readonly DocumentModel target;
	private readonly Dictionary<string, string> names = new Dictionary<string, string>();

	public CloneContext(DocumentModel target)
	{
		this.target = target;
	}

	public DocumentModel u() { return target; }
	public Dictionary<string, string> hlj() { return names; }
}
