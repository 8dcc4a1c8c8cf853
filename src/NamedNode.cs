/*
 * Node of kind 7 with a caption and child nodes. Children are created by name, removed or found by
 * name, and copied along with the caption from another element. WriteTo writes one item built by
 * the context from the caption and a string made from the children.
 */
using System.Collections.Generic;
using System.IO;

internal sealed class NamedNode : NodeBase, NodeData, ContentElement, IWritableNode
{
    private string caption;

    public string Caption
    {
        get
        {
            return this.caption;
        }

        set
        {
            this.caption = value;
        }
    }

    internal NamedNode(ParentContext parent) : base(parent, (ElementKind)7)
    {
    }

    public void AppendNewChild(string name)
    {
        var child = this.Z().z2FgZ(((NamedBase)this).OnFgZ(), name);
        this.Z((ContentElement)child);
    }

    public void RemoveChild(string name)
    {
        var child = this.FindChild(name);
        this.u(child);
    }

    public ChildNode FindChild(string name)
    {
        var children = System.Linq.Enumerable.OfType<ChildNode>(this.NnFgZ());
        // Returns the first ChildNode whose Z matches name according to StringHelper.u, or null;
        // RemoveChild passes the result on even when it is null.
        return System.Linq.Enumerable.FirstOrDefault(children, value => StringHelper.u(name, value.Z));
    }

    override protected void ReadFrom(ContentElement element)
    {
        var data = ((NodeData)element);
        this.caption = data.Caption;
        this.Z((IEnumerable<ContentElement>)data.u);
    }

    override public void WriteTo(TextWriter writer, WriteContext context)
    {
        var s = context.RAFgC(this.NnFgZ());
        writer.Write(context.RAFgZ(ExportKind.D, this.caption, s));
    }
}
