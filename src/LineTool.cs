/// <summary>
/// Holds a document's line, curve and connector items. On attach, it moves each DrawableBase whose
/// Container is not already a DeferredKind into a new DeferredKind at point (0,0), built from the
/// old container's hll() result.
/// </summary>
internal sealed class LineTool : ItemCollection<DrawableBase>
{
    protected override void AttachConnector(int index, Document2 item)
    {
        if (item is DrawableBase && !(((DrawableBase)item).Container is DeferredKind))
        {
            DrawableBase drawable = (DrawableBase)item;
            drawable.Container = new DeferredKind(new PointPosition(0.0, 0.0), drawable.Container.hll());
        }
        base.AttachConnector(index, item);
    }

    internal LineTool(Document2 document) : base(document, new Category[]
    {
        Category.Line,
        Category.Curve,
        Category.Connector
    })
    {
    }

    internal override EditResult ResolveAdd(Document2 item, EditContext context)
    {
        // Only the first item takes the special path; later items go to the base resolution.
        if (Count > 0)
        {
            return base.ResolveAdd(item, context);
        }
        if (item is DrawableBase)
        {
            item.Z((IEditorOperation)null);
            Add((DrawableBase)item);
            return item.u();
        }
        return Z().E8Fgu(item, context);
    }
}
