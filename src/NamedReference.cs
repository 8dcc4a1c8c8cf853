/*
 * A document node that carries a name, which must not be blank. A plain clone keeps the name.
 * Cloning with a context renames it through that context.
 */
using System;

internal sealed class NamedReference : NavigableNode
{
    readonly string name;

    public NamedReference(DocumentModel document, string name) : base(document)
    {
        // Null, empty and whitespace-only names are rejected.
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException(StringLookup.Z(-1718296924));
        this.name = name;
    }

    public string GetName()
    {
        return this.name;
    }

    public override Category GetElementKind() => Category.NamedReference;

    protected override Document2 CloneElement(bool deep)
    {
        NamedReference copy = new NamedReference(base.Z(), this.GetName());
        copy.Z(jpr()?.gzg());
        return copy;
    }

    public NamedReference Copy() => (NamedReference)CloneElement(true);

    internal override bool IsDeferred => false;

    internal override Document2 CloneWithContext(CloneContext context, bool deep)
    {
        string mappedName;
        // The context's table is checked first, so repeated occurrences of one name within the
        // same clone operation reuse the first mapping instead of calling gwi again.
        if (!context.hlj().TryGetValue(this.GetName(), out mappedName))
        {
            mappedName = context.u().hqo().gwi(this.GetName());
            context.hlj()[this.GetName()] = mappedName;
        }
        return new NamedReference(context.u(), mappedName);
    }
}
