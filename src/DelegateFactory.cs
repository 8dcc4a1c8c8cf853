/// <summary>
/// Adapts a delegate to ColorSpaceRef: Evaluate hands the reader to the stored function and returns
/// its TResult as an Alignment.
/// </summary>
internal sealed class DelegateFactory<TResult> : ColorSpaceRef where TResult : class, Alignment
{
    private readonly System.Func<TokenReader, TResult> factory;

    public DelegateFactory(System.Func<TokenReader, TResult> factory)
    {
        this.factory = factory;
    }

    public Alignment Evaluate(TokenReader reader)
    {
        return factory(reader);
    }
}
