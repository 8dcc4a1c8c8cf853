/// <summary>
/// ElementBase subtype that passes fixed default arguments and the Named flag, along with its
/// source and optional name.
/// </summary>
internal sealed class NamedOperation : ElementBase
{
    #region Constructors/Destructors: Public

    public NamedOperation(ConfigSource source, string name = null)
        : base(source, DefaultArgs.dA, name, ElementFlags.Named)
    {
    }

    #endregion
}
