/// <summary>
/// Returns the wrapped Alignment's text with fixed looked-up text before and after it, built afresh
/// on every call.
/// </summary>
internal sealed class ParenthesizedWrapper : ky, Alignment
{
    private readonly Alignment inner;

    public ParenthesizedWrapper(Alignment inner)
    {
        this.inner = inner;
    }

    public Alignment GetInner()
    {
        return inner;
    }

    public string WrappedText()
    {
        return StringLookup.Z(-1718205722) + inner.WrappedText() + StringLookup.Z(-1718205714);
    }
}
