/// <summary>
/// Writable node that also returns its text as one string.
/// </summary>
internal interface ITextProvider : IWritableNode
{
    string GetText();
}
