/// <summary>An element that can float on the page.</summary>
internal interface IPdfElement
{
	PageDirection GetPageDirection();

	yW GetLayoutInfo();

	CW GetContentInfo();
}
