/// <summary>
/// Texts of the PDF object types, through the library's string table.
/// </summary>
internal static class NameTable
{
	internal static string Z(int id) => StringLookup.Z(id);
}
