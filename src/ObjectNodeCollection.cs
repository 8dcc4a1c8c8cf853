/*
 * Holds the NavigableNode items of a Document2 and keeps the document model's side tables in step
 * as items are inserted or removed. Named and indexed references are matched to ResourceEntry2
 * records in hqo, and ParentLink and ResourceTarget nodes to a ResourceReference in hqp; a record
 * is dropped once its other side is also null. A node's jpr value is registered with hqv on insert
 * and unregistered on removal, before the base list changes.
 */
using System.Collections.Generic;

internal sealed class ObjectNodeCollection : ItemCollection<NavigableNode>
{
    /// <summary>
    /// Used whenever the caller passes an empty categories array, including a call with no category
    /// arguments.
    /// </summary>
    private static readonly Category[] DefaultCategories =
    {
        (Category)12, (Category)8, (Category)9, (Category)10, (Category)11, (Category)14, (Category)15,
        (Category)16, (Category)13, (Category)18, (Category)20, (Category)22, (Category)23, (Category)17
    };

    internal ObjectNodeCollection(Document2 document, params Category[] categories)
        : base(document, categories.Length == 0 ? DefaultCategories : categories)
    {
    }

    protected override void RemoveItem(int index)
    {
        NavigableNode node = this[index];
        // A named reference is cleared from the entry found by its name; the entry itself is
        // removed only when hlq is also null.
        if (node is NamedReference namedReference)
        {
            DocumentModel model = this.Z().Z();
            ResourceEntry2 entry = model.hqo().Z(namedReference.GetName());
            if (entry != null)
            {
                entry.Z((NamedReference)null);
                if (entry.hlq() == null)
                {
                    model.hqo().Remove(entry);
                }
            }
        }
        else if (node is IndexReference indexReference)
        {
            DocumentModel model = this.Z().Z();
            // Same pattern keyed by the index reference's value; the entry survives while hlp is
            // still non-null.
            ResourceEntry2 entry = model.hqo().Z(indexReference.Z());
            if (entry != null)
            {
                entry.Z((IndexReference)null);
                if (entry.hlp() == null)
                {
                    model.hqo().Remove(entry);
                }
            }
        }
        else if (node is ParentLink link)
        {
            ResourceReference reference = link.Z();
            // The link is cleared only if the reference still points to this same link, so a
            // reference already bound to another link is left alone; the reference itself goes
            // once hne is also null.
            if (reference != null && ReferenceEquals(reference.hnd(), link))
            {
                reference.Z((ParentLink)null);
                if (reference.hne() == null)
                {
                    this.Z().Z().hqp().Remove(reference);
                }
            }
        }
        else if (node is ResourceTarget target)
        {
            ResourceReference reference = target.Z();
            // Mirror of the ParentLink case: the target is cleared only when hne still returns it,
            // and the reference goes once hnd is null too.
            if (reference != null && ReferenceEquals(reference.hne(), target))
            {
                reference.Z((ResourceTarget)null);
                if (reference.hnd() == null)
                {
                    this.Z().Z().hqp().Remove(reference);
                }
            }
        }
        if (node.jpr() != null)
        {
            ((Document2)node).Z().hqv().u(node.jpr());
            // Clearing jpr after unregistering means a later reinsertion of this node will not
            // register it again.
            node.Z((Attachment2)null);
        }
        base.RemoveItem(index);
    }

    protected override void InsertItem(int index, Document2 item)
    {
        NavigableNode node = (NavigableNode)item;
        if (node is NamedReference namedReference)
        {
            DocumentModel model = this.Z().Z();
            ResourceEntry2 entry = model.hqo().Z(namedReference.GetName());
            // An entry is created under the reference's name when lookup finds none, so the
            // reference always has an entry to be passed to.
            if (entry == null)
            {
                entry = new ResourceEntry2(namedReference.GetName());
                ((ICollection<ResourceEntry2>)model.hqo()).Add(entry);
            }
            entry.Z(namedReference);
        }
        else if (node is IndexReference indexReference)
        {
            DocumentModel model = this.Z().Z();
            ResourceEntry2 entry = model.hqo().Z(indexReference.Z());
            if (entry == null)
            {
                entry = new ResourceEntry2(indexReference.Z());
                ((ICollection<ResourceEntry2>)model.hqo()).Add(entry);
            }
            entry.Z(indexReference);
        }
        else if (node is DrawableBase drawable && drawable.Container() is DeferredKind)
        {
            // A drawable whose container is a DeferredKind gets a ResolvedValue built from that
            // container's hll before it joins the list.
            drawable.Container(new ResolvedValue(drawable.Container().hll()));
        }
        if (node.jpr() != null)
        {
            ((Document2)node).Z().hqv().Z(node.jpr());
        }
        base.InsertItem(index, item);
    }

    internal override EditResult Attach(Document2 item, EditContext context)
    {
        // Only an empty collection takes the special paths: a NavigableNode has its operation
        // reset and is added directly, and any other item is resolved from the root.
        if (Count > 0)
        {
            return base.Attach(item, context);
        }
        if (item is NavigableNode node)
        {
            item.Z((IEditorOperation)null);
            Add(node);
            return item.u();
        }
        return this.Z().ResolveFromRoot(item, context);
    }
}
