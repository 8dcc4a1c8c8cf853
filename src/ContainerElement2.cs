/*
 * Builds a container element that keeps its child nodes in a ChildCollection2 made for this
 * instance, along with a style, an optional label, a depth and an ObjectNodeCollection of
 * Category.Item. The private constructor sets up all of this shared state, and each public
 * constructor chains to it before filling the children from an array, a sequence, or one NodeChain
 * made from text. SetStyle calls Z with this element on the new style and Z with null on the one
 * it replaces. The two E8FgZ overloads copy the owner, style and label into a new element, and
 * they clone the children only when deep is true.
 */
using System;
using System.Collections.Generic;

internal sealed class ContainerElement2 : NavigableNode, IChildProvider, FontContainer
{
    private ElementContext owner;
    private ElementStyle style;
    private string label;
    private int depth;

    /// <summary>
    /// Every public constructor chains here, so u and b exist before any child is added, and
    /// SetStyle first runs while style is still null, which means no earlier style gets a Z(null)
    /// call.
    /// </summary>
    private ContainerElement2(DocumentModel document, ElementContext entry) : base(document)
    {
        owner = entry;

        u = new ChildCollection2(this);

        label = null;
        depth = 0;

        b = new ObjectNodeCollection(this, Category.Item);
        SetStyle(new ElementStyle());
    }

    public ContainerElement2(DocumentModel document, ElementContext referent,
        params ContainerNode2[] nodes) : this(document, referent)
    {
        foreach (ContainerNode2 node in nodes)
            u.Add(node);
    }

    public ContainerElement2(DocumentModel document, ElementContext referent,
        IEnumerable<ContainerNode2> nodes) : this(document, referent)
    {
        foreach (ContainerNode2 node in nodes)
            u.Add(node);
    }

    public ContainerElement2(DocumentModel document, ElementContext referent, string text)
        : this(document, referent)
    {
        NodeChain lq = new NodeChain(document, text);
        u.Add(lq);
    }

    public override Category ElementType => Category.Container;

    public ElementContext Owner() => owner;

    public ChildCollection2 Children()
    {
        return u;
    }

    public ElementStyle Style()
    {
        return style;
    }

    public void SetStyle(ElementStyle value)
    {
        // Null is rejected here, so once construction is done Style() returns the instance last
        // set.
        if (value == null) throw new ArgumentNullException();
        // Passing the instance already held returns early, so Z is not called with null and then
        // with this on the same style.
        if (ReferenceEquals(value, style)) return;

        if (style != null)
            ((NodeBase2)style).Z((FontContainer)null);

        ((NodeBase2)value).Z(this);
        style = value;
    }

    public string Label()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    internal int Depth()
    {
        return depth;
    }

    internal void SetDepth(int value)
    {
        depth = value;
    }

    internal ObjectNodeCollection Border()
    {
        return b;
    }

    /// <summary>
    /// The copy shares Owner() and takes its style from Style().jio(). Children are cloned one by
    /// one with CloneWith(true) only when deep is true; otherwise the copy starts with no children.
    /// </summary>
    protected override Document2 E8FgZ(bool deep)
    {
        ContainerElement2 entry =
            new ContainerElement2(((Document2)this).Z(), Owner());
        entry.Z(jpr()?.gzg());
        entry.SetStyle(Style().jio());
        entry.SetLabel(Label());
        if (deep)
            foreach (ContainerNode2 node in Children())
                entry.Children().Add(node.CloneWith(true));
        return entry;
    }

    internal override ElementStyle v8FgZ()
    {
        return style;
    }

    /// <summary>
    /// Here the document comes from context.u(), and both the style and every child are cloned
    /// through the same context, which is passed down to each child's E8FgZ.
    /// </summary>
    internal override Document2 E8FgZ(CloneContext context, bool deep)
    {
        ContainerElement2 entry = new ContainerElement2(context.u(), Owner());
        entry.SetStyle((ElementStyle)Style().Q8FgZ(context));
        entry.SetLabel(Label());
        if (deep)
            foreach (ContainerNode2 node in Children())
                entry.Children().Add((ContainerNode2)node.E8FgZ(context, true));
        return entry;
    }

    IEnumerable<IEditorOperation> IChildProvider.w8FgZ()
    {
        return new IEditorOperation[] { u };
    }
}
