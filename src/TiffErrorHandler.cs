/// <summary>
/// Receives the problems that the TIFF reader meets; the last one is kept.
/// </summary>
internal sealed class TiffErrorHandler
{
    public string LastMessage { get; private set; }

    public void Report(string message)
    {
        LastMessage = message;
    }
}
