/// <summary>
/// Convenience overloads that forward a path, stream or document to NP.NPFgZ with
/// CancellationToken.None, so callers of these cannot cancel the load.
/// </summary>
internal static class ParserAsyncExtensions
{
    public static System.Threading.Tasks.Task<XU> LoadFromPathAsync(this NP parser, string path)
    {
        return parser.NPFgZ(path, System.Threading.CancellationToken.None);
    }

    public static System.Threading.Tasks.Task<XU> LoadFromStreamAsync(this NP parser, System.IO.Stream stream)
    {
        return parser.NPFgZ(stream, System.Threading.CancellationToken.None);
    }

    public static System.Threading.Tasks.Task<IDocument> LoadDocumentAsync(this NP parser, IDocument document)
    {
        return parser.NPFgZ(document, System.Threading.CancellationToken.None);
    }
}
