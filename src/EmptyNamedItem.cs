/// <summary>
/// A NamedItemBase whose private name starts empty and whose CreateItem returns a new Item on each
/// call.
/// </summary>
internal sealed class EmptyNamedItem : NamedItemBase
{
    private string name;

    public EmptyNamedItem()
    {
        this.SetName(string.Empty);
    }

    internal override IItem CreateItem()
    {
        return new Item();
    }

    private string GetName()
    {
        return this.name;
    }

    private void SetName(string value)
    {
        this.name = value;
    }
}
