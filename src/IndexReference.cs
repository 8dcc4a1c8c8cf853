using System;

/// <summary>The end of the bookmark whose start is the NamedReference of the same name (Z).</summary>
internal sealed class IndexReference : NavigableNode
{
	private readonly string name;

	public IndexReference(DocumentModel document, string name)
		: base(document)
	{
		if (string.IsNullOrWhiteSpace(name))
		{
			throw new ArgumentException(nameof(name));
		}
		this.name = name;
	}

	public new string Z() { return name; }

	public override Category GetElementKind() { return Category.IndexReference; }

	protected override Document2 CloneElement(bool deep)
	{
		return new IndexReference(base.Z(), name);
	}
}
