/// <summary>
/// An immutable value holding a name, a label and an hE target, all set at construction and exposed
/// through readonly getter methods.
/// </summary>
internal struct SymbolEntry
{
    readonly string name;

    readonly string label;

    readonly hE target;

    public SymbolEntry(hE target, string name, string label)
    {
        this.target = target;
        this.name = name;
        this.label = label;
    }

    public readonly string GetName()
    {
        return this.name;
    }

    public readonly string GetLabel()
    {
        return this.label;
    }

    public readonly hE GetTarget()
    {
        return this.target;
    }
}
