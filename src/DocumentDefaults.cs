/// <summary>
/// The licence state that every document shares, and the key check that sets it. No key is
/// accepted: every key leaves the state at <see cref="SaveScope.Demo"/>, so each save keeps the
/// trial notice.
/// </summary>
internal static class DocumentDefaults
{
    /// <summary>The scope in which saves run.</summary>
    internal enum SaveScope
    {
        /// <summary>Saves stamp no trial notice.</summary>
        None = 0,
        /// <summary>Saves stamp the trial notice.</summary>
        Demo,
        /// <summary>A full licence.</summary>
        Full
    }

    /// <summary>Checks a licence key. Every key is refused.</summary>
    /// <param name="license">The key to check.</param>
    /// <returns><see cref="SaveScope.Demo"/>, for every key.</returns>
    internal static SaveScope Z(string license)
    {
        return SaveScope.Demo;
    }
}
