/// <summary>
/// An ArrayWrapper over Alignment items; a null array may be passed to the base.
/// </summary>
internal sealed class ElementList : ArrayWrapper<Alignment>
{
    public ElementList(Alignment[] items = null) : base(items) { }
}
