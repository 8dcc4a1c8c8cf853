/*
 * Walks a tree of content elements depth first and lazily yields each Rule element in order,
 * descending into Container and Resource elements only when ElementFilter.Z accepts them for the
 * given filter.
 */
using System.Collections.Generic;
using SautinSoft.Pdf.Content;

internal static class ContentFlattener
{
	public static IEnumerable<ICssStyleRule> Flatten(IEnumerable<ContentElement> elements, PdfBlockType filter)
	{
		foreach (ContentElement element in elements)
		{
			// Elements of any other kind are skipped without being yielded.
			if (element.Z == ElementKind.Container)
			{
				ContainerItem container = (ContainerItem)element;
				if (ElementFilter.Z(container, filter))
				{
					foreach (ICssStyleRule rule in Flatten(((ItemContainer)container).Z, filter))
					{
						yield return rule;
					}
				}
			}
			else if (element.Z == ElementKind.Resource)
			{
				ResourceItem resource = (ResourceItem)element;
				if (ElementFilter.Z(resource, filter))
				{
					foreach (ICssStyleRule rule in Flatten(((ItemContainer)resource).Z, filter))
					{
						yield return rule;
					}
				}
			}
			else if (element.Z == ElementKind.Rule)
			{
				yield return (ICssStyleRule)element;
			}
		}
	}
}
