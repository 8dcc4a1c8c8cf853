/*
 * A document section element whose leaf-element collection is created on the first call to
 * LazyItems and then reused.
 */
using System.Runtime.CompilerServices;

internal sealed class DocumentSection : ElementBase, IU, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
	private LS<LeafElement> items;

	public DocumentSection(ConfigSource source, string name = null)
		: base(source, DefaultArgs.pA, name, default(ElementFlags))
	{
	}

	[SpecialName]
	public IHtmlCollection<LeafElement> LazyItems()
	{
		// The collection is built on the first call, and later calls return that same instance.
		return items ?? (items = new LS<LeafElement>(this, true, null));
	}
}
