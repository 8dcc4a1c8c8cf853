/// <summary>
/// ContextHolder keeps the BitmapSource given at construction, which never changes, and a
/// FontBinding that stays null until SetBinding replaces it.
/// </summary>
internal sealed class ContextHolder : LayerItem
{
    private readonly BitmapSource owner;
    private FontBinding binding;

    public ContextHolder(BitmapSource owner)
    {
        this.owner = owner;
    }

    public BitmapSource GetOwner()
    {
        return owner;
    }

    public FontBinding GetBinding()
    {
        return this.binding;
    }

    public void SetBinding(FontBinding binding)
    {
        this.binding = binding;
    }
}
