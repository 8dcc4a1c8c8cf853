/*
 * Represents a node whose name is a target string and whose children sit in a collection
 * restricted by a fixed category list. Its element kind is Ul_HyperlinkUnusableOut. The
 * constructors fill in a fallback target when none is given, and can add initial child nodes or
 * one underlined, colored text child. Two clone paths exist: CloneElement clones into the same
 * document, while CloneWithContext clones into another document and can remap the name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using SautinSoft.Document;

internal sealed class ShapeGroup : NavigableNode, IChildProvider
{
    private string name;
    private ObjectNodeCollection children;
    private bool isReadOnly;

    private string caption;
    private string tooltip;

    internal int SortOrder;

    internal ShapeGroup(DocumentModel document, string target) : base(document)
    {
        // A blank target falls back first to the document's HyperlinkBase property, then to a
        // looked-up constant.
        if (string.IsNullOrWhiteSpace(target))
        {
            target = document.hqq().Z()[BuiltInDocumentProperty.HyperlinkBase];
            if (string.IsNullOrWhiteSpace(target))
            {
                target = StringLookup.Z(-1718271881);
            }
        }
        Name(target);
        // Passes eleven categories to the child collection, including the six header levels,
        // footnotes, endnotes, headers, hyperlink and watermark.
        children = new ObjectNodeCollection(this, new Category[] { Category.Ul_Header1UnusableOut, Category.Ul_Header2UnusableOut, Category.Ul_Header3UnusableOut, Category.Ul_Header4UnusableOut, Category.Ul_Header5UnusableOut, Category.Ul_Header6UnusableOut, Category.Ul_FootnotesUnusableOut, Category.Ul_EndnotesUnusableOut, Category.Ul_HeadersUnusableOut, Category.Ul_HyperlinkUnusableOut, Category.Ul_WatermarkUnusableOut });
    }
    public ShapeGroup(DocumentModel document, string target, params NavigableNode[] nodes) : this(document, target)
    {
        foreach (var node in nodes)
        {
            Children().Add(node);
        }
    }
    public ShapeGroup(DocumentModel document, string target, IEnumerable<NavigableNode> nodes) : this(document, target)
    {
        foreach (var node in nodes)
        {
            Children().Add(node);
        }
    }
    /// <summary>
    /// Creates a single Ac child holding the text, and sets its underline and two color values
    /// through gpi().
    /// </summary>
    public ShapeGroup(DocumentModel document, string target, string text)
        : this(document, target)
    {
        var l = new Ac(Z(), text);
        l.gpi().u(ColorValue.fyx);
        l.gpi().Z(Aj.Underline);
        l.gpi().y(ColorValue.fyx);
        Children().Add(l);
    }
    
    public override Category GetElementKind()
    {
        return Category.Ul_HyperlinkUnusableOut;
    }
    public string Name()
    {
        return name;
    }
    public void Name(string value)
    {
        // Rejects null, empty and whitespace-only names with ArgumentException.
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException(StringLookup.Z(-1718256194));
        }
        name = value;
    }
    public ObjectNodeCollection Children()
    {
        return children;
    }
    public bool IsReadOnly()
    {
        return isReadOnly;
    }
    public void IsReadOnly(bool value)
    {
        isReadOnly = value;
    }
    public string Caption()
    {
        return caption;
    }
    public void Caption(string value)
    {
        // Null is stored as empty. The field itself starts as null until this setter is called, as
        // does Tooltip.
        caption = string.IsNullOrEmpty(value) ? string.Empty : value;
    }
    public string Tooltip()
    {
        return tooltip;
    }
    public void Tooltip(string value)
    {
        tooltip = string.IsNullOrEmpty(value) ? string.Empty : value;
    }
    /// <summary>
    /// Exposes the child collection as the only editor operation.
    /// </summary>
    IEnumerable<IEditorOperation> IChildProvider.w8FgZ()
    {
        return new IEditorOperation[] { children };
    }
    protected override Document2 CloneElement(bool deep)
    {
        var l = new ShapeGroup(Z(), Name());
        // The null-conditional operator passes null to l.Z when jpr() is null.
        l.Z(jpr()?.gzg());
        l.IsReadOnly(IsReadOnly());
        l.Caption(Caption());
        l.Tooltip(Tooltip());
        // A shallow clone has no children; a deep clone clones each child recursively with
        // node.Z(true).
        if (deep)
        {
            foreach (NavigableNode node in Children())
            {
                l.Children().Add(node.Z(true));
            }
        }
        return l;
    }
    public ShapeGroup CloneGroup(bool deep)
    {
        return (ShapeGroup)CloneElement(deep);
    }
    /// <summary>
    /// Returns the last non-null ResolveLast result among the children. The result is null when
    /// there are no children or when every child returns null.
    /// </summary>
    internal override ElementStyle ResolveLast()
    {
        ElementStyle l = null;
        foreach (NavigableNode node in children)
        {
            ElementStyle style = node.ResolveLast();
            if (style != null)
                l = style;
        }
        return l;
    }
    internal override Document2 CloneWithContext(CloneContext context, bool deep)
    {
        // Creates the clone in context.u(), the target document, rather than in this group's own
        // document.
        ShapeGroup l = new ShapeGroup(context.u(), Name());

        l.IsReadOnly(IsReadOnly());
        // The name is remapped only for read-only groups whose name hqo().Z resolves in the source
        // document.
        if (IsReadOnly() && Z().hqo().Z(Name()) != null)
        {
            string mapped;
            // Caches each mapped name in context.hlj(). Later groups with the same name reuse the
            // first mapping, so gwi runs only once per name.
            if (!context.hlj().TryGetValue(Name(), out mapped))
            {
                mapped = context.u().hqo().gwi(Name());
                context.hlj()[Name()] = mapped;
            }
            l.Name(mapped);
        }
        
        l.Caption(Caption());
        l.Tooltip(Tooltip());
        if (deep)
        {
            foreach (NavigableNode node in Children())
            {
                l.Children().Add((NavigableNode)node.CloneWithContext(context, true));
            }
        }
        return l;
    }
}
