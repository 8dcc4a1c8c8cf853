/// <summary>
/// Named list of Alignment values; both constructor arguments may be omitted.
/// </summary>
internal sealed class ItemCollection2 : NamedItemList<Alignment>
{
    public ItemCollection2(Alignment[] items = null, string name = null) : base(items, name) { }
}
