/*
 * GroupNode is a layout node that keeps references to its first and last child, while the children
 * themselves are chained through next-sibling links. Appending to an empty group attaches the new
 * child after the nearest earlier last child in the same container, so sibling chains can run on
 * from one group into the next. Extent, bounding box, width and rendering are all gathered by
 * walking the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class GroupNode : LayoutNode
{
    LayoutNode firstChild, lastChild;

    protected GroupNode(GroupNode parent) : base(parent) { firstChild = lastChild = null; }

    public LayoutNode GetFirstChild() { return firstChild; }

    public void SetFirstChild(LayoutNode child)
    {
        // A null child is allowed; a non-null child must already have this group as its parent,
        // otherwise the call throws.
        if (child is not null && !object.ReferenceEquals(child.GetParent(), this))
            throw new InvalidOperationException();

        firstChild = child;
    }

    public LayoutNode GetLastChild() { return lastChild; }

    public void SetLastChild(LayoutNode child)
    {
        if (child is not null && !object.ReferenceEquals(child.GetParent(), this))
            throw new InvalidOperationException();

        lastChild = child;
    }

    /// <summary>
    /// Starts at this node and stops at the first node that is not a GroupNode or whose HasChildren
    /// differs from withChildren.
    /// </summary>
    public IEnumerable<LayoutNode> EnumerateSiblings(bool withChildren) { for (LayoutNode node = this; node is GroupNode group && group.HasChildren() == withChildren; node = node.GetNextSibling()) yield return node; }

    /// <summary>
    /// Follows next-sibling links until null rather than stopping at lastChild.
    /// </summary>
    public IEnumerable<LayoutNode> GetChildren() { for (LayoutNode child = firstChild; child is not null; child = child.GetNextSibling()) yield return child; }

    public bool HasChildren() { return firstChild is not null; }

    /// <summary>
    /// Takes each side's maximum over the children, starting at 0, so negative sides never count;
    /// for example left values 2 and 5 give 5.
    /// </summary>
    public override PageDirection ComputeExtent()
    {
        if (!HasChildren())
            return default(PageDirection);

        double left, top, right, bottom;

        left = top = right = bottom = 0;

        PageDirection? extent = null;

        foreach (LayoutNode child in GetChildren())
        {
            extent = child.ComputeExtent();
            left = Math.Max(left, extent.Value.GetLeft());
            top = Math.Max(top, extent.Value.GetTop());
            right = Math.Max(right, extent.Value.GetRight());
            bottom = Math.Max(bottom, extent.Value.GetBottom());
        }

        // When every side stays 0, the default extent is returned.
        if (left != 0 || top != 0 || right != 0 || bottom != 0)
            return new PageDirection(left, top, right, bottom);

        return default(PageDirection);
    }

    /// <summary>
    /// Union of the children's bounds; children spanning (0,0)-(10,5) and (4,2)-(20,8) give
    /// Rectangle(0, 0, 20, 8), which holds width and height rather than right and bottom.
    /// </summary>
    public Rectangle ComputeBoundingBox()
    {
        if (!HasChildren())
            return default(Rectangle);

        double left, top, right, bottom;

        left = top = double.MaxValue;

        right = bottom = double.MinValue;

        foreach (LayoutNode child in GetChildren())
        {
            left = Math.Min(left, child.GetBounds().GetLeft());
            top = Math.Min(top, child.GetBounds().GetTop());
            right = Math.Max(right, child.GetBounds().GetRight());
            bottom = Math.Max(bottom, child.GetBounds().GetBottom());
        }

        return new Rectangle(left, top, right - left, bottom - top);
    }

    public override void Layout()
    {
        // Only the first child is laid out directly, before the base layout runs.
        if (firstChild is not null)
            firstChild.Layout();

        base.Layout();
    }

    /// <summary>
    /// Depth-first preorder: a child group comes before its own descendants.
    /// </summary>
    public virtual IEnumerable<LayoutNode> EnumerateDescendants(bool includeSelf)
    {
        if (includeSelf)
            yield return this;

        foreach (LayoutNode child in GetChildren())
        {
            if (child is GroupNode group)
            {
                foreach (LayoutNode descendant in group.EnumerateDescendants(true))
                    yield return descendant;
            }
            else
                yield return child;
        }
    }

    /// <summary>
    /// Falls back to the last child of the first ancestor with children, but only when that
    /// ancestor shares this node's container.
    /// </summary>
    public LayoutNode ResolveLastChild()
    {
        if (HasChildren())
            return this.GetLastChild();

        LayoutNode ancestor = EnumerateAncestors(false).FirstOrDefault(node => ((GroupNode)node).HasChildren());

        if (ancestor is not null && object.ReferenceEquals(ancestor.GetContainer(), GetContainer()))
            return ((GroupNode)ancestor).GetLastChild();

        return null;
    }

    public void AppendChild(LayoutNode child)
    {
        // For the first child of a group, the child is linked after the resolved last child so the
        // sibling chain continues.
        if (lastChild == null)
        {
            LayoutNode previous = ResolveLastChild();
            if (previous != null)
                previous.SetNextSibling(child);
            firstChild = lastChild = child;
            return;
        }

        lastChild.SetNextSibling(child);
        lastChild = child;
    }

    public void LayoutFirstChild()
    {
        if (firstChild != null)
            firstChild.Layout();
    }

    /// <summary>
    /// Widest child, or 0 when there are no children.
    /// </summary>
    public override double MeasureWidth()
    {
        double width = 0;

        foreach (LayoutNode child in GetChildren())
            width = Math.Max(width, child.MeasureWidth());

        return width;
    }

    public override void RenderChildren(RenderTarget target, RenderState state, RenderOptions options)
    {
        foreach (LayoutNode child in GetChildren())
            child.RenderChildren(target, state, options);
    }
}
