/*
 * A leaf with no children whose display name and label both return TokenKeywords.n.
 */
using System;

internal sealed class EmptyItem : Ry, IFunctionCollection, Alignment
{
	public EmptyItem() { }

	public String DisplayName() { return TokenKeywords.n; }

	public Alignment[] Children() { return Array.Empty<Alignment>(); }

	public String Label() { return TokenKeywords.n; }
}
