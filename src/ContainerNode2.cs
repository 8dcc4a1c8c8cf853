/*
 * Container node of a document tree with cloning, a block view, leaf-to-leaf navigation and
 * wrapping of children on attach. PreviousLeaf and NextLeaf start beside this node and descend
 * through IChildProvider nodes. They climb through container parents when a level runs out, and
 * may cross into neighbouring LayoutBlock entries unless stayInBlock is set. Both stop at the
 * first NodeChain or Fc. AttachNode wraps loose NavigableNode, ImageElement and PathElement nodes
 * in NodeChain or Fc containers before attaching, copying the wrapper the node already has where
 * there is one.
 */
using System.Linq;

internal abstract partial class ContainerNode2 : Document2
{
    protected ContainerNode2(DocumentModel model)
        : base(model)
    {
    }

    public ContainerNode2 CloneWith(bool deep)
    {
        return (ContainerNode2)E8FgZ(deep);
    }

    /// <summary>
    /// Returns null when ayv is not a ChildCollection2.
    /// </summary>
    public ChildCollection2 AsBlock()
    {
        return ayv as ChildCollection2;
    }

    /// <summary>
    /// An IChildProvider is entered through its first child's C(). A null current means the level
    /// is exhausted, so the walk moves to the parent's gth() when the parent is a ContainerNode2.
    /// Otherwise, when stayInBlock is false, it moves to the last ibu() entry of the LayoutBlock
    /// given by parent.gth(). The result is the first NodeChain or Fc reached, or null, or a node
    /// that is none of these, on which the switch stops.
    /// </summary>
    internal ContainerNode2 PreviousLeaf(bool stayInBlock)
    {
        Document2 parent = gti();
        ContainerNode2 current = gth() as ContainerNode2;
        while (!(current is NodeChain) && !(current is Fc))
        {
            switch (current)
            {
                case IChildProvider _:
                    parent = current;
                    current = (current as IChildProvider).w8FgZ().First().C() as ContainerNode2;
                    continue;
                case null:
                    if (parent is ContainerNode2)
                    {
                        current = parent.gth() as ContainerNode2;
                        parent = parent.gti();
                        continue;
                    }
                    if (!stayInBlock && parent is LayoutBlock && parent.gth() != null)
                    {
                        parent = parent.gth();
                        current = (parent as LayoutBlock).ibu().LastOrDefault();
                        continue;
                    }
                    break;
            }
            break;
        }
        return current;
    }

    internal ContainerNode2 NextLeaf(bool stayInBlock)
    {
        Document2 parent = gti();
        // Starts inside this node when it is itself a provider that is neither NodeChain nor Fc,
        // so its own children are searched first; otherwise the walk starts from C().
        ContainerNode2 current = ((this is NodeChain || this is Fc || !(this is IChildProvider)) ? (C() as ContainerNode2) : this);
        while (!(current is NodeChain) && !(current is Fc))
        {
            switch (current)
            {
                case IChildProvider _:
                    parent = current;
                    // Mirrors PreviousLeaf: providers are entered through the first child's u(),
                    // and crossing blocks lands on the first ibu() entry.
                    current = (current as IChildProvider).w8FgZ().First().u() as ContainerNode2;
                    continue;
                case null:
                    if (parent is ContainerNode2)
                    {
                        current = parent.C() as ContainerNode2;
                        parent = parent.gti();
                        continue;
                    }
                    if (!stayInBlock && parent is LayoutBlock && parent.C() != null)
                    {
                        parent = parent.C();
                        current = (parent as LayoutBlock).ibu().FirstOrDefault();
                        continue;
                    }
                    break;
            }
            break;
        }
        return current;
    }

    /// <summary>
    /// The returned sequence is the aog object itself, configured with this node as start and with
    /// both flags; EnumerateForward does the same with aof.
    /// </summary>
    internal System.Collections.Generic.IEnumerable<ContainerNode2> EnumerateBackward(bool includeSelf, bool stayInBlock)
    {
        return new aog(-2)
        {
            b = this,
            U = includeSelf,
            t = stayInBlock
        };
    }

    internal System.Collections.Generic.IEnumerable<ContainerNode2> EnumerateForward(bool includeSelf, bool stayInBlock)
    {
        return new aof(-2)
        {
            b = this,
            U = includeSelf,
            t = stayInBlock
        };
    }

    /// <summary>
    /// Containers attach as they are. A NavigableNode is wrapped in a NodeChain, an ImageElement in
    /// a PathElement inside an Fc, and a PathElement in an Fc; anything else goes to Z(node,
    /// context). The wrapped cases return node.u() instead of the base result.
    /// </summary>
    internal override EditResult AttachNode(Document2 node, EditContext context)
    {
        if (node is ContainerNode2)
        {
            return base.AttachNode(node, context);
        }
        if (node is NavigableNode)
        {
            // When the node already sits in a NodeChain, that chain is copied with Z(false) and
            // the node is added to the copy. In every branch, node.Z(null) runs before the add.
            if (node.gti() is NodeChain)
            {
                NodeChain chain = (node.gti() as NodeChain).Z(false);
                node.Z((IEditorOperation)null);
                chain.Z().Add((NavigableNode)node);
                base.AttachNode(chain, context);
            }
            else
            {
                node.Z((IEditorOperation)null);
                base.AttachNode(new NodeChain(node.Z(), new NavigableNode[] { (NavigableNode)node }), context);
            }
            return node.u();
        }
        if (node is ImageElement)
        {
            // Both the PathElement and the Fc from its ies() are copied with Z(false), and the
            // path copy is added to the group copy before the image goes in.
            if (node.gti() is PathElement && (node.gti() as PathElement).ies() != null)
            {
                PathElement path = node.gti() as PathElement;
                Fc group = path.ies().Z(false);
                PathElement pathCopy = path.Z(false);
                group.gvy().Add(pathCopy);
                node.Z((IEditorOperation)null);
                pathCopy.Z().Add((ImageElement)node);
                base.AttachNode(group, context);
            }
            else
            {
                node.Z((IEditorOperation)null);
                PathElement newPath = new PathElement(node.Z(), new ImageElement[] { (ImageElement)node });
                base.AttachNode(new Fc(node.Z(), new PathElement[] { newPath }), context);
            }
            return node.u();
        }
        if (node is PathElement)
        {
            if (node.gti() is Fc)
            {
                Fc group2 = (node.gti() as Fc).Z(false);
                node.Z((IEditorOperation)null);
                group2.gvy().Add((PathElement)node);
                base.AttachNode(group2, context);
            }
            else
            {
                node.Z((IEditorOperation)null);
                base.AttachNode(new Fc(node.Z(), new PathElement[] { (PathElement)node }), context);
            }
            return node.u();
        }
        return Z(node, context);
    }
}
