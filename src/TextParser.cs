/// <summary>
/// Parses a string into an IRepeatRule. Each ParseText call wraps the text in a TokenReader and a
/// TokenStream and gives them to a new ParseSession, together with the three services read from
/// ServiceOptions at construction. The session's iec() result is returned. A null serv is first
/// replaced by ServiceLocator.Z&lt;Tokenizer&gt;(this).
/// </summary>
sealed class TextParser : Tokenizer
{
    readonly TextFactory textFactory;
    readonly IResolver resolver;
    readonly StreamFactory streamFactory;

    public TextParser()
        : this(serv: null)
    {
    }

    internal TextParser(
        ServiceOptions serv)
    {
        if (serv == null)
        {
            serv = ServiceLocator.Z<Tokenizer>(this);
        }

        textFactory = ServiceProvider.Z<TextFactory>(serv);
        resolver = ServiceProvider.Z<IResolver>(serv);
        streamFactory = ServiceProvider.Z<StreamFactory>(serv);
    }

    public IRepeatRule ParseText(string text)
    {
        var stm = new TokenReader(text);
        var intp = new ParseSession(
            new TokenStream(stm),
            textFactory,
            resolver,
            streamFactory,
            false);

        var pdf = intp.iec();

        return pdf;
    }
}
