/// <summary>
/// Checks whether a path exists and opens it in an eU mode.
/// </summary>
internal interface IFileSystem
{
    bool Exists(string path);

    s7 Open(eU mode, string path);
}
