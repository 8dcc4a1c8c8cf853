using System;

/// <summary>An address attached to an inline node; gzg gives it.</summary>
internal sealed class Attachment2
{
	private readonly Uri address;

	public Attachment2(Uri address)
	{
		this.address = address;
	}

	public Uri gzg() { return address; }
}
