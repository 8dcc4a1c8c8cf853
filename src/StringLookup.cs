// Stand-in for the table of the library's hidden strings, which is not part of the project.
// Each id gets an opaque token of its own: the same token for one id in all three forms, a
// different one for different ids. A token is a letter followed by the id's digits, so it serves
// as a dictionary key, a file name and an XML name. It holds no text and decodes nothing.
internal static class StringLookup
{
    internal static string Z(int id)
    {
        return "S" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    internal static string Get(int id)
    {
        return Z(id);
    }

    internal static string GetString(int id)
    {
        return Z(id);
    }
}
